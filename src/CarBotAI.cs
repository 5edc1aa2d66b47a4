using UnityEngine;

/// <summary>
/// Drives its MoveCar at full throttle, steering toward the next mark; straight on while it has
/// none.
/// </summary>
public class CarBotAI : MonoBehaviour {
	void Update () {
		MoveCar car = GetComponent <MoveCar>();
		car.vertical_axis = 1;
		car.horizontal_axis = 0;
		if (car.GetNextMark ()) {
			Vector3 to_mark = car.GetNextMark ().position - transform.position;
			// Full lock (±1) turns the front wheels 45 degrees, so that much off course steers fully.
			float angle = Mathf.DeltaAngle (Mathf.Atan2 (transform.forward.x, transform.forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (to_mark.x, to_mark.z) * Mathf.Rad2Deg);
			car.horizontal_axis = Mathf.Clamp (angle / 45f, -1f, 1f);
		}
	}
}
