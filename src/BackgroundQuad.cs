/*
 * Draws a scrolling background. Awake gives the object a mesh filter and renderer that share one
 * static unit quad. Each Update re-centres the object on the main camera at its starting z and
 * scales it to the view diagonal. It then shifts the quad's UVs by the camera position times
 * MoveFactor, so the texture scrolls at its own rate relative to the world.
 */
using UnityEngine;

public class BackgroundQuad : MonoBehaviour {

	public Material BackGroundMaterial;
	public float OrthoSizeScale;
	public float MoveFactor;
	float zpos;

	public static Mesh SpriteQuad;
	
	static void CreateQuad() {
		if (SpriteQuad != null)
			return;
		
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-0.5f, -0.5f); 
		vertices[1] = new Vector3(+0.5f, -0.5f); 
		vertices[2] = new Vector3(-0.5f, +0.5f); 
		vertices[3] = new Vector3(+0.5f, +0.5f); 
		
		// The two triangles (0,3,1) and (0,2,3) cover the whole quad.
		int[] triangles = new int[6] {0,3,1,0,2,3};
		
		Vector2[] uv = new Vector2[4];
		uv[0] = new Vector2(0, 0); 
		uv[1] = new Vector2(1, 0); 
		uv[2] = new Vector2(0, 1); 
		uv[3] = new Vector2(1, 1); 
		
		Mesh m = new Mesh();
		m.vertices = vertices;
		m.triangles = triangles;
		m.uv = uv;
		m.RecalculateBounds();
		m.RecalculateNormals();
		
		BackgroundQuad.SpriteQuad = m;
	}
	
	void Awake() {
		CreateQuad();
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		mf.mesh = BackgroundQuad.SpriteQuad;
		
		MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
		mr.material = BackGroundMaterial;
	}
	
	// Use this for initialization
	void Start () {
		zpos = transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v = Camera.main.transform.position;
		v.z = zpos;
		transform.position = v;
		
		float h = ASHelper.OrthoSize2ViewHeight(Camera.main.orthographicSize);
		float w = ASHelper.OrthoSize2ViewWidth(Camera.main.orthographicSize);
		// Using the diagonal covers the view at any rotation of the quad; a 10 x 17.8 view gives
		// about 20.4.
		float d = Mathf.Sqrt(w*w + h*h);
		transform.localScale = new Vector3(d,d,1);
		
		Mesh m = GetComponent<MeshFilter>().mesh;
		// The camera position is expressed in the quad's rotated frame, so scrolling follows the
		// quad's own axes.
		Vector2 newpos = Quaternion.Inverse(transform.rotation) * v * MoveFactor;
		
		// The span of texture shown grows with camera zoom.
		float s = Camera.main.orthographicSize * OrthoSizeScale;
		Vector2[] vertices = new Vector2[4];
		vertices[0] = newpos + new Vector2(-0.5f,-0.5f) * s;
		vertices[1] = newpos + new Vector2( 0.5f,-0.5f) * s;
		vertices[2] = newpos + new Vector2(-0.5f, 0.5f) * s;
		vertices[3] = newpos + new Vector2( 0.5f, 0.5f) * s;
		m.uv = vertices;
	}
}
