/*
 * Each physics step places the main camera 20 units above the z=0 maze plane, looking along -z,
 * over a point a little ahead of the followed object. Update widens or narrows the vertical field
 * of view to suit the screen shape. FixedUpdate measures how much of the plane is visible by
 * raycasting viewport corners, leads the target by a smoothed velocity, and clamps it so the view
 * stays inside the maze. On an axis where the maze is smaller than the view, it centres on the
 * maze instead.
 */
using UnityEngine;

public class MovingMazeCameraControl : MonoBehaviour 
{
	public MovingGameObject mFollow;
	private Vector2 mFollowSpeed;
	private Vector3 mFollowPos;
	private float mMinZ;
	public bool ScaleToMaze = true;
	private Vector3 mLastPosition;
	private Vector3 camcenter;
	private float FOV;
	
	private static Plane GamePlane = new Plane(new Vector3(0, 0, 1), 0.0f);
	
	void Start () 
	{
		FOV = 70;
		mFollowSpeed = Vector3.zero;
		// The starting z only scales the look-ahead distance below.
		mMinZ = this.transform.position.z;
		MazeBase maze = Singleton<LabyrinthInstance>.Instance.GetLabyrinth();
		camcenter = new Vector3(maze.GetWidth()*0.5f, -maze.GetWidth()*4);
	}
	
	
	void FixedUpdate () 
	{
		// The right 5% and top 10% of the viewport are left out of the measured field, so clamping
		// treats those screen strips as not showing maze.
		const float RatioTop = -0.10f;
		const float RatioRight = -0.05f;
		Ray ray1 = camera.ViewportPointToRay(new Vector3(0.0f, 0.0f, 0.0f));
		Ray ray2 = camera.ViewportPointToRay(new Vector3(1.0f + RatioRight, 0.0f, 0.0f));
		float d1;
		GamePlane.Raycast(ray1, out d1);
		float d2;
		GamePlane.Raycast(ray2, out d2);
		Vector3 c1 = ray1.GetPoint(d1);
		Vector3 c2 = ray2.GetPoint(d2);
		float camFieldWidth = Vector3.Distance(c1, c2);
		MazeBase maze = Singleton<LabyrinthInstance>.Instance.GetLabyrinth();
		// Reuses the bottom-left hit from ray1 with a top-left ray to measure the visible height.
		ray2 = camera.ViewportPointToRay(new Vector3(0.0f, 1.0f + RatioTop, 0.0f));
		GamePlane.Raycast(ray2, out d2);
		c1 = ray1.GetPoint(d1);
		c2 = ray2.GetPoint(d2);
		
		
		float camFieldHeight = Vector3.Distance(c1, c2);
		// Limits for the view centre so half the view fits inside the maze, e.g. a view 8 wide in
		// a maze 20 wide keeps x within [4, 16].
		Vector3 minpos = new Vector3(camFieldWidth/2, camFieldHeight/2);
		Vector3 maxpos = new Vector3(maze.GetWidth() - camFieldWidth/2, maze.GetHeight() - camFieldHeight/2);
		
		Vector2 speed = mFollow.GetSpeed2();
		float percent = 0.05f;
		// Exponential smoothing: each step moves the stored velocity 5% toward the current one.
		mFollowSpeed = mFollowSpeed * (1 - percent) + speed*percent;
		
		// The look-ahead follows the starting camera z, e.g. mMinZ of 20 gives speedratio 0.5, so
		// the target leads by half the smoothed velocity, with its sign following mMinZ.
		float zcorrect = mMinZ / 20.0f;
		float speedratio = zcorrect * .5f;
		Vector3 t = mFollow.transform.position;
		t += new Vector3 (mFollowSpeed.x * speedratio, mFollowSpeed.y * speedratio, 0);
		
		if (camFieldWidth < maze.GetWidth())
			t.x = Mathf.Clamp(t.x, minpos.x, maxpos.x);
		else
			t.x = maze.GetWidth()*0.5f;
		
		if (camFieldHeight < maze.GetHeight())
			t.y = Mathf.Clamp(t.y, minpos.y, maxpos.y);
		else
			t.y = maze.GetHeight()*0.5f;
		Vector3 heading = new Vector3(0,0, -1);
		heading.Normalize();
		// With heading (0,0,-1), this places the camera at z = t.z + 20, facing the plane.
		Camera.main.transform.position = t-heading * 20;
		camera.transform.rotation = Quaternion.LookRotation(heading, new Vector3(0, 1, 1));
	}
	
	void Update()
	{
		float fovWanted = FOV;
		// FOV is treated as a horizontal angle: its half-tangent is divided by the aspect ratio
		// and padded by 10%, e.g. at 16:9 it gives 0.700 / 1.778 × 1.1 ≈ 0.433, or about 46.8°
		// vertical; portrait screens use 70 directly.
		if (Screen.width >= Screen.height)
		{
			float h = Mathf.Tan(FOV * 0.5f * Mathf.Deg2Rad);
			// vertical = horizontal/(screen.width/screen.height)
			float r = (float)Screen.width / Screen.height;
			h = h / r;
			h = h * 1.10f; // 10% more space!
			
			fovWanted = Mathf.Atan(h) * 2.0f * Mathf.Rad2Deg;
			camera.fieldOfView = fovWanted;
		}
		
		camera.fieldOfView = fovWanted;
	}
}
