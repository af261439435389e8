// Stand-in for the Unity engine (not rebuilt): only the members that src/ calls, doing the engine's
// work that the scripts rest on, and the host hooks in Host (run one frame, load a level, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Host
	{
		public static Action<string> loadLevel;
		public static bool quit;
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		internal static List<(MonoBehaviour o, float t, string m)> invokes = new List<(MonoBehaviour, float, string)>();
		internal static List<(MonoBehaviour o, IEnumerator e)> routines = new List<(MonoBehaviour, IEnumerator)>();

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			Each(m => { if (started.Add(m)) Call(m, "Start"); });
			Each(m => Call(m, "Update"));
			Each(m => Call(m, "OnGUI"));
			foreach (var i in invokes.ToArray())
				if (i.t <= Time.time && invokes.Remove(i) && i.o) Call(i.o, i.m);
			foreach (var r in routines.ToArray())
				if (!r.o || !(r.e.Current is WWW w && !w.isDone) && !Step(r.e)) routines.Remove(r);
			Input.keys.Clear();
			Input.down = Input.up = false;
			GUI.typed = GUI.clicked = null;
		}

		static void Each(Action<MonoBehaviour> a)
		{
			foreach (var g in GameObject.all.ToArray())
				if (g && g.activeInHierarchy)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour m && m && m.enabled) a(m);
		}

		// Runs a coroutine to its next yield; an exception is logged and ends it, as in Unity.
		internal static bool Step(IEnumerator e)
		{
			try { return e.MoveNext(); }
			catch (Exception x) { Debug.LogError(x); return false; }
		}

		// Calls a method with no parameters by name, public or not; an exception is logged.
		internal static void Call(object o, string name)
		{
			var m = o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { m?.Invoke(o, null); }
			catch (TargetInvocationException x) { Debug.LogError(x.InnerException); }
		}
	}

	public class Object
	{
		public string name = "";
		internal bool dead;

		public static implicit operator bool(Object o) { return o != null && !o.dead; }

		public static Object Instantiate(Object original)
		{
			var s = (GameObject)original;
			var g = new GameObject(s.name) { tag = s.tag, activeSelf = s.activeSelf };
			g.transform.localPosition = s.transform.position;
			g.transform.localScale = s.transform.localScale;
			foreach (var c in s.components)
				if (!(c is Transform))
				{
					var k = (Component)c.MemberwiseClone();
					k.gameObject = g;
					g.components.Add(k);
				}
			foreach (Transform t in s.transform)
				((GameObject)Instantiate(t.gameObject)).transform.parent = g.transform;
			return g;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var g = (GameObject)Instantiate(original);
			g.transform.position = position;
			return g;
		}

		/// <summary>
		/// Destroys immediately, and only a GameObject (the cast fails for a Component); Unity
		/// defers destruction to the end of the frame and also accepts components.
		/// </summary>
		public static void Destroy(Object o)
		{
			var g = (GameObject)o;
			foreach (Transform t in g.transform.children.ToArray()) Destroy(t.gameObject);
			g.transform.parent = null;
			g.dead = true;
			g.components.ForEach(c => c.dead = true);
			GameObject.all.Remove(g);
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag = "";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { activeSelf = value; }
		public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		/// <summary>
		/// Includes components on inactive children, unlike Unity, whose default skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() { return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray(); }
		public static GameObject Find(string name) { return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		/// <summary>
		/// An undefined tag just finds nothing here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
		/// <summary>
		/// A method no component has is silently skipped; Unity's default logs a missing-receiver
		/// error.
		/// </summary>
		public void SendMessage(string method) { foreach (var c in components.ToArray()) Host.Call(c, method); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public new string name { get { return gameObject.name; } }
		public Transform transform { get { return gameObject.transform; } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the world position; there is no rotation or scale.
		public Transform parent
		{
			get { return p; }
			set { var w = position; p?.children.Remove(this); p = value; p?.children.Add(this); position = w; }
		}
		public Vector3 position
		{
			get { return p == null ? localPosition : p.position + localPosition; }
			set { localPosition = p == null ? value : value - p.position; }
		}
		public void Translate(Vector3 v) { localPosition = localPosition + v; }
		public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string method, float delay) { Host.invokes.Add((this, Time.time + delay, method)); }
		public void StartCoroutine(IEnumerator routine) { if (Host.Step(routine)) Host.routines.Add((this, routine)); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Camera : Behaviour
	{
		// A pixel is a unit, as under a pixel-perfect UI root.
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}

	public class GUIText : Behaviour { public string text = ""; }
	public class GUITexture : Behaviour { public Color color; }
	public class AudioClip : Object { }

	public static class AudioSource
	{
		/// <summary>
		/// Only logs the clip name and plays no sound; in Unity, AudioSource is a component class.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("PlayClipAtPoint " + clip.name); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
	}

	/// <summary>
	/// Identity is left all zero here, whereas Unity's is (0, 0, 0, 1).
	/// </summary>
	public struct Quaternion { public static Quaternion identity; }
	/// <summary>
	/// The arguments are ignored and nothing is stored, unlike Unity's Rect.
	/// </summary>
	public struct Rect { public Rect(float x, float y, float width, float height) { } }

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step, and time only advances in Host.Frame; Unity measures real frame time.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float time;
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Home, End, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	// Holds one frame's input, set by the host: keys tapped, mouse down / held / up, mousePosition.
	public static class Input
	{
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static bool down, held, up;
		public static Vector3 mousePosition;
		public static bool anyKeyDown { get { return keys.Count > 0 || down; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// True on the frame a key is tapped, the same as GetKeyDown; Unity reports release frames.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// The button number is ignored, so every button reads the same state, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return down; }
		public static bool GetMouseButton(int button) { return held; }
		public static bool GetMouseButtonUp(int button) { return up; }
	}

	// The host sets what is typed and the label clicked this frame.
	public static class GUI
	{
		public static string typed, clicked;
		public static string TextField(Rect position, string text) { return typed ?? text; }
		public static bool Button(Rect position, string text) { return text == clicked; }
	}

	public static class Screen
	{
		public static int width = 960, height = 640;
	}

	public static class Application
	{
		static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
		/// <summary>
		/// Settable here, so tests can redirect saves; in Unity this property is read-only.
		/// </summary>
		public static string persistentDataPath { get { return System.IO.Directory.CreateDirectory(path).FullName; } set { path = value; } }
		public static void Quit() { Debug.Log("Application.Quit"); Host.quit = true; }

		public static void LoadLevel(string name)
		{
			foreach (var g in GameObject.all.ToArray()) if (g.transform.parent == null) Object.Destroy(g);
			Host.loadLevel(name);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	// A real HTTP GET; text is the body, or "" with the error logged.
	public class WWW
	{
		readonly Task<string> task;
		public WWW(string url) { task = Get(url); }
		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return task.Result; } }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		static async Task<string> Get(string url)
		{
			try { return await new HttpClient().GetStringAsync(url); }
			catch (Exception e) { Debug.LogError(e.Message); return ""; }
		}
	}
}
