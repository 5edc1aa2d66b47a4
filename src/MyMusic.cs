using UnityEngine;

public class MyMusic : MonoBehaviour {
	/// <summary>
	/// Plays the clip of that name from Resources.
	/// </summary>
	public void Reload (string name) {
		audio.clip = Resources.Load (name, typeof(AudioClip)) as AudioClip;
		audio.Play ();
	}
}
