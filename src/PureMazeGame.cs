/*
 * Builds one maze level when the scene loads and runs its win and quit flow each frame. Awake
 * records the level as played and tints the cameras. It then builds a depth-first maze and its
 * mesh, puts the player at the entrance and puts the target on the cell PathFinder finds farthest
 * from it. Update checks each frame whether the player has reached the target and drives the quit
 * and won dialogs. AllowMoving lets other scripts halt movement once gameWon is set or while the
 * quit dialog is open.
 */
using UnityEngine;

public class PureMazeGame : Singleton<PureMazeGame>
{
	public GameObject TargetPrefab;
	public UserControlled Mouse;

	
	
	public Material MaterialTop;
	public Material MaterialWall;
	public Material MaterialGround;
	
	MazeBase Maze;
	
	public float BottomWorld2UV = 0.5f;
	public float TopWorld2UV = 0.5f;
	public float WallWorld2UV = 0.1f;
	bool gameWon = false;
	Vector2i cheesePos = new Vector2i();
	
	PrettyMazeGlobal.SizeDesc CurrentSize;
	
	void Awake ()
	{
		// Stored before anything else, so the level counts as played even if the player leaves at
		// once.
		PrettyMazeGlobal.SetLastLevelPlayedForSize(PrettyMazeGlobal.CurrentSizeID, PrettyMazeGlobal.CurrentLevel);
		CurrentSize = PrettyMazeGlobal.Sizes[PrettyMazeGlobal.CurrentSizeID];
		
		
		Application.targetFrameRate = 30;

		foreach (Camera cam in Camera.allCameras)
		{
			// The size colour dimmed to 15%; for example, a red of 1.0 becomes 0.15.
			cam.backgroundColor = CurrentSize.SColor * .15f;
		}
		
		
		Vector2i size = CurrentSize.Size;
		int w = size.x;
		int h = size.y;
		
		ApeTimer.StartClock();
		// The seed depends only on the level, width and height, so the same level number gives
		// different mazes at different sizes.
		Maze = new DFSMaze(w, h, PrettyMazeGlobal.CurrentLevel + w * 12312341+ h * 383838881, true);
		ApeTimer.StopClock("Create Maze");
		// Centres the camera on x and pulls it back by 0.3 of w+h; a 10x10 maze puts it at (5,
		// -10, -6).
		Camera.main.transform.position =  new Vector3(w*0.5f, -h, -(w+h)*0.3f);
		GameObject labyrinth = new GameObject();
		LabyrinthInstance instance = labyrinth.AddComponent<LabyrinthInstance>();
		ApeTimer.StartClock();
		Color levelColor = PrettyMazeGlobal.GetLevelColor(PrettyMazeGlobal.CurrentLevel);
		// Walls take the level colour at 65%, so they read darker than the tops.
		MaterialTop.color = levelColor;
		MaterialWall.color = levelColor * .65f;
		instance.CreateMaze(Maze, MaterialTop, MaterialWall, MaterialGround, 1.5f, 1.0f, 1.0f, 0.1f, TopWorld2UV, BottomWorld2UV, WallWorld2UV);
		ApeTimer.StopClock("CreateMazeMesh");
		
		
		int edx = 0;
		int edy = 0;
		Vector2i entrance = Maze.GetEntrance();
		// Only the first matching edge counts, so a corner entrance is handled by the x checks.
		if (entrance.x == 0)
		{
			edx = 1;
		}
		else if (entrance.x == w-1)
		{
			edx = -1;
		}
		else if (entrance.y == 0)
		{
			edy = 1;
		}
		else if (entrance.y == h-1)
		{
			edy = -1;
		}

		Mouse.SetPos(entrance.x, entrance.y, 0, 0);
		
		PathFinder finder = new PathFinder();
		ApeTimer.StartClock();
		cheesePos = finder.GetFarthestAway(Maze, entrance);
		GameObject targetObject = (GameObject)Instantiate(TargetPrefab);
		// Keeps the prefab's own z so that only the grid x and y come from the maze.
		targetObject.transform.position = new Vector3(cheesePos.x, cheesePos.y, targetObject.transform.position.z);
		
		
		MazeGameGUI mgGUI = Singleton<MazeGameGUI>.Instance;
		// The level index is zero-based, so it is shown plus one.
		mgGUI.LevelText.text = "Level " + (PrettyMazeGlobal.CurrentLevel+1);
		
		// Size
		mgGUI.SizeText.text = "    " + CurrentSize.Name;
		mgGUI.SizeText.color = CurrentSize.SColor;
	}
	
	public bool IsGameWon ()
	{
		return gameWon;
	}
	
	void TrackPlayTime ()
	{
		string levelString = PrettyMazeGlobal.GetCurrentLevelTrackingString();
		int time = Mathf.RoundToInt(Time.timeSinceLevelLoad);
		// Caps the tracked time at 1800 seconds.
		if (time > 30 * 60) time = 30*60; // only 30 minutes!
		ASGlobal.Instance.TrackEvent2("Playtimes2", "TotalPlayTime", levelString, time);
		MonoBehaviour.print("Time Played" + time);
	}
	
	void TrackDoneTime ()
	{
		string levelString = PrettyMazeGlobal.GetCurrentLevelTrackingString();
		int time = Mathf.RoundToInt(Time.timeSinceLevelLoad);
		if (time > 30 * 60) time = 30*60; // only 30 minutes!
		ASGlobal.Instance.TrackEvent2("Playtimes2", "WonTime", levelString, time);
	}
	
	void Update ()
	{
		// Skips every frame while a scene change is in progress, so no click or key is acted on
		// twice.
		if (Application.isLoadingLevel)
		{
			return;
		}
		
		MazeGameGUI mgGUI = Singleton<MazeGameGUI>.Instance;
		
		Vector2 newPos = Mouse.GetRealPosition();
		Vector2 cheePos = new Vector2(cheesePos.x, cheesePos.y);
		// The player counts as arrived when within 0.01 units of the target cell's coordinates.
		if (Vector2.Distance(newPos, cheePos) < .01f)
		{
			// Tracking and marking the level done run only on the first frame of the win, because
			// gameWon then stays true; the done animation is still started on every such frame.
			if (!gameWon) {
				// Track stuff!
				TrackPlayTime();
				TrackDoneTime();
				
				PrettyMazeGlobal.SetLevelSizeDone(PrettyMazeGlobal.CurrentSizeID, PrettyMazeGlobal.CurrentLevel);
			}
			gameWon = true;
			// Animate slow, show dialog!
			Singleton<FitSizeCameraControl>.Instance.StartDoneAnimation();
		}

		if (gameWon==false)
		{
			// Escape toggles the quit dialog for as long as the level is not won.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (!mgGUI.QuitDialog.active)
				{
					mgGUI.QuitDialog.SetActive(true);
				}
				else
				{
					mgGUI.QuitDialog.SetActive(false);
				}
			}
			
			if (ColliderButton.GetClicked(mgGUI.GotoMenu))
			{
				// The return skips the Continue check in the frame that leaves for the menu.
				Application.LoadLevel("ChooseInfinitLevel");
				ASGlobal.Instance.ConsiderShowInterstitial();
				TrackPlayTime();
				return;
			}
			
			if (ColliderButton.GetClicked(mgGUI.Continue))
			{
				mgGUI.QuitDialog.SetActive(false);
			}
		}
		else
		{
			// Once the level is won, the quit dialog is forced closed and the won dialog is shown
			// again on every frame.
			mgGUI.QuitDialog.SetActive(false);
			mgGUI.WonDialog.SetActive(true);
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				Application.LoadLevel("ChooseInfinitLevel");
				ASGlobal.Instance.ConsiderShowInterstitial();
			}
			else if (ColliderButton.GetClicked(mgGUI.GotoMenu))
			{
				Application.LoadLevel("ChooseInfinitLevel");
				ASGlobal.Instance.ConsiderShowInterstitial();
			}
			else if (ColliderButton.GetClicked(mgGUI.NextLevel))
			{
				PackageDesc pack = PrettyMazeGlobal.Packages[PrettyMazeGlobal.CurrentPackage];
				// The level is raised before the current scene reloads, so the next Awake builds
				// the next level's maze.
				PrettyMazeGlobal.CurrentLevel++;
				ASGlobal.Instance.ConsiderShowInterstitial();
				Application.LoadLevel(Application.loadedLevel);
			}
		}
	}
	
	public bool AllowMoving ()
	{
		if (gameWon)
		{
			return false;
		}
		
		MazeGameGUI mgGUI = Singleton<MazeGameGUI>.Instance;
		// An open quit dialog freezes the player without pausing time.
		if (mgGUI.QuitDialog.active)
		{
			return false;
		}
		
		return true;
	}
}
