/*
 * Feeds player input into the MoveCar on the same object. Start wires the on-screen MoveForward
 * and MoveBack buttons. Update sets steering from editor axes, left/right flags, the MoveWheel or
 * the accelerometer; later sources overwrite earlier ones in the same frame.
 */
using UnityEngine;

public class PlayerControl : MScene {
	private bool is_accelerometer;
	
	/// <summary>
	/// Steering rate per second; at 3, full lock is reached in a third of a second.
	/// </summary>
	private float horizontal_axis_speed = 3;
	
	void Start () {
		Input.gyro.enabled = true;
		
		getButton ("MoveForward").onDown = delegate(MButton a) {
			// Pressing sets 1 or -1 depending on SelectMoveDirection.is_forward; release sets 0.
			transform.GetComponent <MoveCar>().vertical_axis = SelectMoveDirection.is_forward ? 1 : -1;
		};
		
		getButton ("MoveForward").onClick = delegate(MButton a) {
			transform.GetComponent <MoveCar>().vertical_axis = 0;
		};
		
		// Holding MoveBack brakes fully; release drops to 0, which MoveCar raises to 0.1.
		getButton ("MoveBack").onDown = delegate(MButton a) {
			transform.GetComponent <MoveCar>().breake_volume = 1;
		};
		
		getButton ("MoveBack").onClick = delegate(MButton a) {
			transform.GetComponent <MoveCar>().breake_volume = 0;
		};
	}
	
	private bool is_btn_right_pressed;
	private bool is_btn_left_pressed;
	
	void Update () {
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			transform.GetComponent <MoveCar>().vertical_axis = Input.GetAxis("Vertical");
			transform.GetComponent <MoveCar>().horizontal_axis = Input.GetAxis("Horizontal");
			if (Input.GetKey (KeyCode.Space)) {
				transform.GetComponent <MoveCar>().breake_volume = 1;
			} else {
				transform.GetComponent <MoveCar>().breake_volume = 0;
			}
		}		
		else if (horizontal_axis_speed == 0) {
			transform.GetComponent <MoveCar>().horizontal_axis = 0;
		}		
		else if (is_btn_right_pressed && transform.GetComponent <MoveCar>().horizontal_axis < 1) {			
			transform.GetComponent <MoveCar>().horizontal_axis += Time.deltaTime * horizontal_axis_speed;
			if (transform.GetComponent <MoveCar>().horizontal_axis > 1) {
				transform.GetComponent <MoveCar>().horizontal_axis = 1;
			}
		} else if (is_btn_left_pressed && transform.GetComponent <MoveCar>().horizontal_axis > -1) {
			transform.GetComponent <MoveCar>().horizontal_axis -= Time.deltaTime * horizontal_axis_speed;
			if (transform.GetComponent <MoveCar>().horizontal_axis < -1) {
				transform.GetComponent <MoveCar>().horizontal_axis = -1;
			}
		} else if (transform.GetComponent <MoveCar>().horizontal_axis > 0) {
			 transform.GetComponent <MoveCar>().horizontal_axis -= Time.deltaTime * horizontal_axis_speed;
			if (transform.GetComponent <MoveCar>().horizontal_axis < 0) {
				transform.GetComponent <MoveCar>().horizontal_axis = 0;
			}
		} else if (transform.GetComponent <MoveCar>().horizontal_axis < 0) {
			transform.GetComponent <MoveCar>().horizontal_axis += Time.deltaTime * horizontal_axis_speed;
			if (transform.GetComponent <MoveCar>().horizontal_axis > 0) {
				transform.GetComponent <MoveCar>().horizontal_axis = 0;
			}
		}

		// An active MoveWheel overrides the branches above, so an angle of 270 gives -0.5.
		if (GameObject.Find ("MoveWheel") && GameObject.Find ("MoveWheel").activeSelf) {		
			transform.GetComponent <MoveCar>().horizontal_axis = -GameObject.Find ("MoveWheel").GetComponent <MButtonWheel>().angle_z / MButtonWheel.angle_z_limit;
		}
		
		if (is_accelerometer) {
			// Tilt is clamped to [-1, 1] and overrides all other sources. An exact reading of 0
			// leaves the previous value in place.
			if (Mathf.Abs (Input.acceleration.x) > 0) {
				float tmp;
				tmp = Input.acceleration.x;
				if (tmp > 1) {
					tmp = 1;
				}
				if (tmp < -1) {
					tmp = -1;
				}
				transform.GetComponent <MoveCar>().horizontal_axis = tmp;
			}
		}
	}
}
