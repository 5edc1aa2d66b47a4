// Stand-in for the Unity engine (Unity 4 scripting API): only the members that src/ and example/
// call, doing their plain work. No rendering, sound or physics forces. StandIn (its own) runs the
// frames and starts new scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>> ();

		internal static IEnumerable<Component> Live ()
		{
			// Only each object's own flag is checked; in Unity a child of an inactive parent is
			// inactive too.
			return objects.Where (o => o.activeSelf).SelectMany (o => o.components).ToList ();
		}

		internal static void Call (MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke (b, args);
		}

		/// <summary>One frame of Time.deltaTime: Start once, FixedUpdate, Update, then due Invokes.</summary>
		public static void Frame ()
		{
			// FixedUpdate runs exactly once per frame, where Unity may run it zero or several
			// times.
			Time.frameCount++;
			foreach (string method in new[] { "Start", "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in Live ().OfType<MonoBehaviour> ().ToList ())
					if (b.enabled && b.gameObject.activeSelf && (method != "Start" || started.Add (b)))
						Call (b, method);
			foreach (var due in invokes.Where (i => i.Item3 <= Time.time).ToList ()) {
				invokes.Remove (due);
				Call (due.Item1, due.Item2);
			}
			Input.mouse_was_held = Input.mouse_held;
		}

		/// <summary>Clears the objects, the input and the clock for the next scene.</summary>
		public static void NewScene ()
		{
			objects.Clear ();
			started.Clear ();
			invokes.Clear ();
			Time.frameCount = 0;
			Input.axes.Clear ();
			Input.keys.Clear ();
			Input.touches = new Touch[0];
			Input.mouse_held = Input.mouse_was_held = false;
			Input.acceleration = Vector3.zero;
		}
	}

	public class Object
	{
		public virtual string name { get; set; }

		public static implicit operator bool (Object o)
		{
			return o != null;
		}

		/// <summary>A GameObject of the original's name at the given place.</summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// Unlike Unity, nothing of the original is copied: the clone is a bare object with
			// just a Transform.
			GameObject clone = new GameObject (original.name + "(Clone)");
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return FindObjectsOfType<T> ().FirstOrDefault ();
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return StandIn.Live ().OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			StandIn.objects.Add (this);
		}

		public static GameObject Find (string name)
		{
			return StandIn.objects.FirstOrDefault (o => o.activeSelf && o.name == name);
		}

		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			// Awake and OnEnable are not called here when a component is added; Unity calls them
			// at once.
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)components.Find (c => c is T);
		}

		public Camera camera { get { return GetComponent<Camera> (); } }

		/// <summary>Calls the method of that name on each behaviour of this object, as physics events do.</summary>
		public void SendMessage (string methodName, object value)
		{
			// A name no behaviour has is skipped silently; Unity's default reports an error for a
			// message with no receiver.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour> ().ToList ())
				StandIn.Call (b, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string methodName, float time)
		{
			StandIn.invokes.Add (Tuple.Create (this, methodName, Time.time + time));
		}
	}

	/// <summary>Keeps what is set: no parent-child maths.</summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localEulerAngles;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public List<Transform> children = new List<Transform> ();

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform FindChild (string name)
		{
			return children.Find (c => c.name == name);
		}

		public void Rotate (float xAngle, float yAngle, float zAngle)
		{
			// Only localEulerAngles change and sums are not wrapped; Unity turns rotation too and
			// reads angles back in 0..360.
			localEulerAngles += new Vector3 (xAngle, yAngle, zAngle);
		}

		public void LookAt (Vector3 worldPosition)
		{
			Vector3 d = (worldPosition - position).normalized;
			rotation = Quaternion.Euler (-MathF.Asin (d.y) * Mathf.Rad2Deg, Mathf.Atan2 (d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }

		/// <summary>Unsigned angle in degrees, 0 when either is zero.</summary>
		public static float Angle (Vector2 from, Vector2 to)
		{
			float lengths = MathF.Sqrt ((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
			return lengths == 0 ? 0 : MathF.Acos (Mathf.Clamp ((from.x * to.x + from.y * to.y) / lengths, -1, 1)) * Mathf.Rad2Deg;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return MathF.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { return magnitude == 0 ? zero : this / magnitude; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return a * (1 / d); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		/// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
		public static Quaternion Euler (float x, float y, float z)
		{
			return Turn (0, 1, 0, y) * Turn (1, 0, 0, x) * Turn (0, 0, 1, z);
		}

		static Quaternion Turn (float ax, float ay, float az, float degrees)
		{
			float half = degrees * Mathf.Deg2Rad / 2, s = MathF.Sin (half);
			return new Quaternion (ax * s, ay * s, az * s, MathF.Cos (half));
		}

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * new Quaternion (-q.x, -q.y, -q.z, q.w);
			return new Vector3 (r.x, r.y, r.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1, 1); } }
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;

		public static float Abs (float f) { return Math.Abs (f); }
		public static float Atan2 (float y, float x) { return MathF.Atan2 (y, x); }
		public static float Clamp (float value, float min, float max) { return Math.Clamp (value, min, max); }

		/// <summary>The shortest turn from current to target, in -180..180 degrees.</summary>
		public static float DeltaAngle (float current, float target)
		{
			// An exact half turn gives -180 here; Unity's gives 180.
			return ((target - current) % 360 + 540) % 360 - 180;
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random ();

		public static float value { get { return (float)random.NextDouble (); } }
		public static int Range (int min, int max) { return random.Next (min, max); }
		public static float Range (float min, float max) { return min + value * (max - min); }
	}

	public static class Time
	{
		/// <summary>
		/// Time advances a fixed 0.02 s a frame and restarts at 0 with each scene; Unity's
		/// deltaTime follows the real frame rate.
		/// </summary>
		public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
		public static int frameCount;
		public static float time { get { return frameCount * deltaTime; } }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }
	}

	public enum KeyCode { Space }
	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public enum RuntimePlatform { WindowsEditor, Android }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public class Gyroscope
	{
		public bool enabled;
	}

	/// <summary>Set by the host each frame: axes, keys, the mouse's button and place, touches.</summary>
	public static class Input
	{
		public static Dictionary<string, float> axes = new Dictionary<string, float> ();
		public static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		public static bool mouse_held;
		internal static bool mouse_was_held;
		public static Vector3 mousePosition, acceleration;
		public static Touch[] touches = new Touch[0];
		public static Gyroscope gyro = new Gyroscope ();

		public static int touchCount { get { return touches.Length; } }
		/// <summary>
		/// An axis never set gives 0 here; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis (string axisName) { return axes.GetValueOrDefault (axisName); }
		public static bool GetKey (KeyCode key) { return keys.Contains (key); }
		public static bool GetMouseButton (int button) { return mouse_held; }
		public static bool GetMouseButtonDown (int button) { return mouse_held && !mouse_was_held; }
		public static bool GetMouseButtonUp (int button) { return !mouse_held && mouse_was_held; }
	}

	public static class Application
	{
		/// <summary>A phone unless the host sets WindowsEditor.</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = System.IO.Path.GetTempPath ();

		/// <summary>No renderer here: nothing is captured.</summary>
		public static void CaptureScreenshot (string filename) { }
	}

	public static class QualitySettings
	{
		public static float shadowDistance;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public static class Resources
	{
		/// <summary>A blank placeholder asset of that name: the art is not here.</summary>
		public static Object Load (string path, Type systemTypeInstance = null)
		{
			// Unity returns null when the path holds no asset; here any path gives a blank asset.
			Object asset = (Object)Activator.CreateInstance (systemTypeInstance ?? typeof(Object));
			asset.name = path;
			return asset;
		}
	}

	/// <summary>Its fields are set by the host; no forces are simulated.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
	}

	/// <summary>No sound device: playing changes nothing.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, dopplerLevel = 1;

		public void Play () { }
		public void Stop () { }
		public void PlayDelayed (float delay) { }
	}

	public class AudioClip : Object { }
	public class Sprite : Object { }
	public class Collider : Component { }

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	/// <summary>Keeps its settings and torques; the host sets radius and rpm.</summary>
	public class WheelCollider : Collider
	{
		public float suspensionDistance, mass, radius, brakeTorque, motorTorque, rpm;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
	}

	/// <summary>A screen point is the world's x and y, one to one.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any camera found first counts; Unity's main is only a camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera> (); } }

		public Ray ScreenPointToRay (Vector3 position)
		{
			return new Ray { origin = new Vector3 (position.x, position.y, 0), direction = Vector3.forward };
		}

		public Vector3 WorldToScreenPoint (Vector3 position)
		{
			return new Vector3 (position.x, position.y, 0);
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		/// <summary>Hits the first enabled collider of an active object whose box or circle holds the origin.</summary>
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D { collider = StandIn.Live ().OfType<Collider2D> ().FirstOrDefault (c => c.enabled && Holds (c, origin)) };
		}

		static bool Holds (Collider2D c, Vector2 p)
		{
			float dx = Math.Abs (p.x - c.transform.position.x), dy = Math.Abs (p.y - c.transform.position.y);
			BoxCollider2D box = c as BoxCollider2D;
			if (box != null)
				return dx <= box.size.x / 2 && dy <= box.size.y / 2;
			// Box size and circle radius default to 0 here, so an unset circle holds only its
			// centre; Unity's defaults are 1 by 1 and 0.5.
			return dx * dx + dy * dy <= ((CircleCollider2D)c).radius * ((CircleCollider2D)c).radius;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;

		internal Material () { }

		public Material (Material source)
		{
			color = source.color;
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material ();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}
