// Stand-in for the Unity engine (UnityEngine), not the engine: only the members that src/ and example/ call,
// doing the plainest work that lets the game's scripts run. The host lays out the scene and calls Engine.Frame
// once per 0.02 s of game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
	}

	/// Keeps Euler angles, each in [0,360), so eulerAngles reads back what was written.
	public struct Quaternion {
		public Vector3 eulerAngles;
		static float Wrap (float a) => (a % 360 + 360) % 360;
		public static Quaternion Euler (float x, float y, float z) => new Quaternion { eulerAngles = new Vector3 (Wrap (x), Wrap (y), Wrap (z)) };
	}

	public struct Color {
		public float r, g, b, a;
		public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
	}

	public static class Mathf {
		public static float Max (float a, float b) => Math.Max (a, b);
		public static float Min (float a, float b) => Math.Min (a, b);
		public static float Ceil (float f) => MathF.Ceiling (f);
	}

	public static class Random {
		static readonly System.Random generator = new System.Random ();
		public static float Range (float min, float max) => min + (float)generator.NextDouble () * (max - min);
		public static int Range (int min, int max) => generator.Next (min, max);
	}

	public static class Time {
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Application {
		public static int targetFrameRate;
	}

	/// The host sets one tap for one frame: mouse button 0 down at mousePosition.
	public static class Input {
		internal static bool tapped;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown (int button) => button == 0 && tapped;
	}

	/// Kept in a text file of key=value lines, written on every Set; Engine.Reset names the file.
	public static class PlayerPrefs {
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();
		static string file;
		internal static void Open (string path)
		{
			file = path;
			values.Clear ();
			if (File.Exists (path)) {
				foreach (string line in File.ReadAllLines (path)) {
					int i = line.IndexOf ('=');
					values [line.Substring (0, i)] = line.Substring (i + 1);
				}
			}
		}
		static void Set (string key, string value)
		{
			values [key] = value;
			File.WriteAllLines (file, values.Select (p => p.Key + "=" + p.Value));
		}
		static string Get (string key, string empty) => values.TryGetValue (key, out string v) ? v : empty;
		public static void SetInt (string key, int value) => Set (key, value.ToString (CultureInfo.InvariantCulture));
		public static void SetFloat (string key, float value) => Set (key, value.ToString (CultureInfo.InvariantCulture));
		public static void SetString (string key, string value) => Set (key, value);
		public static int GetInt (string key) => int.Parse (Get (key, "0"), CultureInfo.InvariantCulture);
		public static float GetFloat (string key) => float.Parse (Get (key, "0"), CultureInfo.InvariantCulture);
		public static string GetString (string key) => Get (key, "");
	}

	public class Object {
		public string name;
		public static Object Instantiate (Object original)
		{
			// Only GameObjects can be copied here; Unity also instantiates a component by copying
			// its object.
			Transform t = ((GameObject)original).transform;
			return Instantiate (original, t.position, t.rotation);
		}
		/// Copies the object with its children and components as a new active root.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Engine.Copy ((GameObject)original, null);
			copy.transform.localPosition = position;
			copy.transform.rotation = rotation;
			return copy;
		}
		/// The object leaves the scene with its children at the end of the frame.
		public static void Destroy (Object obj) { ((GameObject)obj).destroyed = true; }
	}

	public class GameObject : Object {
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();
		internal bool destroyed;
		public bool activeSelf { get; private set; } = true;
		public GameObject () : this ("New Game Object") { }
		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.roots.Add (this);
		}
		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// This only sets the flag: unlike Unity, activating an object here runs no Awake or
		/// OnEnable, so a component added while its object is inactive is never awoken.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }
		public T AddComponent<T> () where T : Component, new() => (T)Add (new T ());
		/// Awake runs here, on an object active in its hierarchy.
		internal Component Add (Component c)
		{
			c.gameObject = this;
			components.Add (c);
			if (activeInHierarchy) {
				Engine.Send (c, "Awake");
			}
			return c;
		}
		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();
		public T GetComponentInChildren<T> () where T : Component => GetComponentsInChildren<T> ().FirstOrDefault ();
		/// <summary>
		/// Inactive descendants are included, unlike Unity's GetComponentsInChildren without
		/// includeInactive, which skips components on inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T> () where T : Component => Engine.Tree (this, false).SelectMany (g => g.components.OfType<T> ()).ToArray ();
		public static GameObject Find (string name) => Engine.All ().FirstOrDefault (g => g.name == name);
	}

	public class Component : Object {
		public GameObject gameObject;
		public bool enabled = true;
		public Transform transform => gameObject.transform;
		public AudioSource audio => GetComponent<AudioSource> ();
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
		public T[] GetComponentsInChildren<T> () where T : Component => gameObject.GetComponentsInChildren<T> ();
		internal virtual Component Copy () => (Component)MemberwiseClone ();
	}

	/// Position is the parent's position plus localPosition.
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<GameObject> children = new List<GameObject> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;
		public Transform parent {
			get => parentTransform;
			set
			{
				(parentTransform == null ? Engine.roots : parentTransform.children).Remove (gameObject);
				parentTransform = value;
				(value == null ? Engine.roots : value.children).Add (gameObject);
			}
		}
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
		public void Rotate (Vector3 eulers)
		{
			Vector3 e = rotation.eulerAngles + eulers;
			rotation = Quaternion.Euler (e.x, e.y, e.z);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void Invoke (string methodName, float time) { Engine.invokes.Add ((this, methodName, Time.realtimeSinceStartup + time)); }
		public static void print (object message) { Console.WriteLine (message); }
	}

	public class Texture : Object { }
	public class AudioClip : Object { }
	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
	}
	public class Renderer : Component { }
	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
	}
	/// A copied renderer gets its own Material.
	public class MeshRenderer : Renderer {
		public Material material = new Material ();
		internal override Component Copy ()
		{
			MeshRenderer c = (MeshRenderer)base.Copy ();
			c.material = new Material { mainTexture = material.mainTexture, color = material.color };
			return c;
		}
	}
	public class TextMesh : Component {
		public string text;
	}
	public class AudioSource : Component {
		public void PlayOneShot (AudioClip clip) { Console.WriteLine ("sound " + clip.name); }
	}
	public class BoxCollider : Component {
		public Vector3 size = Vector3.one;
	}

	/// Starts at origin and looks along +z.
	public struct Ray {
		public Vector3 origin;
	}
	public struct RaycastHit {
		public BoxCollider collider;
	}

	/// Orthographic: screen pixel (x, y) lies at the camera's position plus (x/100, y/100).
	public class Camera : Component {
		/// <summary>
		/// Takes the first camera on any active object, with no tag check, where Unity wants an
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.All ().Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null);
		public Ray ScreenPointToRay (Vector3 position) => new Ray { origin = transform.position + new Vector3 (position.x / 100, position.y / 100, 0) };
	}

	public static class Physics {
		/// The nearest enabled BoxCollider whose box, size times localScale around its position, the ray meets.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit ();
			Vector3 o = ray.origin;
			foreach (GameObject g in Engine.All ()) {
				BoxCollider box = g.GetComponent<BoxCollider> ();
				if (box == null || !box.enabled) {
					continue;
				}
				Vector3 p = g.transform.position, s = g.transform.localScale;
				// Boxes are axis-aligned and ignore rotation, unlike Unity's colliders, which turn
				// with their object.
				float distance = Math.Max (0, p.z - box.size.z * s.z / 2 - o.z);
				if (Math.Abs (o.x - p.x) <= box.size.x * s.x / 2 && Math.Abs (o.y - p.y) <= box.size.y * s.y / 2
					&& p.z + box.size.z * s.z / 2 >= o.z && distance < maxDistance) {
					maxDistance = distance;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}
	}

	/// The host's side: the scene, the frame loop and the tap.
	public static class Engine {
		public static readonly List<GameObject> roots = new List<GameObject> ();
		internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)> ();
		static int frames;

		/// An empty scene at time 0, with PlayerPrefs kept in prefsFile.
		public static void Reset (string prefsFile)
		{
			roots.Clear ();
			invokes.Clear ();
			frames = 0;
			Time.realtimeSinceStartup = 0;
			PlayerPrefs.Open (prefsFile);
		}

		public static void Run (float seconds)
		{
			for (int i = 0; i < Math.Round (seconds / 0.02f); i++) {
				Frame ();
			}
		}

		/// A tap at screen pixel (x, y), then one frame.
		public static void Tap (float x, float y)
		{
			Input.tapped = true;
			Input.mousePosition = new Vector3 (x, y, 0);
			Frame ();
			Input.tapped = false;
		}

		/// Start where not yet run and FixedUpdate, the Invokes that are due, Update, then destroyed objects leave.
		public static void Frame ()
		{
			// Time here is game time, 0.02 s per frame, while Unity's realtimeSinceStartup follows
			// the wall clock; Invoke deadlines and every timing in the tests rest on this count.
			Time.realtimeSinceStartup = ++frames * 0.02f;
			Phase ("FixedUpdate");
			foreach (var i in invokes.Where (i => i.time <= Time.realtimeSinceStartup).OrderBy (i => i.time).ToList ()) {
				invokes.Remove (i);
				if (!i.target.gameObject.destroyed) {
					Send (i.target, i.method);
				}
			}
			Phase ("Update");
			Sweep (roots);
		}

		static void Phase (string message)
		{
			// The enabled flag is not checked, so disabled behaviours still get Start, FixedUpdate
			// and Update, which Unity would skip.
			foreach (MonoBehaviour b in All ().SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToList ()) {
				if (!b.started) {
					b.started = true;
					Send (b, "Start");
				}
				Send (b, message);
			}
		}

		static void Sweep (List<GameObject> list)
		{
			foreach (GameObject g in list.Where (g => g.destroyed).ToList ()) {
				list.Remove (g);
				foreach (GameObject d in Tree (g, false)) {
					d.destroyed = true;
					d.components.ForEach (c => Send (c, "OnDestroy"));
				}
			}
			list.ForEach (g => Sweep (g.transform.children));
		}

		internal static void Send (Component c, string message)
		{
			MethodInfo m = c.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke (c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static GameObject Copy (GameObject original, Transform parent)
		{
			// The copy keeps the original's name, where Unity appends (Clone); tests that group
			// cards by name depend on this.
			GameObject g = new GameObject (original.name);
			g.SetActive (original.activeSelf);
			if (parent != null) {
				g.transform.parent = parent;
			}
			g.transform.localPosition = original.transform.localPosition;
			g.transform.localScale = original.transform.localScale;
			g.transform.rotation = original.transform.rotation;
			original.components.ForEach (c => g.Add (c.Copy ()));
			original.transform.children.ForEach (c => Copy (c, g.transform));
			return g;
		}

		internal static IEnumerable<GameObject> Tree (GameObject g, bool activeOnly)
		{
			if (activeOnly && !g.activeSelf) {
				yield break;
			}
			yield return g;
			foreach (GameObject child in g.transform.children.ToList ()) {
				foreach (GameObject d in Tree (child, activeOnly)) {
					yield return d;
				}
			}
		}

		/// Every object active in its hierarchy.
		internal static IEnumerable<GameObject> All () => roots.ToList ().SelectMany (g => Tree (g, true));
	}
}
