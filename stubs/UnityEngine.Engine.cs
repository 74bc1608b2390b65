// Stand-in for the Unity engine (UnityEngine): the player loop and lifecycle, messages, coroutines, Time, Random, Debug, Application, Screen, PlayerPrefs, Input, WWW, SystemInfo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	// The host: runs the scripts as Unity's player loop would.
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_Sorted;
		static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(float time, int frame, Action action)> s_Deferred = new List<(float, int, Action)>();
		static readonly List<(float time, Action action)> s_Timed = new List<(float, Action)>();
		static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), Msg> s_Methods = new Dictionary<(Type, string), Msg>();
		static bool s_InFrame;

		public static Action<string> Log = Console.WriteLine;
		public static event Action OnEndOfFrame;
		public static int FrameCount { get; private set; }
		internal static bool InFrame => s_InFrame;

		public static void SetExecutionOrder(Type t, int order) { s_Order[t] = order; s_Sorted = null; }
		public static void Defer(Action a, float delay = 0) => s_Deferred.Add((Time.s_Time + delay, FrameCount, a));
		// Runs at the end of the frame (after OnGUI) once the game time has passed (animation events).
		internal static void AddTimed(Action a, float delay) => s_Timed.Add((Time.s_Time + delay, a));
		public static void SendToAll(string message)
		{
			foreach (MonoBehaviour b in Sorted()) if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) Call(b, message);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.parent == null) DestroyGameObject(go);
			foreach (GameObject go in s_Objects.ToArray()) DestroyGameObject(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Sorted = null;
			s_Coroutines.Clear(); s_Deferred.Clear(); s_Timed.Clear(); s_Destroys.Clear();
			OnEndOfFrame = null;
			FrameCount = 0;
			Time.Reset();
			Input.Clear();
			GUILayout.Labels.Clear();
			Physics2D.Reset();
			SceneManagement.SceneManager.Reset();
			Application.LastOpenedURL = null;
			Screen.width = 1280; Screen.height = 720; Screen.dpi = 0;
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds * 60);
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame(float dt = 1 / 60f)
		{
			s_InFrame = true;
			try
			{
				FrameCount++;
				Time.BeginFrame(dt);
				Input.BeginFrame();
				foreach (var d in s_Deferred.ToArray())
					if (d.frame < FrameCount && Time.s_Time >= d.time) { s_Deferred.Remove(d); Guard(d.action); }

				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
				{
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixed = true;
					RunStarts();
					RunPhase("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
					Time.s_InFixed = false;
				}
				RunStarts();
				RunPhase("Update");
				RunCoroutines();
				RunPhase("LateUpdate");
				GUILayout.Labels.Clear();
				// OnGUI is called once per frame here, after the label list is cleared, unlike
				// Unity, which calls it once per GUI event, so several times a frame for layout
				// and repaint.
				RunPhase("OnGUI");
				foreach (var t in s_Timed.ToArray())
					if (Time.s_Time >= t.time - 1e-5f) { s_Timed.Remove(t); Guard(t.action); }
				RunDestroys();
				SceneManagement.SceneManager.DoPendingLoad();
				Guard(OnEndOfFrame);
			}
			finally { s_InFrame = false; }
		}

		static void Guard(Action a)
		{
			if (a == null) return;
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		// ---- registry
		internal static void Register(GameObject go) => s_Objects.Add(go);
		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) { s_Behaviours.Add(mb); s_Sorted = null; }
		}
		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_Objects) if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
		}
		internal static GameObject[] AllObjects() => s_Objects.ToArray();
		static int OrderOf(Component c) => s_Order.TryGetValue(c.GetType(), out int o) ? o : 0;
		static List<MonoBehaviour> Sorted()
		{
			if (s_Sorted == null)
				s_Sorted = s_Behaviours.Where(b => !b.m_Destroyed && !b.m_GameObject.m_IsAsset).OrderBy(OrderOf).ToList();
			return s_Sorted;
		}

		// ---- lifecycle
		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour b in Sorted())
					if (!b.m_Started && b.m_Live && !b.m_Destroyed) { b.m_Started = true; any = true; Call(b, "Start"); }
				if (!any) break;
			}
		}
		static void RunPhase(string method)
		{
			foreach (MonoBehaviour b in Sorted())
				if (b.m_Started && b.m_Live && !b.m_Destroyed) Call(b, method);
		}

		internal static void RefreshActive(GameObject root)
		{
			var on = new List<Component>();
			var off = new List<Component>();
			Collect(root, on, off);
			foreach (Component c in off)
			{
				if (c.m_Destroyed) continue;
				Disable(c);
				if (c is MonoBehaviour mb) StopCoroutines(mb);
			}
			Activate(on);
		}
		static void Collect(GameObject go, List<Component> on, List<Component> off)
		{
			bool now = go.activeInHierarchy;
			if (now != go.m_ActiveState)
			{
				go.m_ActiveState = now;
				(now ? on : off).AddRange(go.m_Components);
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.gameObject, on, off);
		}
		// Awake then OnEnable for each component of one activation batch, in execution order.
		internal static void Activate(List<Component> batch)
		{
			foreach (Component c in batch.OrderBy(OrderOf).ToList())
			{
				if (c.m_Destroyed || !c.m_GameObject.m_ActiveState) continue;
				if (!c.m_Awoken) { c.m_Awoken = true; c.OnEngineAwake(); }
				Enable(c);
			}
		}
		internal static void Enable(Component c)
		{
			if (c.m_Live || c.m_Destroyed || !c.IsEnabled || !c.m_GameObject.m_ActiveState) return;
			c.m_Live = true;
			c.OnEngineEnable();
		}
		internal static void Disable(Component c)
		{
			if (!c.m_Live) return;
			c.m_Live = false;
			c.OnEngineDisable();
		}

		internal static void QueueDestroy(Object obj, float t) => s_Destroys.Add((obj, Time.s_Time + t));
		static void RunDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				var due = s_Destroys.Where(d => Time.s_Time >= d.time - 1e-5f).ToList();
				if (due.Count == 0) break;
				foreach (var d in due) { s_Destroys.Remove(d); if (d.obj != null) d.obj.DestroyNow(); }
			}
		}
		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			var all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all) foreach (Component c in g.m_Components.ToArray()) Disable(c);
			foreach (GameObject g in all)
			{
				g.m_ActiveState = false;
				foreach (Component c in g.m_Components.ToArray()) Kill(c);
			}
			foreach (GameObject g in all) { g.m_Destroyed = true; s_Objects.Remove(g); }
			go.transform.DetachFromParent();
		}
		static void Subtree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.transform.m_Children) Subtree(t.gameObject, all);
		}
		internal static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			Disable(c);
			Kill(c);
			c.m_GameObject.m_Components.Remove(c);
		}
		static void Kill(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb) StopCoroutines(mb);
			if (c.m_Awoken) c.OnEngineDestroy();
			c.m_Destroyed = true;
			if (c is MonoBehaviour b) { s_Behaviours.Remove(b); s_Sorted = null; }
		}

		// ---- messages: methods found by name, any access, base classes included, 0 or 1 parameter
		sealed class Msg { public MethodInfo Method; public Type Param; }
		static Msg FindMsg(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out Msg found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && ps.Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = new Msg { Method = m, Param = ps.Length == 1 ? ps[0].ParameterType : null };
						break;
					}
				}
			return s_Methods[(type, name)] = found;
		}
		internal static MethodInfo FindMethod(Type type, string name) => FindMsg(type, name)?.Method;
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			Msg m = FindMsg(b.GetType(), name);
			if (m == null) return false;
			object[] args = m.Param == null ? null : new[] { arg == null && m.Param.IsValueType ? Activator.CreateInstance(m.Param) : arg };
			try
			{
				if (m.Method.Invoke(b, args) is IEnumerator e) StartCoroutine(b, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": " + e.Message); }
			return true;
		}
		internal static void Send(GameObject go, string name, object arg, SendMessageOptions options, bool broadcast)
		{
			bool taken = SendTo(go, name, arg, broadcast);
			if (!taken && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
		static bool SendTo(GameObject go, string name, object arg, bool broadcast)
		{
			if (!go.activeInHierarchy) return false;
			bool taken = false;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed && Call(mb, name, arg)) taken = true;
			if (broadcast)
				foreach (Transform t in go.transform.m_Children.ToArray())
					if (SendTo(t.gameObject, name, arg, true)) taken = true;
			return taken;
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)owner) c.m_Done = true;
		}
		static void Step(Coroutine c)
		{
			object y;
			try
			{
				if (!c.m_Routine.MoveNext()) { Finish(c); return; }
				y = c.m_Routine.Current;
			}
			catch (Exception e) { Debug.LogException(e); Finish(c); return; }
			if (c.m_Done) return;
			c.m_Frame = FrameCount;
			c.m_Wait = y is IEnumerator nested ? StartCoroutine(c.m_Owner, nested) : y;
			if (y is WaitForSeconds w) c.m_ResumeTime = Time.s_Time + w.m_Seconds;
			if (c.m_Wait is Coroutine child && child.m_Done) c.m_Wait = null;
		}
		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			foreach (Coroutine p in s_Coroutines.ToArray())
				if (p.m_Wait == c && !p.m_Done) Step(p);
		}
		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { c.m_Done = true; continue; }
				bool ready;
				if (c.m_Wait is Coroutine) ready = false;
				else if (c.m_Wait is WaitForSeconds) ready = c.m_Frame < FrameCount && Time.s_Time >= c.m_ResumeTime - 1e-5f;
				else ready = c.m_Frame < FrameCount;
				if (ready) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal int m_Frame;
		internal float m_ResumeTime;
		internal bool m_Done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public static class Time
	{
		internal static float s_Time, s_Delta, s_LevelLoad, s_FixedTime;
		internal static bool s_InFixed;
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		public static float time => s_InFixed ? s_FixedTime : s_Time;
		public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad => Math.Max(0, time - s_LevelLoad);
		public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;

		internal static void BeginFrame(float dt)
		{
			s_Delta = dt;
			s_Time += s_Delta;
		}
		internal static void LevelLoaded() => s_LevelLoad = s_Time;
		internal static void Reset()
		{
			s_Time = s_Delta = s_LevelLoad = s_FixedTime = 0;
			s_InFixed = false;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		/// <summary>
		/// Seeding replaces the generator with System.Random, so a seed gives different numbers
		/// here than the same seed gives in Unity.
		/// </summary>
		public static void InitState(int seed) => s_Rng = new System.Random(seed);
		// [0, 1], both ends included as in Unity
		public static float value => s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return max > min ? s_Rng.Next(min, max) : min - s_Rng.Next(0, min - max);
		}
		public static float Range(float min, float max) => min + (max - min) * value;
	}

	public static class Debug
	{
		static string Str(object m) => m == null ? "Null" : Convert.ToString(m, CultureInfo.InvariantCulture);
		public static void Log(object message) => Engine.Log?.Invoke(Str(message));
		/// <summary>
		/// Errors go to the same Engine.Log writer as plain messages and are marked only by an
		/// "[Error] " prefix, unlike Unity, which logs them with an error log type.
		/// </summary>
		public static void LogError(object message) => Engine.Log?.Invoke("[Error] " + Str(message));
		public static void LogException(Exception e) => LogError(e);
	}

	public static class Application
	{
		public static string LastOpenedURL { get; set; }
		/// <summary>
		/// Only records the URL and logs it, unlike Unity, which asks the system to open it.
		/// </summary>
		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Debug.Log("[OpenURL] " + url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Screen size is settable here and is whatever was last set (1280 by 720 at start and
		/// after Engine.Reset), unlike Unity, where width and height are read-only and report the
		/// real window.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; } = MakeId();
		static string MakeId()
		{
			byte[] h = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			return Convert.ToHexString(h).ToLowerInvariant();
		}
	}

	// In memory; Save() writes the file at $UNITY_PLAYERPREFS_PATH (default PlayerPrefs.prefs); loaded on first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Prefs;
		static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is string p && p != "" ? p : "PlayerPrefs.prefs";
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs != null) return s_Prefs;
				s_Prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string key = Uri.UnescapeDataString(f[1]), v = Uri.UnescapeDataString(f[2]);
						var ci = CultureInfo.InvariantCulture;
						s_Prefs[key] = f[0] == "i" ? int.Parse(v, ci) : f[0] == "f" ? float.Parse(v, ci) : (object)v;
					}
				return s_Prefs;
			}
		}
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				if (kv.Value is float fl) v = fl.ToString("R", CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, sb.ToString());
		}
		// Stand-in only: forget the memory so the next read loads the file (a next start of the game).
		public static void Reload() => s_Prefs = null;
	}

	public static class Input
	{
		static Vector3 s_Mouse;
		static readonly bool[] s_Held = new bool[3], s_Last = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		public static Vector3 mousePosition => s_Mouse;
		public static bool GetMouseButtonDown(int button) => s_Down[button];
		public static bool GetMouseButtonUp(int button) => s_Up[button];
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// Holding mouse button 0 counts as one touch, and nothing gives more than one, unlike
		/// Unity, which counts only real screen touches.
		/// </summary>
		public static int touchCount => s_Held[0] ? 1 : 0;
		// Host: the player's mouse (or finger), seen by the scripts from the next frame.
		public static void SetMousePosition(Vector3 p) => s_Mouse = p;
		public static void SetMouseButton(int button, bool down) => s_Held[button] = down;
		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				s_Down[i] = s_Held[i] && !s_Last[i];
				s_Up[i] = !s_Held[i] && s_Last[i];
				s_Last[i] = s_Held[i];
			}
		}
		internal static void Clear()
		{
			s_Mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) s_Held[i] = s_Last[i] = s_Down[i] = s_Up[i] = false;
		}
	}

	public class WWW
	{
		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
	}
}
