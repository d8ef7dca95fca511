// Stand-in for the game engine's player loop, beside the engine's own API: the host and the tests
// register a builder for each scene, load scenes, set the input and run frames through it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn {

	/// <summary>A GUI.Label call as the stand-in kept it.</summary>
	public class DrawnLabel {
		public Rect rect;
		public string text;
		public Color color;
	}

	public static class Engine {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();
		static readonly string[] methodNames = { "Awake", "Start", "FixedUpdate", "Update" };
		static bool loading;

		internal static int pendingLevel = -1;
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseWasHeld;
		internal static Vector3 mousePosition;
		internal static Touch[] touches = new Touch[0];

		/// <summary>What GUI.Label was given, in order.</summary>
		public static readonly List<DrawnLabel> Labels = new List<DrawnLabel>();
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static bool QuitRequested;
		/// <summary>How many scenes have been loaded since the last Reset.</summary>
		public static int Loads;
		/// <summary>Called with the scene's name before it is built.</summary>
		public static Action<string> SceneLoading;

		/// <summary>
		/// Empties the scene, the scene list, the preferences and the input, and reseeds Random;
		/// the clocks go on.
		/// </summary>
		public static void Reset() {
			Unload();
			scenes.Clear();
			PlayerPrefs.values.Clear();
			Labels.Clear();
			keysUp.Clear();
			mouseHeld = mouseWasHeld = false;
			touches = new Touch[0];
			Platform = RuntimePlatform.LinuxPlayer;
			QuitRequested = false;
			SceneLoading = null;
			Loads = 0;
			pendingLevel = -1;
			Application.loadedLevel = 0;
			UnityEngine.Random.rng = new System.Random(12345);
		}

		/// <summary>The order of registration gives the index that LoadLevel(int) uses.</summary>
		public static void RegisterScene(string name, Action build) {
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int SceneIndex(string name) {
			return scenes.FindIndex(s => s.Key == name);
		}

		/// <summary>
		/// Replaces the scene at once: the builder's objects get their Awake calls after it has
		/// set their fields, as a loaded scene does.
		/// </summary>
		public static void LoadScene(int index) {
			Unload();
			pendingLevel = -1;
			Application.loadedLevel = index;
			Loads++;
			if (SceneLoading != null)
				SceneLoading(scenes[index].Key);
			Time.timeSinceLevelLoad = 0;
			loading = true;
			try {
				scenes[index].Value();
			} finally {
				loading = false;
			}
			AwakePending();
		}

		public static void LoadScene(string name) {
			int index = SceneIndex(name);
			if (index < 0)
				throw new ArgumentException("no scene " + name);
			LoadScene(index);
		}

		static void Unload() {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			toDestroy.Clear();
		}

		/// <summary>The mouse for the next frames: where it is and whether its left button is held.</summary>
		public static void SetMouse(Vector3 position, bool held) {
			mousePosition = position;
			mouseHeld = held;
		}

		/// <summary>The key counts as released during the next frame.</summary>
		public static void ReleaseKey(KeyCode key) {
			keysUp.Add(key);
		}

		public static void SetTouches(params Touch[] t) {
			touches = t;
		}

		public static void SetScreen(int width, int height) {
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>
		/// One frame: pending Start calls, then FixedUpdate and Update on every active, enabled
		/// behaviour in the order they were added; then the destroyed objects go, and a level
		/// asked for during the frame is loaded.
		/// </summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				Run(b, -1);
			foreach (MonoBehaviour b in list)
				Run(b, 2);
			foreach (MonoBehaviour b in list)
				Run(b, 3);
			foreach (Object o in toDestroy)
				DestroyNow(o);
			toDestroy.Clear();
			mouseWasHeld = mouseHeld;
			keysUp.Clear();
			if (pendingLevel >= 0)
				LoadScene(pendingLevel);
		}

		/// <summary>Start runs once, before the behaviour's first FixedUpdate or Update.</summary>
		static void Run(MonoBehaviour b, int method) {
			if (b.destroyed || !b.awoken || !b.enabled || !b.gameObject.activeInHierarchy)
				return;
			if (!b.started) {
				b.started = true;
				Call(b, 1);
			}
			if (method >= 0)
				Call(b, method);
		}

		/// <summary>An exception is printed, and the frame goes on, as the engine does.</summary>
		static void Call(MonoBehaviour b, int method) {
			MethodInfo m = Methods(b.GetType())[method];
			if (m == null)
				return;
			try {
				m.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		static MethodInfo[] Methods(Type type) {
			MethodInfo[] found;
			if (!methods.TryGetValue(type, out found)) {
				found = new MethodInfo[methodNames.Length];
				for (int i = 0; i < methodNames.Length; i++)
					for (Type t = type; found[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
						found[i] = t.GetMethod(methodNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[type] = found;
			}
			return found;
		}

		internal static void Register(GameObject go) {
			objects.Add(go);
		}

		internal static void Register(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
				behaviours.Add(b);
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			return objects.ToArray();
		}

		/// <summary>
		/// Awake for every behaviour not yet awoken whose object is active in the hierarchy, in the
		/// order they were added; deferred while a scene or a copy is being built.
		/// </summary>
		internal static void AwakePending() {
			if (loading)
				return;
			for (int i = 0; i < behaviours.Count; i++) {
				MonoBehaviour b = behaviours[i];
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.awoken = true;
					Call(b, 0);
				}
			}
		}

		internal static void Destroy(Object o) {
			if (o != null && !toDestroy.Contains(o))
				toDestroy.Add(o);
		}

		static void DestroyNow(Object o) {
			if (o.destroyed)
				return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				go.transform.parent = null;
				foreach (Component k in go.components)
					k.destroyed = true;
				objects.Remove(go);
				behaviours.RemoveAll(b => b.gameObject == go);
			} else if (c != null) {
				c.gameObject.components.Remove(c);
				behaviours.Remove(c as MonoBehaviour);
			}
			o.destroyed = true;
		}

		/// <summary>
		/// Copies the object tree of original with its components' serialized fields; references
		/// into the tree point at the copies. The copy keeps the original's own active flag, has
		/// no parent, and gets its Awake calls once built.
		/// </summary>
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject copy;
			try {
				copy = CopyTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
			} finally {
				loading = wasLoading;
			}
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			AwakePending();
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.activeFlag = source.activeFlag;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component k = (Component)Activator.CreateInstance(c.GetType(), true);
				k.gameObject = copy;
				copy.components.Add(k);
				Register(k);
				map[c] = k;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.Attach(copy.transform);
			return copy;
		}

		/// <summary>
		/// The engine's own components copy whole; a script copies its public and SerializeField
		/// fields, but no delegates and nothing marked NonSerialized.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			Assembly engine = typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType);
					if (t.Assembly != engine && !serialized)
						continue;
					if (t == typeof(MonoBehaviour))
						continue;
					object value = f.GetValue(from);
					Object o = value as Object;
					Object mapped;
					if (o != null && map.TryGetValue(o, out mapped))
						value = mapped;
					f.SetValue(to, value);
				}
			}
		}
	}
}
