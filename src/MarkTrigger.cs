using UnityEngine;

/// <summary>
/// A mark of the track. A car entering it counts it when it is the car's next mark, or when the
/// car has none yet, and then heads for next_mark.
/// </summary>
public class MarkTrigger : MonoBehaviour {
	public Transform next_mark;

	void OnTriggerEnter (Collider other) {
		MoveCar car = other.GetComponent <MoveCar>();
		if (car && (car.GetNextMark () == transform || !car.GetNextMark ())) {
			car.SetLastMark (transform);
			car.SetNextMark (next_mark);
		}
	}
}
