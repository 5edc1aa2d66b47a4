// One test for each part of the game, then the rules they rest on; one class, as the scripts keep
// static state. Through the example's scenes, its input lines and the stand-in's frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
	readonly StringWriter log = new StringWriter ();

	/// <summary>
	/// xUnit builds a new instance for each test, so log holds only this test's output, including
	/// Game.Complete's Win or Lose line; the platform is reset because some tests set it to
	/// WindowsEditor and it is static.
	/// </summary>
	public GameTests ()
	{
		Console.SetOut (log);
		Application.platform = RuntimePlatform.Android;
	}

	static void Run (float seconds)
	{
		// Steps about seconds / 0.02 frames: Run(1) gives 50 Host.Step calls, Run(0.02f) exactly
		// one.
		for (int i = 0; i < seconds / Time.deltaTime; i++)
			Host.Step ();
	}

	/// <summary>Each input line, then a frame.</summary>
	static void Do (params string[] lines)
	{
		foreach (string line in lines) {
			// The "0 " fills the seconds word that Apply skips; one frame per line matters because
			// Step clears the touches right after each frame, so a touch is seen in exactly one
			// frame.
			Host.Apply ("0 " + line);
			Host.Step ();
		}
	}

	/// <summary>Presses at 0 degrees on a circle of 30 round the wheel's centre (100, 100), drags in
	/// steps of 30 degrees to the given one and lets go.</summary>
	static void Drag (string pointer, string down, string move, string up, int degrees)
	{
		// Invariant formatting keeps the decimal point that Number parses; a = 0 gives " 130 100",
		// 30 right of the centre.
		Func<int, string> at = a => FormattableString.Invariant ($" {100 + 30 * MathF.Cos (a * Mathf.Deg2Rad)} {100 + 30 * MathF.Sin (a * Mathf.Deg2Rad)}");
		Do (pointer + down + at (0));
		for (int a = 30; a <= degrees; a += 30)
			Do (pointer + move + at (a));
		// With up null the pointer stays held, so the caller can read the wheel mid-drag.
		if (up != null)
			Do (pointer + up + at (degrees));
	}

	static MButtonWheel Wheel { get { return GameObject.Find ("MoveWheel").GetComponent<MButtonWheel> (); } }
	static string Text (string name) { return GameObject.Find (name).GetComponent<tk2dTextMesh> ().text; }

	[Fact]
	public void WheelTurnsUnderADragClampsAndSpringsBack ()
	{
		Host.Race ();
		Drag ("touch 1", " began", " moved", null, 90);
		Assert.Equal (90, Wheel.angle_z, 2);
		// Starting with "moved" keeps finger 1 down; going round to 720 degrees is expected to
		// stop at 540.
		Drag ("touch 1", " moved", " moved", " ended", 720);
		Assert.Equal (540, Wheel.angle_z);
		// 3.1 s is 155 frames with no touch, after which the wheel is expected back at 0.
		Run (3.1f);
		Assert.Equal (0, Wheel.angle_z);
	}

	[Fact]
	public void Wheel_CancelledTouchOrDragOffLetsGo_MouseDragTurns_DisabledTakesNoPress_EditorAxisTurns ()
	{
		Host.Race ();
		Drag ("touch 3", " began", " moved", " canceled", 90);
		Run (1);
		Assert.Equal (0, Wheel.angle_z);
		Drag ("touch 3", " began", " moved", null, 90);
		// (700, 100) lies on MoveForward, off the wheel, so this drag ends away from it.
		Do ("touch 3 moved 700 100", "touch 3 ended 700 100");
		Run (1);
		Assert.Equal (0, Wheel.angle_z);
		Drag ("mouse", " down", " held", null, 90);
		Do ("mouse held 700 100", "mouse up 700 100");
		Run (1);
		Assert.Equal (0, Wheel.angle_z);
		Drag ("mouse", " down", " held", null, 90);
		Assert.Equal (90, Wheel.angle_z, 2);
		// Releases the mouse first, so the next mouse press starts fresh.
		Do ("mouse up 0 0");
		Run (1);
		Wheel.enable = false;
		// Disabling is expected to show the wheel at half alpha and ignore the drag below.
		Assert.Equal (0.5f, Wheel.GetComponent<SpriteRenderer> ().color.a);
		Drag ("mouse", " down", " held", " up", 90);
		Assert.Equal (0, Wheel.angle_z);
		Application.platform = RuntimePlatform.WindowsEditor;
		Do ("axis Horizontal 1");
		// One frame of Horizontal 1 is expected to give -360 × 0.02 = -7.2 degrees.
		Assert.Equal (-360 * Time.deltaTime, Wheel.angle_z, 3);
	}

	[Fact]
	public void ButtonsGiveThrottleAndBrake_WheelSteers ()
	{
		MoveCar player = Host.Race ();
		// (700, 100) is MoveForward and (600, 100) MoveBack, as Host.Scene places them; both press
		// in one frame.
		Do ("touch 0 began 700 100", "touch 1 began 600 100");
		Assert.Equal (1, player.vertical_axis);
		Assert.Equal (1, player.breake_volume);
		Do ("touch 0 ended 700 100", "touch 1 ended 600 100");
		Assert.Equal (0, player.vertical_axis);
		Assert.Equal (0, player.breake_volume);
		Drag ("touch 2", " began", " moved", null, 90);
		// A 90-degree turn against the 540-degree clamp gives -90 / 540 ≈ -0.167.
		Assert.Equal (-90 / 540f, player.horizontal_axis, 3);
	}

	[Fact]
	public void DirectionButtonTogglesAndSwapsSprite_ThrottleThenGoesBack ()
	{
		MoveCar player = Host.Race ();
		// Down and up in separate frames, since GetMouseButtonDown and GetMouseButtonUp each hold
		// for one frame only.
		Do ("mouse down 700 250", "mouse up 700 250");
		Assert.False (SelectMoveDirection.is_forward);
		Assert.Equal ("Back", GameObject.Find ("MoveDirection").GetComponent<SpriteRenderer> ().sprite.name);
		Do ("touch 0 began 700 100");
		Assert.Equal (-1, player.vertical_axis);
		Do ("touch 0 ended 700 100", "mouse down 700 250", "mouse up 700 250");
		Assert.Equal ("Forward", GameObject.Find ("MoveDirection").GetComponent<SpriteRenderer> ().sprite.name);
	}

	[Fact]
	public void Editor_AxesAndSpaceDrive ()
	{
		Application.platform = RuntimePlatform.WindowsEditor;
		MoveCar player = Host.Race ();
		Do ("axis Vertical 0.5", "key space 1");
		Assert.Equal (0.5f, player.vertical_axis);
		Assert.Equal (1, player.breake_volume);
		Do ("key space 0");
		Assert.Equal (0, player.breake_volume);
	}

	[Fact]
	public void WheelStaysLeftAndRightHide ()
	{
		Host.Race ();
		// One frame lets Start run; GameObject.Find skips inactive objects, so the hidden buttons
		// read as null.
		Run (0.02f);
		Assert.NotNull (GameObject.Find ("MoveWheel"));
		Assert.Null (GameObject.Find ("MoveLeft"));
		Assert.Null (GameObject.Find ("MoveRight"));
	}

	[Fact]
	public void WheelsTorquesSteeringSoundAndSpin ()
	{
		MoveCar player = Host.Race ();
		Do ("touch 0 began 700 100");
		Drag ("touch 4", " began", " moved", null, 270);
		// StandIn.Frame alone runs the scripts without Host's physics, so rpm keeps what the last
		// Step set.
		StandIn.Frame ();
		Assert.Equal (100000, player.wheelBL.suspensionSpring.spring);
		Assert.Equal (6000, player.wheelBL.forwardFriction.extremumValue);
		Assert.Equal (500, player.wheelBL.sidewaysFriction.extremumValue);
		Assert.Equal (50, player.wheelFR.motorTorque);
		Assert.Equal (20, player.wheelFR.brakeTorque, 3);
		// Drag 270 gives steering -270 / 540 = -0.5, and half of the 45-degree full lock is -22.5.
		Assert.Equal (-22.5f, player.wheelFL.transform.localEulerAngles.y, 3);
		Assert.True (player.audio.volume > 0);
		Assert.Equal (2 * player.audio.pitch, player.audio.volume, 3);
		float spun = player.wheelBR.transform.FindChild ("wheel").localEulerAngles.x;
		StandIn.Frame ();
		// One rpm turns 360 / 60 = 6 degrees a second, so a frame adds rpm × 6 × 0.02.
		Assert.Equal (player.wheelBR.rpm * 6 * Time.deltaTime, player.wheelBR.transform.FindChild ("wheel").localEulerAngles.x - spun, 2);
		foreach (WheelCollider wheel in new[] { player.wheelFR, player.wheelFL, player.wheelBR, player.wheelBL })
			wheel.rpm = 400;
		StandIn.Frame ();
		Assert.Equal (0, player.wheelBR.motorTorque);
	}

	[Fact]
	public void RaceCountsLapsPlaceMusicAndWins ()
	{
		MoveCar player = Host.Race ();
		Do ("touch 0 began 700 100");
		string laps = "";
		// Stops on Game.Complete, which disables Game, or after 3000 frames.
		while (Object.FindObjectOfType<Game> ().enabled && Time.time < 60) {
			Host.Step ();
			// Appends each new lap text once, so three laps read "1/32/33/3".
			if (!laps.EndsWith (Text ("CurrentLap")))
				laps += Text ("CurrentLap");
			if (Text ("CurrentLap") == "2/3")
				Assert.Null (Object.FindObjectOfType<MyMusic> ().audio.clip);
		}
		Assert.Equal ("1/32/33/3", laps);
		Assert.Equal ("Track 5", Object.FindObjectOfType<MyMusic> ().audio.clip.name);
		Assert.Equal ("1 th", Text ("CurrentPlace"));
		Assert.Contains ("Win, stars: 3", log.ToString ());
		Assert.False (player.GetComponent<PlayerControl> ().enabled);
		Drag ("touch 5", " began", " moved", " ended", 90);
		Assert.Equal (0, player.horizontal_axis);
		Assert.Equal (1, player.breake_volume);
		// Bots keep driving after the win, so each passes more than four marks.
		Assert.All (Object.FindObjectsOfType<CarBotAI> (), bot => Assert.True (bot.GetComponent<MoveCar> ().marks_summary > 4));
	}

	[Fact]
	public void Race_PlaceNotOneLoses ()
	{
		Host.Race ();
		Do ("touch 0 began 700 100");
		// A count of 1000 puts Bot1 far ahead, so the player can only finish second and lose.
		GameObject.Find ("Bot1").GetComponent<MoveCar> ().marks_summary = 1000;
		Run (30);
		Assert.Equal ("2 th", Text ("CurrentPlace"));
		Assert.Contains ("Lose, stars: 0", log.ToString ());
	}

	[Fact]
	public void Race_TieRanksThePlayerBehind_OnlyTheLeaderIsSlowed_BotsGetAColour ()
	{
		MoveCar player = Host.Race (), bot = GameObject.Find ("Bot1").GetComponent<MoveCar> ();
		Run (0.02f);
		bot.marks_summary = 10;
		player.marks_summary = 9;
		player.SetLastMark (GameObject.Find ("Mark1").transform);
		Assert.Equal ("2 th", Text ("CurrentPlace"));
		// The player now leads; at 300 rpm the leader alone is expected to lose its torque.
		player.marks_summary = 1000;
		Do ("touch 0 began 700 100");
		Run (5.1f);
		foreach (WheelCollider wheel in new[] { player.wheelFR, player.wheelFL, player.wheelBR, player.wheelBL, bot.wheelFR, bot.wheelFL, bot.wheelBR, bot.wheelBL })
			wheel.rpm = 300;
		StandIn.Frame ();
		Assert.Equal (0, player.wheelBL.motorTorque);
		Assert.Equal (50, bot.wheelBL.motorTorque);
		Color color = bot.transform.FindChild ("adskaya_tachila").FindChild ("Line005").renderer.material.color;
		// One channel at least 0.8 and two at most 0.2: a strong single hue.
		Assert.Equal (1, new[] { color.r, color.g, color.b }.Count (c => c >= 0.8f));
		Assert.Equal (2, new[] { color.r, color.g, color.b }.Count (c => c <= 0.2f));
		// Body and wheel mesh must share one Material object, not equal copies.
		Assert.Same (bot.transform.FindChild ("adskaya_tachila").FindChild ("Line005").renderer.material, bot.wheelFR.transform.FindChild ("wheel").FindChild ("wheel").FindChild ("Cylinder07").renderer.material);
	}

	[Fact]
	public void StuckCarGoesBackToItsLastMarkWithoutRecount ()
	{
		MoveCar player = Host.Race ();
		Do ("touch 0 began 700 100");
		// 0.8 s of throttle from z = -5 reaches Start at the origin, the first counted mark.
		Run (0.8f);
		Do ("touch 0 ended 700 100");
		Assert.Equal (1, player.marks_summary);
		// Mark2 is not the car's next mark, which is Mark1, so MarkTrigger leaves the count at 1.
		player.transform.position = GameObject.Find ("Mark2").transform.position;
		Run (1);
		Assert.Equal (1, player.marks_summary);
		Run (6);
		// After seven seconds stuck, the car is expected back at Start, its last mark, still with
		// one mark counted.
		Assert.Equal (Vector3.zero, player.transform.position);
		Assert.Equal (1, player.marks_summary);
	}

	[Fact]
	public void CrashesCostHealthAfterTheFirstAndNotOnWheels ()
	{
		MoveCar player = Host.Park ();
		// Two contacts on the body are expected to cost nothing, being the first crash.
		Do ("crash 2");
		Assert.Equal (1, Object.FindObjectOfType<MSlider> ().value);
		// A contact on a wheel collider is expected to cost nothing.
		player.gameObject.SendMessage ("OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { thisCollider = player.wheelFR } } });
		Assert.Equal (1, Object.FindObjectOfType<MSlider> ().value);
		Do ("crash 3");
		// Three body contacts take the value from 1 to 0.4.
		Assert.Equal (0.4f, Object.FindObjectOfType<MSlider> ().value, 3);
		// Instantiate here names its clone after the original plus "(Clone)".
		Assert.NotNull (GameObject.Find ("Sparks(Clone)"));
	}

	[Fact]
	public void ParkingCountsDownAndWinsStoppedAtTheMarker ()
	{
		Host.Park ();
		Run (0.02f);
		Assert.Equal ("Time: 50", Text ("CurrentLap"));
		Do ("touch 0 began 700 100");
		// 1.7 s of throttle, then a brake held for 1 s, is expected to stop the car at the marker
		// 20 units ahead.
		Run (1.7f);
		Do ("touch 0 ended 700 100", "touch 1 began 600 100");
		Run (1);
		Assert.Equal ("Time: 48", Text ("CurrentLap"));
		Assert.Contains ("Win, stars: 3", log.ToString ());
	}

	[Fact]
	public void Parking_LostAtTimeOutAndWhenHealthIsGone ()
	{
		Host.Park ();
		Run (50.1f);
		Assert.Equal ("Time: 0", Text ("CurrentLap"));
		Assert.Contains ("Lose, stars: 0", log.ToString ());
		Host.Park ();
		// Zero contacts, then six, are expected to end the game within two frames, before the
		// timer leaves 50.
		Do ("crash 0", "crash 6");
		Assert.False (Object.FindObjectOfType<Game> ().enabled);
		Assert.Equal ("Time: 50", Text ("CurrentLap"));
	}

	[Fact]
	public void CameraFollowsFromBehindLookingAtTheCar ()
	{
		MoveCar player = Host.Race ();
		Do ("touch 0 began 700 100");
		Run (2);
		Transform camera = GameObject.Find ("Main Camera").transform;
		Vector3 to_car = player.transform.position - camera.position;
		Assert.True (to_car.z > 2);
		// A dot product above 0.9 keeps the camera's forward within about 26 degrees of the line
		// to the car.
		Assert.True (to_car.normalized.x * camera.forward.x + to_car.normalized.y * camera.forward.y + to_car.normalized.z * camera.forward.z > 0.9f);
	}

	[Fact]
	public void CarsDriveOnlyAfterTheRaceStarts ()
	{
		MoveCar player = Host.Race ();
		InitCars.is_start = false;
		// Disabling InitCars keeps its Update from running, so the car is expected to stay at z =
		// -5 with no torque.
		Object.FindObjectOfType<InitCars> ().enabled = false;
		Do ("touch 0 began 700 100");
		Run (1);
		Assert.Equal (0, player.wheelBL.motorTorque);
		Assert.Equal (-5, player.transform.position.z);
		Object.FindObjectOfType<InitCars> ().enabled = true;
		Run (1);
		Assert.True (InitCars.is_start);
		Assert.True (player.transform.position.z > -5);
	}
}
