/*
 * Drives a WheelCollider car from vertical_axis (throttle), horizontal_axis (steering) and
 * breake_volume, and tracks race progress through marks. SetLastMark receives each mark passed: it
 * counts a lap at "Start" and increments marks_summary, the score both place methods rank by.
 * FixedUpdate applies brakes and motor torque under an rpm cap that drops for a leading car, and
 * reports the result to Game when the player finishes. Update spins the wheel meshes and returns a
 * stuck car to its last mark. The static game_end is shared by every car and reset in each Start.
 */
using UnityEngine;

public class MoveCar : MonoBehaviour {
	public string Name = string.Empty;

	/// <summary>
	/// Marks passed before game_end. GetPlayerPlace ranks ties above the player; GetPlace does not.
	/// </summary>
	public int marks_summary;
	/// <summary>
	/// Exceeding Track.loop_count means this car has finished.
	/// </summary>
	private int loop_num;

	private float reset_time = 5f;

	private float ai_interval = 0.3f;
	
	public WheelCollider wheelFR, wheelFL, wheelBR, wheelBL;
	
	public float vertical_axis; //скорость
	public float horizontal_axis; //угол поворота руля
	
	/// <summary>
	/// Scaled by 200 into brake torque. FixedUpdate raises values below 1 to 0.1, so a released
	/// brake still applies 20.
	/// </summary>
	public float breake_volume;
	
	public int car_num;
	
	private Transform last_mark;
	private Transform next_mark;
	
	private float t_res;
	private float t_ai;
	private Vector3 prev_pos;
	
	private float bonus_interval = 5f;
	
	/// <summary>
	/// Set to -200 while leading, which cuts the rpm cap from 400 to 200.
	/// </summary>
	private float bonus_speed;
	private float t_bonus;
	
	/// <summary>
	/// Stays false until the first collision, so that first contact causes no sparks or damage.
	/// </summary>
	private bool first_collision;

	static bool game_end = false;
	void Start () {
		// Staggers each car's place check and engine sound start, with random values from 0 to 1.
		t_bonus = Random.value * bonus_interval;
		audio.Stop();
		audio.PlayDelayed (Random.value);
		game_end = false;
		car_num = Track.InitCarNum ();
		// Lowering the centre of mass by 0.75 units makes the car harder to roll.
		rigidbody.centerOfMass -= (Vector3.up * 0.75f);
		
		InitWheel (wheelBL);
		InitWheel (wheelFL);
		InitWheel (wheelBR);
		InitWheel (wheelFR);
	}
	
	/// <summary>
	/// Gives each wheel a stiff, undamped spring with 0.1 travel. Forward grip peaks at 6000 at
	/// slip 1 and falls to 1000 at slip 2; sideways grip is flat at 500. The friction struct is
	/// reused because assigning it copies it.
	/// </summary>
	void InitWheel(WheelCollider wc){
		wc.suspensionDistance=0.10f;
		wc.mass=1f;
		JointSpring mySpring;
		mySpring = new JointSpring ();
		mySpring.spring=100000f;
		mySpring.damper=0f;
		wc.suspensionSpring = mySpring;

		WheelFrictionCurve myFriction = new WheelFrictionCurve();
		myFriction.asymptoteValue = 1000f;
		myFriction.extremumValue = 6000f;
		myFriction.extremumSlip = 1f;
		myFriction.asymptoteSlip = 2f;
		myFriction.stiffness = 1f;
		wc.forwardFriction = myFriction;

		myFriction.asymptoteValue = 500f;
		myFriction.extremumValue = 500f;
		myFriction.extremumSlip = 1f;
		myFriction.asymptoteSlip = 2f;
		myFriction.stiffness = 1f;
		wc.sidewaysFriction = myFriction;

	}
	
	/// <summary>
	/// With loop_count 3, the third "Start" mark gives loop_num 3, which switches the player's
	/// music. The fourth gives 4, which FixedUpdate treats as finished. The lap label therefore
	/// never shows 4/3.
	/// </summary>
	public void SetLastMark (Transform mark) {
		if (loop_num > Track.loop_count) return;
		
		if (mark.name.Equals ("Start")) {
			loop_num++;
			if (loop_num == Track.loop_count) {
				if (transform.GetComponent <PlayerControl>().enabled) {
					FindObjectOfType <MyMusic>().Reload ("Track 5");
				}
			}
		}
		
		last_mark = mark;
		
		if (!game_end) {
			marks_summary++;
			
			if (transform.GetComponent <PlayerControl>() && transform.GetComponent <PlayerControl>().enabled) {			
				if (loop_num <= Track.loop_count) {
					GameObject.Find ("CurrentLap").GetComponent <tk2dTextMesh>().text = "" + loop_num + "/" + Track.loop_count;
				}
				GameObject.Find ("CurrentPlace").GetComponent <tk2dTextMesh>().text = "" + GetPlayerPlace () + " th";
			}
		}
	}

	/// <summary>
	/// Place is 1 plus the enabled bots with at least the player's marks. Player 12 against bots
	/// 14, 12 and 9 gives 3.
	/// </summary>
	private int GetPlayerPlace () {
		int res = 1;
		int player_marks = 0;
		foreach (MoveCar move_car in FindObjectsOfType <MoveCar>()) {
			if (move_car.GetComponent <PlayerControl>().enabled) {
				player_marks = move_car.marks_summary;
			}
		}

		foreach (CarBotAI bot in FindObjectsOfType <CarBotAI>()) {
			if (bot.enabled && bot.transform.GetComponent <MoveCar>().marks_summary >= player_marks) {
				res++;
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Counts only cars strictly ahead, so tied leaders both get place 1 and both get the handicap.
	/// </summary>
	private int GetPlace () {
		int res = 1;
		foreach (MoveCar move_car in FindObjectsOfType <MoveCar>()) {
			if (move_car.marks_summary > marks_summary) {
				res++;
			}
		}
		
		return res;
	}
	
	public void SetNextMark (Transform mark) {
		next_mark = mark;
	}
	
	public Transform GetLastMark () {
		return last_mark;
	}
	
	public Transform GetNextMark () {
		return next_mark;
	}
	
	/// <summary>
	/// Does nothing before any mark or after finishing. Zeroing the velocities stops the car from
	/// carrying motion into the reset.
	/// </summary>
	public void ResetToMark () {
		if (loop_num > Track.loop_count || !last_mark) return;
		
		transform.position = last_mark.position;
		transform.rotation = last_mark.rotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	
	void FixedUpdate () {
		// The brake floor is applied before the start check, so it holds during the countdown too.
		if (breake_volume < 1f) breake_volume = 0.1f;

		if (!InitCars.is_start) return;

		if (loop_num > Track.loop_count) {
			breake_volume = 1f;
			if (transform.GetComponent <PlayerControl>().enabled) {
				if(!game_end) {
					game_end =true;
					// The win is read from the CurrentPlace label: a first token of "1" gives
					// Complete(true, 3).
					if (GameObject.Find ("CurrentPlace").GetComponent <tk2dTextMesh>().text.Split (new char[]{' '})[0].Equals ("1")) {
						FindObjectOfType<Game>().Complete (true, 3);
					} else {
						FindObjectOfType<Game>().Complete (false, 0);
					}
				}
				transform.GetComponent <PlayerControl>().enabled = false;
			}
		}

		//breake
		wheelBL.brakeTorque = breake_volume*200;
		wheelFL.brakeTorque = breake_volume*200;
		wheelBR.brakeTorque = breake_volume*200;
		wheelFR.brakeTorque = breake_volume*200;
		
		t_bonus+=Time.fixedDeltaTime;
		if (t_bonus > bonus_interval) {
			if (GetPlace () == 1) {
				bonus_speed = -200f;
			} else {
				bonus_speed = 0f;
			}
			
			t_bonus = 0f;
		}
		
		// Torque of 50 times the axis applies only while all four wheels are under the cap; at the
		// cap, drive is cut.
		float _speed = 50f;
		float _speed_limit = 400f + bonus_speed;
		// At mean rear rpm 400 with no bonus, pitch is 0.5 and volume equals MSound.volume.
		audio.volume = MSound.volume * Mathf.Abs ((wheelBL.rpm+wheelBR.rpm)/2f) / _speed_limit;
		audio.pitch = Mathf.Abs ((wheelBL.rpm+wheelBR.rpm)/2f) / _speed_limit * 0.5f;
		if (Mathf.Abs (wheelBL.rpm)<_speed_limit &&
			Mathf.Abs (wheelBR.rpm)<_speed_limit &&
			Mathf.Abs (wheelFL.rpm)<_speed_limit &&
			Mathf.Abs (wheelFR.rpm)<_speed_limit) {
			wheelBL.motorTorque = _speed * vertical_axis;
			wheelBR.motorTorque = _speed * vertical_axis;
			wheelFL.motorTorque = _speed * vertical_axis;
			wheelFR.motorTorque = _speed * vertical_axis;
		} else {
			wheelBL.motorTorque = 0;
			wheelBR.motorTorque = 0;
			wheelFL.motorTorque = 0;
			wheelFR.motorTorque = 0;
		}
		// Steering turns the front wheel transforms up to ±45 degrees.
		wheelFR.transform.localEulerAngles = new Vector3 (0, 45f*horizontal_axis, 0);
		wheelFL.transform.localEulerAngles = new Vector3 (0, 45f*horizontal_axis, 0);
	}
	
	void OnCollisionEnter(Collision c)
	{
		if (first_collision) {
			// Each non-wheel contact costs 0.2 of the MSlider value, so three contacts cost 0.6.
			foreach (ContactPoint contact in c.contacts)
			{
				Debug.DrawRay(contact.point, contact.normal, Color.white);
				if (!contact.thisCollider.transform.GetComponent <WheelCollider>()) {
					Instantiate(Resources.Load("Sparks"), contact.point, new Quaternion());
					FindObjectOfType <MSlider>().value -= 0.2f;
				}
			}
		}
		first_collision = true;
	}
	
	
	void Update () {
		// rpm/60*360 is degrees per second, so 60 rpm spins the mesh at 360 degrees per second.
		wheelFR.transform.FindChild ("wheel").Rotate (wheelFR.rpm/60f*360*Time.deltaTime,0f,0f);
		wheelFL.transform.FindChild ("wheel").Rotate (wheelFL.rpm/60f*360*Time.deltaTime,0f,0f);
		wheelBR.transform.FindChild ("wheel").Rotate (wheelBR.rpm/60f*360*Time.deltaTime,0f,0f);
		wheelBL.transform.FindChild ("wheel").Rotate (wheelBL.rpm/60f*360*Time.deltaTime,0f,0f);
		
		if (!InitCars.is_start) return;

		t_ai += Time.deltaTime;
		// Every 0.3 s the position is sampled. Each interval with under 1 unit of movement adds to
		// t_res, and once more than 5 s builds up the car is reset.
		if (t_ai > ai_interval) {
			if ((prev_pos - transform.position).magnitude < 1f) {
				t_res += t_ai;
			} else {
				t_res = 0f;
			}
			
			if (t_res > reset_time) {
				t_res = 0f;
				ResetToMark();
			}
			
			prev_pos = transform.position;
			t_ai = 0f;
		}
		
	}
}
