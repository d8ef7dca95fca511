/*
 * Builds the scene named by the single argument through StandIn.Engine, then reads commands from
 * standard input until end of input or until the app quits. Each command becomes mouse states, a
 * key release, waits or a level load, and each of these runs one or more frames. After every
 * command that ran, it prints the visible texts with their pixel positions and, when a maze
 * exists, a character map of it. Start must run before Command, because Start clears the engine
 * and registers the scenes that loads look up by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StandIn;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part for the scripts: builds each scene they need, runs its frames on typed
/// commands and prints what the screen shows. The screen is 480 x 800 pixels, 30 frames a second.
/// </summary>
public static class Program {

	/// <summary>
	/// Also sets the size of a wait: "wait 1" rounds 1 / FrameTime to 30 frames, and "wait 0.5" to
	/// 15.
	/// </summary>
	public const float FrameTime = 1f / 30f;

	public static int Main(string[] args) {
		// Anything but exactly one argument prints the usage and exits with code 2.
		if (args.Length != 1) {
			Console.WriteLine("usage: dotnet run --project host -- SCENE");
			return 2;
		}
		// LoadScene(string) throws ArgumentException for a name that was never registered; its
		// message is printed and the exit code is 2.
		try {
			Start(args[0]);
		} catch (ArgumentException e) {
			Console.WriteLine(e.Message);
			return 2;
		}
		string line;
		// Stops at end of input or once Command reports a quit; either way the exit code is 0.
		while ((line = Console.ReadLine()) != null) {
			if (!Command(line))
				break;
		}
		return 0;
	}

	/// <summary>Registers the scenes in build order, loads one and shows it.</summary>
	public static void Start(string scene) {
		// Reset empties the scene list, so the registrations must follow it; their order fixes the
		// indexes that LoadLevel(int) uses.
		Engine.Reset();
		Engine.SetScreen(480, 800);
		Engine.RegisterScene("MainMenu", BuildMainMenu);
		Engine.RegisterScene("ChoosePackage", () => BuildChooser(true));
		Engine.RegisterScene("SelectSize", () => BuildChooser(false));
		Engine.RegisterScene("ChooseInfinitLevel", BuildLevelGrid);
		Engine.RegisterScene("PureMazeGame", BuildPureMazeGame);
		Engine.RegisterScene("CatchMiceGame", BuildCatchMiceGame);
		Engine.RegisterScene("IconCreationGame", BuildIconCreationGame);
		// Prints "scene NAME" before every build, including scenes loaded later through
		// Application.LoadLevel.
		Engine.SceneLoading = name => Console.WriteLine("scene " + name);
		Engine.LoadScene(scene);
		// The first frame runs each behaviour's Start and first Update, so the first printout
		// shows the scene's state after that setup.
		Frame();
		Show();
	}

	/// <summary>Runs one command and shows the screen; false once the app has quit.</summary>
	public static bool Command(string line) {
		// A blank line does nothing and prints nothing.
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return true;
		// Engine.Loads is compared after the command to tell whether a scene was replaced during
		// it.
		int loads = Engine.Loads;
		bool running = true;
		switch (w[0]) {
			case "tap":
				Vector3 p = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
				// A press frame, then a release frame; the release is skipped if the press frame
				// quit.
				running = Mouse(p, true) && Mouse(p, false);
				break;
			case "swipe":
				Vector3 from = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
				Vector3 to = new Vector3(float.Parse(w[3]), float.Parse(w[4]), 0);
				// Eight frames: a press at from, six held frames moving in even steps to to (i = 3
				// is the midpoint), then a release at to.
				running = Mouse(from, true);
				for (int i = 1; i <= 6 && running; i++)
					running = Mouse(from + (to - from) * (i / 6f), true);
				running = running && Mouse(to, false);
				break;
			case "key":
				// Only "escape" releases a key, and only for this one frame; any other key name
				// just runs a frame.
				if (w.Length > 1 && w[1] == "escape")
					Engine.ReleaseKey(KeyCode.Escape);
				running = Frame();
				break;
			case "wait":
				// Seconds are turned into a rounded frame count, and a quit ends the wait early.
				int frames = (int)Math.Round(float.Parse(w[1]) / FrameTime);
				for (int i = 0; i < frames && running; i++)
					running = Frame();
				break;
			case "load":
				// An unregistered name logs an error and loads nothing; a known name becomes
				// pending and is loaded at the end of the next frame.
				Application.LoadLevel(w[1]);
				running = Frame();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				// Runs no frame and prints no screen.
				return true;
		}
		// A scene loaded at the end of the command shows after its first frame, as on screen.
		if (running && loads != Engine.Loads)
			running = Frame();
		// Once any frame has quit, the remaining frames are skipped and the host stops reading
		// commands.
		if (!running) {
			Console.WriteLine("quit");
			return false;
		}
		Show();
		return true;
	}

	static bool Mouse(Vector3 position, bool held) {
		// Input reports a button press only on the frame where held changes from false to true,
		// and a release on the frame where it changes back.
		Engine.SetMouse(position, held);
		return Frame();
	}

	static bool Frame() {
		Engine.Frame(FrameTime);
		// False once Application.Quit has set QuitRequested.
		return !Engine.QuitRequested;
	}

	/// <summary>
	/// Each text on the screen with its pixel, and the maze as the top-down cameras show it:
	/// world y up, world x growing to the left.
	/// </summary>
	public static void Show() {
		// Texts are projected through the first enabled camera tagged MainCamera, which in
		// PureMazeGame is the orthographic GUICamera.
		Camera cam = Camera.main;
		foreach (TextMesh t in (TextMesh[])Object.FindObjectsOfType(typeof(TextMesh))) {
			Vector3 s = cam.WorldToScreenPoint(t.transform.position);
			// Empty texts, texts off the 480 x 800 screen and texts behind the camera (s.z not
			// above zero) are not printed.
			if (t.text != "" && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height && s.z > 0)
				Console.WriteLine("text \"" + t.text + "\" at " + Math.Round(s.x) + " " + Math.Round(s.y));
		}
		LabyrinthInstance laby = (LabyrinthInstance)Object.FindObjectOfType(typeof(LabyrinthInstance));
		// Scenes without a built maze print only their texts.
		if (laby == null || laby.GetLabyrinth() == null)
			return;
		MazeBase maze = laby.GetLabyrinth();
		char[,] view = new char[maze.GetWidth(), maze.GetHeight()];
		for (int x = 0; x < maze.GetWidth(); x++)
			for (int y = 0; y < maze.GetHeight(); y++)
				view[x, y] = maze.GetField(x, y) ? '#' : '.';
		// Marks overwrite one another in this order, so a player '@' hides a mouse 'm', and a
		// mouse hides a target '*'.
		foreach (TargetCubeAnimation t in (TargetCubeAnimation[])Object.FindObjectsOfType(typeof(TargetCubeAnimation)))
			Mark(view, new Vector2i(Mathf.RoundToInt(t.transform.position.x), Mathf.RoundToInt(t.transform.position.y)), '*');
		foreach (AIControlled m in (AIControlled[])Object.FindObjectsOfType(typeof(AIControlled)))
			Mark(view, m.GetRoundedPosition(), 'm');
		foreach (UserControlled u in (UserControlled[])Object.FindObjectsOfType(typeof(UserControlled)))
			Mark(view, u.GetRoundedPosition(), '@');
		// Rows go from the highest y down, and columns are reversed: with width 5, printed column
		// 0 is view[4, y], since world x grows to the left.
		for (int y = maze.GetHeight() - 1; y >= 0; y--) {
			char[] row = new char[maze.GetWidth()];
			for (int x = 0; x < row.Length; x++)
				row[x] = view[row.Length - 1 - x, y];
			Console.WriteLine(new string(row));
		}
	}

	static void Mark(char[,] view, Vector2i p, char c) {
		// Positions outside the maze are dropped instead of indexing out of range.
		if (p.x >= 0 && p.y >= 0 && p.x < view.GetLength(0) && p.y < view.GetLength(1))
			view[p.x, p.y] = c;
	}

	// ---- scene building: each scene holds the objects its code looks up, fields set before Awake

	static Camera MakeCamera(string name, bool orthographic, bool main) {
		// A builder runs while the engine defers Awake, so every field set here is in place before
		// any behaviour awakes.
		GameObject go = new GameObject(name);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = orthographic;
		// The tag is what Camera.main and the Show method look for.
		if (main)
			go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	static void MakeTouchState() {
		new GameObject("TouchState").AddComponent<MyTouchState>();
	}

	static TextMesh MakeText(string name, Transform parent, Vector3 localPosition, string text) {
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	/// <summary>A ColliderButton sized in its 400-per-screen-height units, with a text label.</summary>
	static ColliderButton MakeButton(string label, Transform parent, ColliderButton.HorizontalAlignType h, ColliderButton.VerticalAlignType v, Vector2 offset) {
		GameObject go = new GameObject(label + "Button");
		if (parent != null)
			go.transform.parent = parent;
		// The size is in the button's own units; a tap counts only where a ray meets this box.
		go.AddComponent<BoxCollider>().size = new Vector3(120, 40, 1);
		ColliderButton b = go.AddComponent<ColliderButton>();
		b.HorizontalAlign = h;
		b.VerticalAlign = v;
		b.mExtraOffset = offset;
		MakeText(label, go.transform, Vector3.zero, label);
		return b;
	}

	/// <summary>An inactive holder, so that the active templates under it stay out of the scene.</summary>
	static GameObject MakeTemplate(string name, Transform holder) {
		// The template keeps its own active flag; Instantiate copies that flag and gives the copy
		// no parent, so copies come out active.
		GameObject go = new GameObject(name);
		go.transform.parent = holder;
		return go;
	}

	static void BuildMainMenu() {
		MakeCamera("Camera", true, true);
		new GameObject("Menu").AddComponent<MenuControl>();
	}

	/// <summary>ChoosePackage (pack rows) or SelectSize (size rows).</summary>
	static void BuildChooser(bool packages) {
		MakeTouchState();
		MakeCamera("Camera", true, true).gameObject.AddComponent<ApeRageCamera>();

		// The row is inactive, so it gets no Awake or frames and stays a template for the chooser
		// to copy.
		GameObject row = new GameObject("PackageButton");
		row.SetActive(false);
		row.AddComponent<BoxCollider>().size = new Vector3(5.6f, 1, 1);
		PackageButton pb = row.AddComponent<PackageButton>();
		pb.Name = MakeText("Name", row.transform, new Vector3(-2.2f, 0.2f, 0), "");
		pb.Description = MakeText("Description", row.transform, new Vector3(-2.2f, -0.25f, 0), "");
		pb.Done = MakeText("Done", row.transform, new Vector3(2.2f, 0, 0), "");

		ColliderButton rate = MakeButton("Rate", null, ColliderButton.HorizontalAlignType.Right, ColliderButton.VerticalAlignType.Bottom, Vector2.zero);

		GameObject control = new GameObject("Chooser");
		// Both chooser controls take the same row template and Rate button.
		if (packages) {
			PackageChooserControl c = control.AddComponent<PackageChooserControl>();
			c.PackageButton = row;
			c.RateButton = rate;
		} else {
			SizeChooserControl c = control.AddComponent<SizeChooserControl>();
			c.PackageButton = row;
			c.RateButton = rate;
		}
	}

	static void BuildLevelGrid() {
		MakeTouchState();
		Camera cam = MakeCamera("Camera", true, true);
		cam.gameObject.AddComponent<ApeRageCamera>();
		LevelChooseSceneControl control = cam.gameObject.AddComponent<LevelChooseSceneControl>();

		GameObject button = new GameObject("LevelButton");
		// Inactive for the same reason as the chooser's row: it is a template.
		button.SetActive(false);
		button.AddComponent<BoxCollider>();
		LevelButton lb = button.AddComponent<LevelButton>();
		lb.BorderSpline = button.AddComponent<RageSpline>();
		MakeText("Number", button.transform, Vector3.zero, "");
		control.LevelButtonPrefab = lb;

		control.SizeInfoText = MakeText("SizeInfo", null, Vector3.zero, "");
		control.SizeInfoText.gameObject.SetActive(false);
		control.PackTitle = MakeText("PackTitle", null, new Vector3(0, 3.6f, 0), "");
	}

	static void BuildPureMazeGame() {
		MakeTouchState();
		// The GUI camera is orthographic and main; the maze camera is perspective and untagged.
		Camera gui = MakeCamera("GUICamera", true, true);
		gui.gameObject.AddComponent<ApeRageCamera>();
		MakeCamera("MazeCamera", false, false).gameObject.AddComponent<FitSizeCameraControl>();

		MazeGameGUI mg = new GameObject("GUI").AddComponent<MazeGameGUI>();
		mg.LevelText = MakeText("LevelText", null, Vector3.zero, "");
		mg.SizeText = MakeText("SizeText", gui.transform, new Vector3(0.6f, 4.5f, 10), "");
		mg.QuitDialog = new GameObject("QuitDialog");
		// Inactive dialogs also keep their child buttons out of Awake and the frames until they
		// are shown.
		mg.QuitDialog.SetActive(false);
		mg.WonDialog = new GameObject("WonDialog");
		mg.WonDialog.SetActive(false);
		ColliderButton.HorizontalAlignType center = ColliderButton.HorizontalAlignType.Center;
		ColliderButton.VerticalAlignType middle = ColliderButton.VerticalAlignType.Center;
		mg.Continue = new List<ColliderButton> { MakeButton("Continue", mg.QuitDialog.transform, center, middle, new Vector2(0, 30)) };
		mg.NextLevel = new List<ColliderButton> { MakeButton("Next level", mg.WonDialog.transform, center, middle, new Vector2(0, 30)) };
		// One Menu button in each dialog, both collected in GotoMenu.
		mg.GotoMenu = new List<ColliderButton> {
			MakeButton("Menu", mg.QuitDialog.transform, center, middle, new Vector2(0, -30)),
			MakeButton("Menu", mg.WonDialog.transform, center, middle, new Vector2(0, -30))
		};

		GameObject templates = new GameObject("Templates");
		// Deactivating the holder keeps the active templates under it out of the frames.
		templates.SetActive(false);
		GameObject trail = MakeTemplate("Trail", templates.transform);
		trail.AddComponent<TrailScript>();
		GameObject ghost = MakeTemplate("Ghost", templates.transform);
		ghost.AddComponent<TrailScript>();
		GameObject target = MakeTemplate("Target", templates.transform);
		target.AddComponent<TargetCubeAnimation>();

		GameObject mouse = new GameObject("Mouse");
		UserControlled user = mouse.AddComponent<UserControlled>();
		user.DoRotate = true;
		TrailEmitter emitter = mouse.AddComponent<TrailEmitter>();
		emitter.TrailObject = trail;
		emitter.GhostParticle = ghost;
		emitter.Rate = 0.2f;
		emitter.ScaleGhost = 1;

		PureMazeGame game = new GameObject("Game").AddComponent<PureMazeGame>();
		game.TargetPrefab = target;
		game.Mouse = user;
		game.MaterialTop = new Material();
		game.MaterialWall = new Material();
		game.MaterialGround = new Material();
	}

	static void BuildCatchMiceGame() {
		MakeTouchState();
		Camera cam = MakeCamera("Camera", false, true);
		cam.transform.position = new Vector3(10, 10, 20);
		MovingMazeCameraControl follow = cam.gameObject.AddComponent<MovingMazeCameraControl>();

		GameObject templates = new GameObject("Templates");
		templates.SetActive(false);
		GameObject mousePrefab = MakeTemplate("Mouse", templates.transform);
		// CopyTree copies local scale, so every spawned mouse is half size.
		mousePrefab.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		AIControlled ai = mousePrefab.AddComponent<AIControlled>();
		ai.DoRotate = true;
		// The Rat child carries the "walk" and "run" states; CrossFade with any other name logs an
		// error.
		GameObject rat = MakeTemplate("Rat", mousePrefab.transform);
		rat.AddComponent<RatAnimationControl>();
		Animation anim = rat.AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), "walk");
		anim.AddClip(new AnimationClip(), "run");

		GameObject cat = new GameObject("Cat");
		UserControlled user = cat.AddComponent<UserControlled>();
		user.DoRotate = true;
		follow.mFollow = user;

		CatchMiceGame game = new GameObject("Game").AddComponent<CatchMiceGame>();
		game.Cat = user;
		// Instantiate on a component returns the matching component of the copy, so the game gets
		// the new mouse's AIControlled.
		game.MousePrefab = ai;
		game.LabyrinthMaterial = new Material();
	}

	static void BuildIconCreationGame() {
		// The only scene that is built with no touch state object.
		IconCreationGame icon = MakeCamera("Camera", false, true).gameObject.AddComponent<IconCreationGame>();
		icon.Width = 10;
		icon.Height = 10;
		icon.MaterialTop = new Material();
		icon.MaterialWall = new Material();
		icon.MaterialGround = new Material();
	}
}
