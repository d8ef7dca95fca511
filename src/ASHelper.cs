/*
 * Static helpers shared by gameplay and GUI code. They convert between screen, viewport, GUI and
 * world coordinates by raycasting from Camera.main onto GamePlane, and they translate an
 * orthographic camera size to visible width and height. GUI code works in a virtual space 300
 * units high whose width follows the screen aspect. SetGUIMatrix and ResetGUIMatrix must be called
 * as a pair, because the second restores the matrix the first saved. Other helpers count sleeping
 * physics bodies, draw shadowed labels, ease values and extract a rotation from a matrix.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;

public class ASHelper {
	/// <summary>
	/// The normal points along +z and the distance is 0, so this is the plane z = 0 where every
	/// raycast conversion below lands.
	/// </summary>
	public static Plane GamePlane = new Plane(new Vector3(0,0,1),0);

	public static int GetSleepingBodies() {
		FSBodyComponent[] bodies = (FSBodyComponent[]) GameObject.FindObjectsOfType(typeof(FSBodyComponent));
		int num = 0;
		foreach (FSBodyComponent b in bodies) {
			// A body counts as sleeping when its Awake flag bit is clear.
			if ((b.PhysicsBody.Flags & BodyFlags.Awake) == 0) {
				num++;
			}
		}
		return num;
	}

	public static Vector3 Clamp3(Vector3 v, Vector3 lower, Vector3 upper) {
		for (int i=0;i<3;i++)
			v[i] = Mathf.Clamp(v[i],lower[i],upper[i]);
		return v;
	}

	public static Vector3 Viewport2GamePlane(Vector3 viewport) {
		return Screen2GamePlane(Camera.main.ViewportToScreenPoint(viewport));
	}

	public static Vector3 Screen2GamePlane(Vector3 screenpos) {
		Ray ray = Camera.main.ScreenPointToRay(screenpos);
		float dist = 0;
		GamePlane.Raycast(ray, out dist);
		return ray.GetPoint(dist);
	}

	public static Vector3 WorldToScreenPoint(Vector3 w) {
		Vector3 v = Camera.main.WorldToScreenPoint(w);
		v.z = 0;
		return v;
	}

	public static void DrawLabel(Rect r, string text, GUIStyle s) {
		if (Application.isLoadingLevel)
			return;
		GUI.Label(r, text, s);
	}
	public static void DrawLabel(Rect r, string text, GUIStyle s, Color front, Color shadow) {
		if (Application.isLoadingLevel)
			return;
		GUIStyle gs = new GUIStyle(s);
		gs.normal.textColor = shadow;
		GUI.Label(r,text,gs);
		gs = new GUIStyle(s);
		gs.normal.textColor = front;
		// The front label is drawn 2 pixels up and to the left of the shadow, so the shadow shows
		// below and to the right of the text.
		r.x-=2;
		r.y-=2;
		GUI.Label(r,text,gs);
	}

	public static float CenRand() {
		// The result lies in [-0.5, 0.5], centred on zero.
		return -0.5f + Random.value;
	}

	public static Vector3 GUI2GamePlane(Vector3 guipos) {
		// GUI coordinates are scaled to pixels first: on a 1920x1080 screen GUIWidth is about
		// 533.3, so GUI point (266.7, 150) becomes pixel (960, 540).
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(guipos.x*Screen.width/GUIWidth(),guipos.y*Screen.height/GUIHeight()));
		float dist = 0;
		GamePlane.Raycast(ray, out dist);
		return ray.GetPoint(dist);
	}

	public static float GetGamePlaneWidth() {
		// Distance between the game-plane points under the bottom-left and bottom-right viewport
		// corners, i.e. the visible world width along the bottom edge.
		return (Viewport2GamePlane(new Vector3(0,0,0)) - Viewport2GamePlane(new Vector3(1,0,0))).magnitude;
	}

	public static Vector3 World2Viewport(Vector3 worldv) {
		return Camera.main.WorldToViewportPoint(worldv);
	}

	public static float OrthoSize2ViewHeight(float orthosize) {
		// Orthographic size is half the view height: size 5 gives height 10 and, on 16:9, width
		// about 17.8.
		return orthosize*2.0f;
	}
	public static float OrthoSize2ViewWidth(float orthosize) {
		return orthosize*2.0f*Screen.width/Screen.height;
	}
	public static float ViewWidth2OrthoSize(float width) {
		return width * Screen.height / (2 * Screen.width);
	}
	public static float ViewHeight2OrthoSize(float height) {
		return height * 0.5f;
	}

	public static float GetScreenRatio() {
		return (float)Screen.width/Screen.height;
	}

	public static float GUIWidth() {
		// Keeps GUI units square, e.g. 300 / 1080 * 1920 gives about 533.3.
		return GUIHeight() / Screen.height * Screen.width;
	}
	
	public static float GUIHeight() {
		return 300;
	}

	public static float Sigmoid(float t) {
		// Maps t, clamped to [0,1], onto half a sine wave: 0 gives 0, 0.5 gives 0.5 and 1 gives 1,
		// with zero slope at both ends for ease-in and ease-out.
		return 0.5f + Mathf.Sin(-Mathf.PI/2.0f + Mathf.PI*Mathf.Clamp01(t)) * (1.0f/2.0f);
	}


	private static Matrix4x4 mOriginalGUIMatrix;

	public static void SetGUIMatrix() {
		// Uniform scale so that 300 GUI units fill the screen height; a 1080 pixel screen gives
		// 3.6.
		float sy = Screen.height / GUIHeight();
		Matrix4x4 m = Matrix4x4.TRS(new Vector3(0,0,0),Quaternion.identity, new Vector3(sy,sy,1.0f));
		mOriginalGUIMatrix = GUI.matrix;
		GUI.matrix = m;
	}

	public static void ResetGUIMatrix() {
		GUI.matrix = mOriginalGUIMatrix;
	}

	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
		Quaternion q;
		q = new Quaternion();
	    // Each component's magnitude comes from the diagonal; Max with 0 keeps rounding from
	    // producing a negative square root.
	    q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
	    q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
	    q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
	    q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
		// x, y and z take the sign of the matching off-diagonal difference, while w stays
		// non-negative.
		q.x *= Mathf.Sign(q.x * (m[2,1] - m[1,2]));
		q.y *= Mathf.Sign(q.y * (m[0,2] - m[2,0]));
		q.z *= Mathf.Sign(q.z * (m[1,0] - m[0,1]));
		return q;
	}
};
