// The start: builds the race or the parking scene as the game's scenes hold them, does the
// engine's part (frames, plain car physics, mark triggers, collisions, the player's input from
// standard input) and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	/// <summary>Speed a second that one unit of wheel torque gives or, as a brake, takes.</summary>
	const float speed_per_torque = 0.1f;
	const float mark_radius = 1.5f;

	public static MoveCar player;
	static HashSet<(MoveCar, MarkTrigger)> inside = new HashSet<(MoveCar, MarkTrigger)> ();
	static Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2> ();

	public static void Main (string[] args)
	{
		Application.platform = args.Contains ("editor") ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
		if (args.FirstOrDefault () == "park")
			Park ();
		else
			Race ();
		Queue<string> lines = new Queue<string> (Console.In.ReadToEnd ().Split ('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
		tk2dTextMesh[] hud = { GameObject.Find ("CurrentLap").GetComponent<tk2dTextMesh> (), GameObject.Find ("CurrentPlace").GetComponent<tk2dTextMesh> () };
		string[] shown = { "", "" };
		Game game = Object.FindObjectOfType<Game> ();
		while (game.enabled && Time.time < 300) {
			while (lines.Count > 0 && Number (lines.Peek ().Split (' ')[0]) <= Time.time)
				Apply (lines.Dequeue ());
			Step ();
			for (int i = 0; i < hud.Length; i++)
				if (hud[i].text != shown[i])
					Console.WriteLine ("{0:F2} s  {1}: {2}", Time.time, hud[i].name, shown[i] = hud[i].text);
			if (Time.frameCount % 50 == 0) {
				AudioSource music = Object.FindObjectOfType<MyMusic> () ? Object.FindObjectOfType<MyMusic> ().audio : null;
				Console.WriteLine ("{0:F0} s  speed {1:F1}  steering {2:F2}  brake {3:F1}  health {4:F1}  music {5}", Time.time,
					player.rigidbody.velocity.magnitude, player.horizontal_axis, player.breake_volume,
					Object.FindObjectOfType<MSlider> ().value, music && music.clip ? music.clip.name : "-");
			}
		}
	}

	static float Number (string word)
	{
		return float.Parse (word, CultureInfo.InvariantCulture);
	}

	/// <summary>Applies one input line: seconds, then touch, mouse, axis, key or crash.</summary>
	public static void Apply (string line)
	{
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[1]) {
		case "touch":
			int finger = int.Parse (w[2]);
			Vector2 at = new Vector2 (Number (w[4]), Number (w[5])), from = fingers.GetValueOrDefault (finger, at);
			fingers[finger] = at;
			Input.touches = Input.touches.Append (new Touch { fingerId = finger, phase = Enum.Parse<TouchPhase> (w[3], true), position = at, deltaPosition = new Vector2 (at.x - from.x, at.y - from.y) }).ToArray ();
			break;
		case "mouse":
			Input.mousePosition = new Vector3 (Number (w[3]), Number (w[4]), 0);
			Input.mouse_held = w[2] != "up";
			break;
		case "axis":
			Input.axes[w[2]] = Number (w[3]);
			break;
		case "key":
			if (w[3] == "1")
				Input.keys.Add (KeyCode.Space);
			else
				Input.keys.Remove (KeyCode.Space);
			break;
		case "crash":
			Hit (player, Enumerable.Repeat (player.GetComponent<Collider> (), int.Parse (w[2])).ToArray ());
			break;
		}
	}

	/// <summary>One frame, then the physics: each car moves toward its next mark (straight ahead with
	/// none) at a speed from its wheels' motor torque less their brake torque.</summary>
	public static void Step ()
	{
		StandIn.Frame ();
		Input.touches = new Touch[0];
		foreach (MoveCar car in Object.FindObjectsOfType<MoveCar> ()) {
			WheelCollider[] wheels = { car.wheelFR, car.wheelFL, car.wheelBR, car.wheelBL };
			float speed = car.wheelBL.rpm * Turn (car.wheelBL) + wheels.Sum (c => c.motorTorque) * speed_per_torque * Time.deltaTime;
			float brake = wheels.Sum (c => c.brakeTorque) * speed_per_torque * Time.deltaTime;
			speed = Mathf.Abs (speed) <= brake ? 0 : speed - Math.Sign (speed) * brake;
			Transform mark = car.GetNextMark ();
			car.rigidbody.velocity = (mark ? (mark.position - car.transform.position).normalized : car.transform.forward) * speed;
			car.transform.position += car.rigidbody.velocity * Time.deltaTime;
			foreach (WheelCollider wheel in wheels)
				wheel.rpm = speed / Turn (wheel);
			if (Time.frameCount == 1)
				Hit (car, wheels);
			foreach (MarkTrigger trigger in Object.FindObjectsOfType<MarkTrigger> ()) {
				if ((trigger.transform.position - car.transform.position).magnitude >= mark_radius)
					inside.Remove ((car, trigger));
				else if (inside.Add ((car, trigger)))
					trigger.gameObject.SendMessage ("OnTriggerEnter", car.GetComponent<Collider> ());
			}
		}
	}

	/// <summary>The speed, in units a second, that one rpm of this wheel gives.</summary>
	static float Turn (WheelCollider wheel)
	{
		return 2 * MathF.PI * wheel.radius / 60;
	}

	static void Hit (MoveCar car, Collider[] colliders)
	{
		car.gameObject.SendMessage ("OnCollisionEnter", new Collision { contacts = colliders.Select (c => new ContactPoint { point = car.transform.position, normal = Vector3.up, thisCollider = c }).ToArray () });
	}

	/// <summary>The race: marks in a loop from "Start", the player's car and two bots behind it.</summary>
	public static MoveCar Race ()
	{
		Scene ();
		new GameObject ("MyMusic").AddComponent<AudioSource> ().gameObject.AddComponent<MyMusic> ();
		string[] names = { "Start", "Mark1", "Mark2", "Mark3" };
		Vector3[] places = { Vector3.zero, new Vector3 (0, 0, 40), new Vector3 (40, 0, 40), new Vector3 (40, 0, 0) };
		MarkTrigger[] marks = names.Select ((name, i) => Child (name, null, places[i]).AddComponent<MarkTrigger> ()).ToArray ();
		for (int i = 0; i < marks.Length; i++)
			marks[i].next_mark = marks[(i + 1) % marks.Length].transform;
		Car ("Player", new Vector3 (0, 0, -5), true);
		Car ("Bot1", new Vector3 (0, 0, -10), false);
		Car ("Bot2", new Vector3 (0, 0, -15), false);
		return player;
	}

	/// <summary>The parking: the player's car facing the ParkMarker 20 units ahead.</summary>
	public static MoveCar Park ()
	{
		Scene ();
		Car ("Player", Vector3.zero, true);
		Child ("ParkMarker", null, new Vector3 (0, 0, 20)).AddComponent<ParkMarker> ();
		return player;
	}

	/// <summary>What both scenes hold: the UI camera, the controls, the HUD, Game and InitCars.</summary>
	static void Scene ()
	{
		StandIn.NewScene ();
		inside.Clear ();
		fingers.Clear ();
		new GameObject ("UICamera").AddComponent<Camera> ();
		Transform panel = new GameObject ("Controls").transform;
		Control<MButtonWheel> ("MoveWheel", panel, 100, 100);
		Control<MButton> ("MoveLeft", panel, 50, 250);
		Control<MButton> ("MoveRight", panel, 150, 250);
		Control<MButton> ("MoveForward", panel, 700, 100);
		Control<MButton> ("MoveBack", panel, 600, 100);
		panel.gameObject.AddComponent<InitControl> ();
		SelectMoveDirection direction = Control<MButton> ("MoveDirection", null, 700, 250).gameObject.AddComponent<SelectMoveDirection> ();
		direction.forward = Resources.Load ("Forward", typeof(Sprite)) as Sprite;
		direction.back = Resources.Load ("Back", typeof(Sprite)) as Sprite;
		new GameObject ("CurrentLap").AddComponent<tk2dTextMesh> ();
		new GameObject ("CurrentPlace").AddComponent<tk2dTextMesh> ();
		new GameObject ("Health").AddComponent<MSlider> ();
		new GameObject ("Game").AddComponent<Game> ();
		new GameObject ("InitCars").AddComponent<InitCars> ();
	}

	/// <summary>A control of size 80 at a screen point: the wheel round, the buttons square.</summary>
	static T Control<T> (string name, Transform panel, float x, float y) where T : MUIComponent, new()
	{
		GameObject control = Child (name, panel, new Vector3 (x, y, 0));
		control.AddComponent<SpriteRenderer> ();
		if (typeof(T) == typeof(MButtonWheel))
			control.AddComponent<CircleCollider2D> ();
		else
			control.AddComponent<BoxCollider2D> ().size = new Vector2 (80, 80);
		T component = control.AddComponent<T> ();
		component.width = component.height = 80;
		return component;
	}

	static GameObject Child (string name, Transform parent, Vector3 position = default)
	{
		GameObject child = new GameObject (name);
		child.transform.position = position;
		if (parent)
			parent.children.Add (child.transform);
		return child;
	}

	/// <summary>A car with the parts MoveCar and InitCars look up; the player's has wheels twice as
	/// big, so under the same rpm limits it is as fast as a bot when it leads, and gets the following
	/// camera; each bot a CarBotAI and a disabled PlayerControl.</summary>
	static void Car (string name, Vector3 position, bool is_player)
	{
		GameObject car = Child (name, null, position);
		car.AddComponent<Rigidbody> ();
		car.AddComponent<AudioSource> ();
		car.AddComponent<Collider> ();
		car.AddComponent<PlayerControl> ().enabled = is_player;
		if (!is_player)
			car.AddComponent<CarBotAI> ();
		MoveCar move = car.AddComponent<MoveCar> ();
		Transform body = Child ("adskaya_tachila", car.transform).transform;
		foreach (string part in new[] { "Line005", "Line004", "Box015" })
			Child (part, body).AddComponent<Renderer> ();
		string[] wheels = { "wheelFR", "wheelFL", "wheelBR", "wheelBL" }, meshes = { "Cylinder07", "Cylinder06", "Cylinder04", "Cylinder05" };
		WheelCollider[] colliders = new WheelCollider[4];
		for (int i = 0; i < 4; i++) {
			colliders[i] = Child (wheels[i], car.transform).AddComponent<WheelCollider> ();
			colliders[i].radius = is_player ? 1 : 0.5f;
			Child (meshes[i], Child ("wheel", Child ("wheel", colliders[i].transform).transform).transform).AddComponent<Renderer> ();
		}
		move.wheelFR = colliders[0];
		move.wheelFL = colliders[1];
		move.wheelBR = colliders[2];
		move.wheelBL = colliders[3];
		if (is_player) {
			player = move;
			GameObject camera = new GameObject ("Main Camera");
			camera.AddComponent<Camera> ();
			camera.AddComponent<CameraFollowCar> ().target = move.rigidbody;
		}
	}
}
