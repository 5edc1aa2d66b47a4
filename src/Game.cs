using UnityEngine;

public class Game : MonoBehaviour {
	/// <summary>
	/// Ends the level and reports it.
	/// </summary>
	public void Complete (bool win, int stars) {
		enabled = false;
		Debug.Log ((win ? "Win" : "Lose") + ", stars: " + stars);
	}
}
