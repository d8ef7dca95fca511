/*
 * Each frame places the camera looking along -z at the maze centre, at the distance where the
 * whole maze plus a one-unit margin fits both the vertical view and the aspect-scaled width. When
 * a MazeGameGUI exists, it also moves the level text near the left screen edge.
 */
using UnityEngine;

public class FitSizeCameraControl : Singleton<FitSizeCameraControl>
{

    bool doneAnimation;

	// Use this for initialization
	void Start () 
    {
        doneAnimation = false;
	}

    public void StartDoneAnimation()
    {
        doneAnimation = true;
    }
	
	// Update is called once per frame
	void Update () 
    {
        float u = Mathf.Tan(camera.fov * 0.5f * Mathf.Deg2Rad) * 2.0f; // view length from top to bottom at distance 1
        float width = u * camera.aspect;

        float topPart = Screen.height * 0.1f; // part that's not to be used
        topPart = 0.0f;

        MazeBase mazeObj = Singleton<LabyrinthInstance>.Instance.GetLabyrinth();

        float wx = mazeObj.GetWidth() - 1; 
        float wy = mazeObj.GetHeight() - 1;

        transform.rotation = Quaternion.LookRotation(new Vector3(0.0f, 0.0f, -1.0f), new Vector3(0, 1, 0));

        float uPerPixel = (u * (Screen.height - topPart)) / Screen.height;
        // Takes the larger of the two fits. With a 60° field of view, u is about 1.155, so a maze
        // 40 units tall needs a distance of 42/1.155 ≈ 36.4.
        float distFactor = Mathf.Max((wy + 2) / uPerPixel, (wx + 2) / width);

        float newHeight = distFactor * u;

        // World units per pixel at that distance, used to convert maze units to screen pixels
        // below.
        float uNewPerPixel = newHeight / Screen.height;

        float testForTop = (wy + 5) / uNewPerPixel;
        float distToTop = (Screen.height - testForTop) * 0.5f;

        float topPartToAdd = 0.0f;

        if (Singleton<MazeGameGUI>.IsThereInstance() && distToTop < topPart)
        {
            topPartToAdd = (topPart - distToTop);
        }

        float moveUp = (topPartToAdd) * uNewPerPixel;

        transform.position = new Vector3(wx * 0.5f, wy * 0.5f + moveUp, distFactor);

        float bottomText = (wy + 1) / uNewPerPixel;

        if(Singleton<MazeGameGUI>.IsThereInstance())
        {
            MazeGameGUI gui = Singleton<MazeGameGUI>.Instance;

            Vector3 wPos = Singleton<ApeRageCamera>.Instance.camera.ScreenToWorldPoint(new Vector3(Screen.width * 0.025f, Screen.height * 0.5f + bottomText * 0.5f - topPartToAdd, 0));
            wPos.z = 0.0f;

            gui.LevelText.transform.position = wPos;
        }
	}
}
