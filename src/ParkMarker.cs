/*
 * Runs a timed parking challenge. It fails when the MSlider value reaches zero or time_for_park
 * runs out, and succeeds when the player car is within mark_dist and nearly stopped. complete
 * latches the outcome so Game.Complete is called once.
 */
using UnityEngine;

public class ParkMarker : MonoBehaviour {

	public float mark_dist = 2f;
	public float time_for_park = 50f;
	
	Transform player_car;
	float t_park;
	
	int complete = 0;
	
	void Start () {
		player_car = FindObjectOfType <PlayerControl>().transform;
		
		complete = 0;
	}
	
	void Update () {
		if (complete != 0) return;

		if (FindObjectOfType <MSlider>().value <= 0f) {
			complete = -1;
			FindObjectOfType <Game>().Complete (false, 0);
			return;
		}
		
		t_park += Time.deltaTime;
		if (t_park > time_for_park) {
			GameObject.Find ("CurrentLap").GetComponent <tk2dTextMesh>().text = "Time: 0";
			complete = -1;
			FindObjectOfType <Game>().Complete (false, 0);
			return;
		} else {
			// Adding 1 before truncating shows 50 when 49.7 s remain.
			GameObject.Find ("CurrentLap").GetComponent <tk2dTextMesh>().text = "Time: " + (int) (time_for_park - t_park + 1);
		}
		
		if ((transform.position - player_car.position).magnitude < mark_dist) {
			if (Mathf.Abs (player_car.rigidbody.velocity.magnitude) < 0.5f) {
				complete = 1;
				FindObjectOfType <Game>().Complete (true, 3);
			}
		}
	}
}
