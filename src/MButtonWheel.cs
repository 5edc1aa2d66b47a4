/*
 * Turns finger or mouse drags on a UI object into a steering angle, then clamps that angle and
 * applies it as the object's z rotation every frame. Update hit-tests each touch with a 2D raycast
 * from the "UICamera" camera, or hit-tests the mouse when no touches exist. A hit on this object
 * starts a press, and OnTouchMoved then adds the angle the pointer sweeps around the wheel's
 * screen position. Touches are routed through the static mapForTouch, keyed by finger id and
 * shared by every instance; the mouse path uses the static button field instead. Subscribers hear
 * about presses through onDown and releases through onClick.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On-screen steering wheel. angle_z is the wheel's rotation in degrees, kept within
/// ±angle_z_limit. It springs back toward zero whenever it is not held.
/// </summary>
public class MButtonWheel : MUIComponent
{
	/// <summary>
	/// Callback signature; the wheel that raised the event is passed in.
	/// </summary>
	public delegate void Func(MButtonWheel target);
	/// <summary>
	/// Fired from OnTouchEnded on release, never from OnTouchCanceled.
	/// </summary>
	public Func onClick;
	/// <summary>
	/// Fired from OnTouchBegan, after is_touch is set and the starting offset is recorded.
	/// </summary>
	public Func onDown;
	/// <summary>
	/// Set by OnTouchCanceled. While it is true, Update grows the scale back toward baseScale and
	/// then clears it.
	/// </summary>
	bool flagCancel;
	/// <summary>
	/// Captured in Start. Only its x component is used, and it restores both scaleX and scaleY.
	/// </summary>
	public Vector2 baseScale;
	
	private bool _enable = true;

	/// <summary>
	/// One and a half turns each way. PlayerControl divides angle_z by it, so this limit maps to
	/// full steering lock.
	/// </summary>
	public const float angle_z_limit = 540;

	/// <summary>
	/// Object pressed with the mouse. It is static, so a mouse-up seen in any instance's Update
	/// ends the press on whichever wheel holds it.
	/// </summary>
	public static GameObject button;


	/// <summary>
	/// Finger id to pressed object. It is static so an end event handled by any instance reaches
	/// the wheel that owns the finger.
	/// </summary>
	public static Dictionary<int, GameObject> mapForTouch = new Dictionary<int, GameObject>();


	public bool 	flagNoResizeCollider;

	public int indexBtn;

	public virtual void Start ()
	{
		baseScale = transform.localScale;
		// A box collider is sized to width by height. Otherwise a circle collider gets radius
		// width/2, so width 200 gives radius 100.
		if (!flagNoResizeCollider) {
			BoxCollider2D collider = GetComponent <BoxCollider2D>();
			if (collider != null) {
				collider.size = new Vector2 (width, height);
			} else {
				CircleCollider2D collider2 = GetComponent <CircleCollider2D>();
				if (collider2 != null) {
					collider2.radius = width / 2;
				}
			}
		}
	}


	private Vector2 touch_pos_change;
	private Vector2 touch_pos;
	/// <summary>
	/// Wheel position in screen space minus pointer position. OnTouchMoved compares successive
	/// values to measure rotation.
	/// </summary>
	private Vector2 touch_pos_local;
	/// <summary>
	/// True from OnTouchBegan until OnTouchEnded or OnTouchCanceled; while it is true the
	/// return-to-centre step is skipped.
	/// </summary>
	private bool is_touch = false;

	public float angle_z = 0;

	public virtual void Update() {

			// In the Windows editor the horizontal axis turns the wheel at 360 degrees per second,
			// so axis 1 held for 0.5 s subtracts 180.
			if (Application.platform == RuntimePlatform.WindowsEditor) {
				if (Input.GetAxis ("Horizontal") != 0) {
					angle_z -= Input.GetAxis ("Horizontal") * 360 * Time.deltaTime;
				}
			}

			// Clamping happens before the rotation is applied, so the transform never shows more
			// than ±540 degrees.
			if (angle_z > angle_z_limit) {
				angle_z = angle_z_limit;
			}
			if (angle_z < -angle_z_limit) {
				angle_z = -angle_z_limit;
			}
			transform.localEulerAngles = new Vector3 (0, 0, angle_z);
			
			if(!is_touch) {
				// Under 5 degrees the angle snaps to zero; otherwise it moves 180 degrees per
				// second toward zero, so a wheel at 540 takes 3 s to return.
				if (Application.platform != RuntimePlatform.WindowsEditor || Input.GetAxis ("Horizontal") == 0) {
					if (angle_z != 0) {
						if (Mathf.Abs (angle_z) < 5) {
							angle_z = 0;
						}
						if (angle_z > 0) {
							angle_z -= Time.deltaTime * 180;
						}
						if (angle_z < 0) {
							angle_z += Time.deltaTime * 180;
						}
					}
				}
			}
		
		// Touches take priority; the mouse is read only in frames with no touches.
		if (Input.touchCount != 0) {
			foreach(Touch touch in Input.touches ){
				// Every touch is raycast whatever its phase, because the Moved branch also needs
				// the hit.
				Ray ray = GameObject.Find ("UICamera").camera.ScreenPointToRay (touch.position);
				RaycastHit2D h = Physics2D.Raycast (ray.origin, ray.direction);
				if (touch.phase == TouchPhase.Began) {
					if (h.collider != null) {
						if (h.collider.gameObject == gameObject) {
							Debug.Log ("touch");
							mapForTouch.Add (touch.fingerId, gameObject);
							touch_pos = touch.position;
							touch_pos_change = new Vector2 (0, 0);
							OnTouchBegan ();
						}
					}
				}
				// The first instance to handle the end removes the mapping and ends the owner's
				// press. Other instances then find no entry, and TryGetValue leaves button null.
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					GameObject button;
					mapForTouch.TryGetValue (touch.fingerId, out button);
					mapForTouch.Remove (touch.fingerId);
					if (button != null) {
						button.GetComponent <MButtonWheel>().OnTouchEnded ();
					}
				}
				// A finger that slides onto another collider drops its mapping, lets go of the wheel
				// and starts the shrink-back. A finger over no collider changes nothing.
				if (touch.phase == TouchPhase.Moved) {
					if (h.collider != null) {
						GameObject button;
						mapForTouch.TryGetValue (touch.fingerId, out button);
						if (h.collider.gameObject == button) {
							touch_pos = touch.position;
							touch_pos_change += touch.deltaPosition;
							OnTouchMoved ();
						} else {
							mapForTouch.Remove (touch.fingerId);
							if (button != null) {
								button.GetComponent <MButtonWheel>().OnTouchCanceled ();
							}
						}
					}
				}
			}
		}else
		{
			if (Input.GetMouseButtonDown(0)) {
				Ray ray = GameObject.Find ("UICamera").camera.ScreenPointToRay (Input.mousePosition);
				RaycastHit2D h = Physics2D.Raycast (ray.origin, ray.direction);
				if (h.collider != null) {
					if (h.collider.gameObject == gameObject) {
						touch_pos = Input.mousePosition;
						OnTouchBegan ();
						button = gameObject;
					}
				}					
			}
			// GetMouseButton is also true in the press frame. In any held frame where the ray
			// misses the pressed object, the press is dropped and cancelled.
			if (Input.GetMouseButton(0)) {
				Ray ray = GameObject.Find ("UICamera").camera.ScreenPointToRay (Input.mousePosition);
				RaycastHit2D h = Physics2D.Raycast (ray.origin, ray.direction);
				if (h.collider != null && h.collider.gameObject == button) {
					touch_pos = Input.mousePosition;
					OnTouchMoved ();
				} else {
					button = null;
					OnTouchCanceled ();	
				}
			}
			// After a cancel, button is already null, so onClick does not fire.
			if (Input.GetMouseButtonUp(0)) {
				if (button != null) {
					button.GetComponent <MButtonWheel>().OnTouchEnded ();
					button = null;
				}
			}
		}
		
		// Scale grows 3% per frame, for example 0.9 then 0.927, until it reaches baseScale.x and
		// is set exactly.
		if (flagCancel) {
			if (scaleX < baseScale.x) {
				scaleY = scaleX = scaleY * 1.03f;
			} else {
				scaleY = scaleX = baseScale.x;
				flagCancel = false;
			}
		}
	}
	
	/// <summary>
	/// Adds or subtracts the unsigned angle between the old and new offsets. The sign depends on
	/// the half-plane both offsets share and the direction the other coordinate moved. For example,
	/// prev (100,0) to new (100,100) has x&gt;0 on both and y rising, so angle_z gains 45. If
	/// neither coordinate keeps its sign, no branch matches and angle_z stays put for that step.
	/// </summary>
	public void OnTouchMoved () {
		Vector2 prev_touch_pos_local = touch_pos_local;

		touch_pos_local = new Vector2 (Camera.main.WorldToScreenPoint (new Vector3 (x, y, 0)).x - touch_pos.x, Camera.main.WorldToScreenPoint (new Vector3 (x, y, 0)).y - touch_pos.y);


		if ((prev_touch_pos_local.x > 0 && touch_pos_local.x > 0 && (prev_touch_pos_local.y < touch_pos_local.y)) || (prev_touch_pos_local.x < 0 && touch_pos_local.x < 0 && (prev_touch_pos_local.y > touch_pos_local.y))) {
			angle_z += Vector2.Angle (prev_touch_pos_local, touch_pos_local);
		} else if ((prev_touch_pos_local.x > 0 && touch_pos_local.x > 0 && (prev_touch_pos_local.y > touch_pos_local.y)) || (prev_touch_pos_local.x < 0 && touch_pos_local.x < 0 && (prev_touch_pos_local.y < touch_pos_local.y))) {
			angle_z -= Vector2.Angle (prev_touch_pos_local, touch_pos_local);
		} else if ((prev_touch_pos_local.y > 0 && touch_pos_local.y > 0 && (prev_touch_pos_local.x < touch_pos_local.x)) || (prev_touch_pos_local.y < 0 && touch_pos_local.y < 0 && (prev_touch_pos_local.x > touch_pos_local.x))) {
			angle_z -= Vector2.Angle (prev_touch_pos_local, touch_pos_local);
		} else if ((prev_touch_pos_local.y > 0 && touch_pos_local.y > 0 && (prev_touch_pos_local.x > touch_pos_local.x)) || (prev_touch_pos_local.y < 0 && touch_pos_local.y < 0 && (prev_touch_pos_local.x < touch_pos_local.x))) {
			angle_z += Vector2.Angle (prev_touch_pos_local, touch_pos_local);
		}

	}

	/// <summary>
	/// Restores scale immediately, with no gradual grow-back, then notifies onClick.
	/// </summary>
	public void OnTouchEnded () {
		is_touch = false;				
		scaleX = scaleY = baseScale.x;				
		if (onClick != null) {
			onClick (this);
		}
	}
	
	public void OnTouchCanceled () {
		is_touch = false;
		flagCancel = true;
	}
	
	/// <summary>
	/// Records the starting offset so the first OnTouchMoved measures from the press point rather
	/// than from a stale value.
	/// </summary>
	public void OnTouchBegan () {
		is_touch = true; 

		touch_pos_local = new Vector2 (Camera.main.WorldToScreenPoint (new Vector3 (x, y, 0)).x - touch_pos.x, Camera.main.WorldToScreenPoint (new Vector3 (x, y, 0)).y - touch_pos.y);

		if (onDown != null) {
			onDown (this);
		}
	}
	
	/// <summary>
	/// Disabling sets alpha to half and turns off the Collider2D so raycasts stop hitting the
	/// wheel. Enabling reverses both. A Collider2D must be present.
	/// </summary>
	public bool enable {
		get {
			return _enable;
		}
		set {
			_enable = value;
			Collider2D collider = GetComponent <Collider2D>();
			if (enable) {
				alpha = 1;
				collider.enabled = true;
			} else {
				alpha = 0.5f;
				collider.enabled = false;
			}
		}
	}
}
