// Part of the plain stand-in for the Unity engine (not Unity's code): the host's player loop, which Unity's
// player would run. Scene objects built before Load() wake up together, as a loaded scene does; objects marked
// with Prefab() are assets that the loop never runs. Run() reads input commands from a reader, one a line.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public int frame;
			public float until;
		}

		static List<GameObject> scene = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		static float fixedTime, resumeInput;
		internal static bool cloning;
		internal static int adding;
		public static bool Loaded { get; private set; }

		public static void Reset()
		{
			scene.Clear();
			routines.Clear();
			doomed.Clear();
			Loaded = false;
			fixedTime = 0f;
			Time.frameCount = 0;
			Time.time = 0f;
			Input.Clear();
			Physics.contacts.Clear();
		}

		// Marks a built object and its children as an asset: never live, only copied by Instantiate.
		public static void Prefab(GameObject go)
		{
			go.prefab = true;
			scene.Remove(go);
			foreach (Transform child in go.transform) Prefab(child.gameObject);
		}

		// Loads the built scene: every object goes live, Awake and OnEnable run on the active ones.
		public static void Load()
		{
			Loaded = true;
			foreach (GameObject go in scene.ToArray()) go.live = true;
			foreach (GameObject go in scene.ToArray()) if (go.transform.parent == null) Refresh(go);
		}

		internal static void Created(GameObject go)
		{
			scene.Add(go);
			go.live = Loaded && !cloning;
		}

		internal static void Added(Component c)
		{
			if (c.gameObject.live) Refresh(c.gameObject);
		}

		internal static GameObject FindWithTag(string tag)
		{
			// An unmatched tag gives null here, including a tag never defined; Unity's FindWithTag
			// throws for a tag that is not defined.
			foreach (GameObject go in scene) if (go.tag == tag && !go.destroyed && go.activeInHierarchy) return go;
			return null;
		}

		internal static IEnumerable<T> All<T>() where T : Component
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (!go.live || go.destroyed || !go.activeInHierarchy) continue;
				foreach (T c in go.GetComponents<T>()) yield return c;
			}
		}

		// Brings a live object and its children in line with their active and enabled state.
		internal static void Refresh(GameObject go)
		{
			if (!go.live || go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (active && !b.awoken)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
				bool on = active && b.m_Enabled && b.awoken && !b.destroyed;
				if (on != b.onEnabled)
				{
					b.onEnabled = on;
					Send(b, on ? "OnEnable" : "OnDisable");
				}
			}
			foreach (Transform child in go.transform) Refresh(child.gameObject);
		}

		static MethodInfo Find(Type type, string name, Type[] args)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (messages.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
			}
			messages[key] = m;
			return m;
		}

		internal static void Send(MonoBehaviour b, string name, params object[] args)
		{
			Type[] types = args.Length == 0 ? Type.EmptyTypes : new Type[] { args[0].GetType() };
			MethodInfo m = Find(b.GetType(), name, types);
			if (m == null) return;
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Print(e.InnerException);
			}
		}

		internal static void Print(Exception e)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Sends a message to every running script, in scene order.
		static void Broadcast(string name)
		{
			foreach (MonoBehaviour b in All<MonoBehaviour>())
			{
				if (b.onEnabled && !b.destroyed && b.started) Send(b, name);
			}
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in All<MonoBehaviour>())
			{
				if (b.onEnabled && !b.destroyed && !b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		// One frame of Unity's player loop.
		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.time += deltaTime;
			StartPending();
			fixedTime += deltaTime;
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = deltaTime;
			StartPending();
			Broadcast("Update");
			Resume(false);
			Broadcast("LateUpdate");
			foreach (Camera cam in All<Camera>())
			{
				if (!cam.enabled) continue;
				foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>()) if (b.onEnabled) Send(b, "OnPreRender");
				foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>()) if (b.onEnabled) Send(b, "OnPostRender");
			}
			Resume(true);
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
			{
				if (d.Value > Time.time) continue;
				doomed.Remove(d);
				Kill(d.Key);
			}
			Input.EndFrame();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Step(r)) routines.Add(r);
			return new Coroutine();
		}

		static bool Step(Routine r)
		{
			try
			{
				if (!r.body.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Print(e);
				return false;
			}
			r.wait = r.body.Current;
			r.frame = Time.frameCount;
			WaitForSecondsRealtime w = r.wait as WaitForSecondsRealtime;
			if (w != null) r.until = Time.realtimeSinceStartup + w.waitTime;
			return true;
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				bool ready;
				if (!r.owner) ready = true;
				else if (endOfFrame) ready = r.wait is WaitForEndOfFrame;
				else if (r.wait is WaitForSecondsRealtime) ready = Time.realtimeSinceStartup >= r.until;
				else ready = !(r.wait is WaitForEndOfFrame) && r.frame < Time.frameCount;
				// A routine is dropped only when its owner tests false, so it keeps running while
				// its object is inactive; Unity stops an object's coroutines when the object is
				// deactivated.
				if (ready && (!r.owner || !Step(r))) routines.Remove(r);
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void Kill(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				// Destroying a Transform is silently ignored here; Unity refuses it and logs an
				// error.
				if (c is Transform) return;
				End(c as MonoBehaviour);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform) Kill(child.gameObject);
			foreach (Component c in go.components.ToArray()) End(c as MonoBehaviour);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			go.transform.SetParent(null, false);
			scene.Remove(go);
		}

		static void End(MonoBehaviour b)
		{
			if (b == null || b.destroyed) return;
			if (b.onEnabled)
			{
				b.onEnabled = false;
				Send(b, "OnDisable");
			}
			if (b.awoken) Send(b, "OnDestroy");
			b.destroyed = true;
		}

		// Unity's quit: every script gets OnDisable, then OnDestroy.
		public static void Shutdown()
		{
			// No OnApplicationQuit is sent here; Unity sends it to scripts on quit before they are
			// disabled.
			foreach (MonoBehaviour b in All<MonoBehaviour>())
			{
				if (!b.onEnabled) continue;
				b.onEnabled = false;
				Send(b, "OnDisable");
			}
			foreach (GameObject go in scene.ToArray()) if (go.transform.parent == null) Kill(go);
			Loaded = false;
		}

		// Instantiate: copies the object with its children and components, then wakes the copy.
		internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			cloning = true;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				}
			}
			finally
			{
				cloning = false;
			}
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (Loaded) MakeLive(copy);
			return map[original];
		}

		static void MakeLive(GameObject go)
		{
			go.live = true;
			foreach (Transform child in go.transform) MakeLive(child.gameObject);
			if (go.transform.parent == null) Refresh(go);
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActive(source.activeSelf);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.DeclaringType.Assembly == typeof(Host).Assembly) return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Assembly == typeof(Host).Assembly || UserSerializable(t);
		}

		static bool UserSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f)) yield return f;
				}
			}
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(type)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			IList list = v as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (!v.GetType().IsValueType && UserSerializable(v.GetType()))
			{
				object copy = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, copy, v.GetType(), map);
				return copy;
			}
			return v;
		}

		// As Unity's serializer does, serialized fields of a [Serializable] class, array or list type are never null.
		internal static void FillNulls(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				if (f.DeclaringType.Assembly == typeof(Host).Assembly || f.GetValue(target) != null) continue;
				if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (t.IsClass && UserSerializable(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object value = Activator.CreateInstance(t);
					FillNulls(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		// Reads input commands on a thread of its own and runs frames until the `quit` command, then ends the process.
		public static void Run(TextReader input)
		{
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) lines.Enqueue(line);
			});
			reader.IsBackground = true;
			reader.Start();
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (true)
			{
				string line;
				if (Time.realtimeSinceStartup >= resumeInput && lines.TryDequeue(out line) && !Command(line)) break;
				double now = clock.Elapsed.TotalSeconds;
				Frame(Mathf.Min((float)(now - last), 0.1f));
				last = now;
				Thread.Sleep(16);
			}
			Shutdown();
			Console.Out.Flush();
			Environment.Exit(0);
		}

		// Applies one input command; false for `quit`.
		public static bool Command(string line)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			string last = words[words.Length - 1];
			float value;
			KeyCode key;
			switch (words[0])
			{
				case "quit":
					return false;
				case "screen":
					foreach (TextMesh t in All<TextMesh>()) if (!string.IsNullOrEmpty(t.text)) Console.WriteLine(t.text);
					return true;
				case "wait":
					if (words.Length == 2 && float.TryParse(last, out value)) resumeInput = Time.realtimeSinceStartup + value;
					return true;
				case "axis":
					if (words.Length > 2 && float.TryParse(last, out value)) Input.axes[string.Join(" ", words, 1, words.Length - 2)] = value;
					return true;
				case "mouse":
					if (words.Length == 3 && int.TryParse(words[1], out int button) && button >= 0 && button < 3) Input.SetMouse(button, last != "0");
					return true;
			}
			if (words.Length == 1 && Input.Parse(last, out key)) Input.down.Add(key);
			else Console.WriteLine("Unknown command: " + line);
			return true;
		}
	}

	public static class Time
	{
		static Stopwatch clock = Stopwatch.StartNew();
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 until SetResolution is called, where Unity reports the real screen
		/// or window size.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// The new size takes effect at once here; Unity applies a resolution change only after the
		/// current frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Application
	{
		/// <summary>
		/// False until Load and again after Shutdown; in a built Unity player it is always true.
		/// </summary>
		public static bool isPlaying { get { return Host.Loaded; } }
		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Warnings and errors print exactly as Log does, with nothing to tell the levels apart,
		/// unlike Unity's log.
		/// </summary>
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	public enum KeyCode
	{
		/// <summary>
		/// Members are numbered in declaration order from zero, unlike Unity's KeyCode, whose
		/// values follow character codes (Space is 32, A is 97).
		/// </summary>
		None, Backspace, Tab, Return, Escape, Space, Minus, Equals, Slash, Period, Comma,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
	}

	// Input fed by the host: keys are down for one frame; axes (buttons are axes held at 1) keep their value.
	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		static bool[] mouse = new bool[3], mouseDown = new bool[3];

		internal static bool Parse(string name, out KeyCode key)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
			else if (name == "-") name = "Minus";
			else if (name == "=") name = "Equals";
			else if (name == "/") name = "Slash";
			return Enum.TryParse(name, true, out key) && !int.TryParse(name, out int _);
		}

		internal static void SetMouse(int button, bool held)
		{
			mouseDown[button] = held && !mouse[button];
			mouse[button] = held;
		}

		internal static void EndFrame()
		{
			down.Clear();
			Array.Clear(mouseDown, 0, 3);
		}

		internal static void Clear()
		{
			EndFrame();
			axes.Clear();
			Array.Clear(mouse, 0, 3);
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// An unknown key name gives false here; Unity throws an ArgumentException for it.
		/// </summary>
		public static bool GetKeyDown(string name) { KeyCode key; return Parse(name, out key) && down.Contains(key); }
		/// <summary>
		/// An axis never set reads 0 here; Unity throws an ArgumentException for an axis not
		/// defined in its input settings.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
	}
}

namespace UnityEngine.UI
{
	// The game imports this namespace; nothing in it is called.
	public static class Namespace
	{
	}
}

namespace UnityEngine.SceneManagement
{
	// The game imports this namespace; nothing in it is called.
	public static class Namespace
	{
	}
}
