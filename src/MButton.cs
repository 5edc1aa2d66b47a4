using UnityEngine;

/// <summary>
/// On-screen button: onDown on a press that begins on it, onClick on that press's release.
/// </summary>
public class MButton : MUIComponent {
	public delegate void Func(MButton target);
	public Func onClick;
	public Func onDown;

	private bool is_down;
	private int finger_id;

	void Update () {
		if (Input.touchCount != 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Began && IsHit (touch.position)) {
					Press (touch.fingerId);
				}
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					Release (touch.fingerId);
				}
			}
		} else {
			if (Input.GetMouseButtonDown (0) && IsHit (Input.mousePosition)) {
				Press (-1);
			}
			if (Input.GetMouseButtonUp (0)) {
				Release (-1);
			}
		}
	}

	bool IsHit (Vector3 pos) {
		Ray ray = GameObject.Find ("UICamera").camera.ScreenPointToRay (pos);
		RaycastHit2D h = Physics2D.Raycast (ray.origin, ray.direction);
		return h.collider != null && h.collider.gameObject == gameObject;
	}

	/// <summary>
	/// finger is the touch's id, or -1 for the mouse; only that finger's release clicks.
	/// </summary>
	void Press (int finger) {
		finger_id = finger;
		is_down = true;
		if (onDown != null) {
			onDown (this);
		}
	}

	void Release (int finger) {
		if (is_down && finger == finger_id) {
			is_down = false;
			if (onClick != null) {
				onClick (this);
			}
		}
	}
}
