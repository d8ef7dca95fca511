// Stand-in for the game engine's (UnityEngine's) built-in components and services: cameras,
// colliders, meshes, renderers, text, animation, sound, GUI, input, time, screen, application,
// preferences, random numbers and logging. Only the members that src/ and host/ call; nothing is
// drawn or played. Input, time and screen are set by StandIn.Engine.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine {

	/// <summary>
	/// Looks along rotation*(0,0,1) with screen x along rotation*(1,0,0); pixels count from the
	/// bottom left, and a point's z is its distance in front of the camera.
	/// </summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public Color backgroundColor;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras {
			get { return Array.FindAll((Camera[])FindObjectsOfType(typeof(Camera)), c => c.enabled); }
		}

		[Obsolete("use Camera.fieldOfView instead.")]
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Half the view height at the given distance in front of the camera.</summary>
		float HalfHeight(float distance) {
			return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3(l.x / (2 * h * aspect) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float h = HalfHeight(position.z);
			Vector3 l = new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, position.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) {
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		/// <summary>From the near plane through the point; the point's z is ignored.</summary>
		public Ray ViewportPointToRay(Vector3 position) {
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.rotation * new Vector3(0, 0, 1) : near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>Hits only this collider; a ray that starts inside it misses.</summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The box in its object's world pose, tested slab by slab.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Vector3 scale = transform.lossyScale;
			Vector3 o = Transform.Divide(inverse * (ray.origin - transform.position), scale) - center;
			Vector3 d = Transform.Divide(inverse * ray.direction, scale);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float half = size[i] * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f) {
					if (Math.Abs(o[i]) > half)
						return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i];
				float t2 = (half - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || near < 0 || near > maxDistance)
				return false;
			hitInfo.distance = near;
			hitInfo.point = ray.GetPoint(near);
			return true;
		}
	}

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
	}

	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64
	}

	/// <summary>The vertex, triangle, normal and uv arrays are copied in and out.</summary>
	public class Mesh : Object {
		Vector3[] mVertices = new Vector3[0];
		int[] mTriangles = new int[0];
		Vector3[] mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0];

		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }
		public int vertexCount { get { return mVertices.Length; } }
		public Bounds bounds { get; set; }

		/// <summary>Assigning the triangles recalculates the bounds.</summary>
		public int[] triangles {
			get { return (int[])mTriangles.Clone(); }
			set {
				mTriangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public void RecalculateBounds() {
			if (mVertices.Length == 0) {
				bounds = new Bounds();
				return;
			}
			Vector3 min = mVertices[0], max = mVertices[0];
			foreach (Vector3 v in mVertices)
				for (int i = 0; i < 3; i++) {
					min[i] = Math.Min(min[i], v[i]);
					max[i] = Math.Max(max[i], v[i]);
				}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>One normal a vertex: the normalised sum of its triangles' Cross(b-a, c-a).</summary>
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3) {
				Vector3 a = mVertices[mTriangles[i]];
				Vector3 face = Vector3.Cross(mVertices[mTriangles[i + 1]] - a, mVertices[mTriangles[i + 2]] - a);
				for (int k = 0; k < 3; k++)
					n[mTriangles[i + k]] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			mNormals = n;
		}

		internal Mesh Copy() {
			Mesh m = (Mesh)MemberwiseClone();
			m.name = name + " Instance";
			return m;
		}
	}

	public class MeshFilter : Component {
		Mesh mShared;
		bool mOwned;

		/// <summary>The first read copies an assigned mesh; later reads return that copy.</summary>
		public Mesh mesh {
			get {
				if (mShared == null)
					mShared = new Mesh();
				else if (!mOwned)
					mShared = mShared.Copy();
				mOwned = true;
				return mShared;
			}
			set {
				mShared = value;
				mOwned = false;
			}
		}
	}

	public class Material : Object {
		public Color color = Color.white;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer {
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class AnimationClip : Object {
	}

	public class AnimationState {
		public string name;
		public float speed = 1;
	}

	/// <summary>Named states; CrossFade makes one the playing state.</summary>
	public class Animation : Behaviour {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string name] {
			get {
				AnimationState s;
				states.TryGetValue(name, out s);
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) {
			states[newName] = new AnimationState { name = newName };
		}

		public void CrossFade(string animation, float fadeLength) {
			if (states.ContainsKey(animation))
				playing = animation;
			else
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
		}

		public bool IsPlaying(string name) {
			return playing == name;
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		/// <summary>Prints the clip's name in place of playing it.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Debug.Log("sound: " + clip.name);
		}
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() {
		}

		/// <summary>Copies the text colour into a state of its own.</summary>
		public GUIStyle(GUIStyle other) {
			normal.textColor = other.normal.textColor;
		}
	}

	/// <summary>Keeps the labels it is given in StandIn.Engine.Labels and draws nothing.</summary>
	public static class GUI {
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void Label(Rect position, string text, GUIStyle style) {
			Engine.Labels.Add(new DrawnLabel { rect = position, text = text, color = style.normal.textColor });
		}
	}

	/// <summary>The engine's built-in layers; any other name gets the next user layer from 8 on.</summary>
	public struct LayerMask {
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName) {
			if (!layers.Contains(layerName))
				layers.Add(layerName);
			return layers.IndexOf(layerName);
		}
	}

	public enum KeyCode {
		None = 0,
		Escape = 27
	}

	public enum TouchPhase {
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum RuntimePlatform {
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	/// <summary>Set by StandIn.Engine before each frame.</summary>
	public static class Input {
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseHeld && !Engine.mouseWasHeld; }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !Engine.mouseHeld && Engine.mouseWasHeld; }
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static Touch[] touches { get { return Engine.touches; } }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Screen {
		public static int width { get; internal set; } = 480;
		public static int height { get; internal set; } = 800;
	}

	public static class Application {
		public static int targetFrameRate { get; set; }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static int loadedLevel { get; internal set; }

		/// <summary>True from a LoadLevel call until the level is loaded after the frame.</summary>
		public static bool isLoadingLevel { get { return Engine.pendingLevel >= 0; } }

		public static void LoadLevel(string name) {
			int index = Engine.SceneIndex(name);
			if (index < 0)
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else
				Engine.pendingLevel = index;
		}

		public static void LoadLevel(int index) {
			Engine.pendingLevel = index;
		}

		public static void Quit() {
			Engine.QuitRequested = true;
		}
	}

	/// <summary>Kept for the run.</summary>
	public static class PlayerPrefs {
		internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue) {
			int v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}
	}

	/// <summary>From a fixed seed, so that runs repeat.</summary>
	public static class Random {
		internal static System.Random rng = new System.Random(12345);

		public static float value { get { return (float)rng.NextDouble(); } }

		public static float Range(float min, float max) {
			return min + (max - min) * value;
		}

		/// <summary>max is exclusive.</summary>
		public static int Range(int min, int max) {
			return max <= min ? min : rng.Next(min, max);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.WriteLine(message);
		}
	}

	/// <summary>
	/// The Android activity's bridge: GetStatic("currentActivity") gives the activity's stand-in.
	/// </summary>
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}

		public T GetStatic<T>(string fieldName) {
			object activity = fieldName == "currentActivity" ? new AndroidJavaObject("activity") : null;
			return (T)activity;
		}
	}

	/// <summary>Each call prints its method's name and arguments; a call with a result returns the default.</summary>
	public class AndroidJavaObject {
		public AndroidJavaObject(string className) {
		}

		public void Call(string methodName, params object[] args) {
			Debug.Log("android: " + methodName + "(" + string.Join(", ", args) + ")");
		}

		public T Call<T>(string methodName, params object[] args) {
			Call(methodName, args);
			return default(T);
		}
	}
}
