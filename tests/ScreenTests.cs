/*
 * Tests that start Unity scenes through Program.Start, drive them with typed Program.Command
 * strings, and check both the printed log (text with screen coordinates, android calls, scene
 * loads, quit) and the live game state in PrettyMazeGlobal and scene objects. Run collects
 * everything printed, and with a null scene it keeps driving whatever scene is already running, so
 * a test can alternate batches of commands with direct checks on objects found by Find. Each test
 * first starts a scene; state set on PrettyMazeGlobal after that is what a later "load" command
 * picks up. Win and Swipe turn PathFinder routes into swipe commands, so a maze can be played to
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-7: each screen from the host's start, driven by its typed commands.</summary>
public class ScreenTests
{
    /// <summary>Starts the scene, runs the commands and returns all that was printed.</summary>
    internal static string Run(string scene, params string[] commands)
    {
        // ComponentTests.Printed runs the action and returns everything it printed as one string.
        return ComponentTests.Printed(() =>
        {
            // A null scene skips the start and leaves the scene from the previous call running.
            if (scene != null)
                Program.Start(scene);
            // Commands run in order, and the first one for which Program.Command returns false
            // ends the batch; output printed up to that point is still returned.
            foreach (string c in commands)
                if (!Program.Command(c))
                    break;
        });
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        // Returns the first live object of type T, cast; Unity gives null if none is loaded.
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    [Fact]
    public void MainMenuQuitsOnEscape()
    {
        // Half a second of waiting on the menu prints no quit; the escape in the second batch
        // reaches the same still-running menu, and its quit must be the last line printed.
        string shown = Run("MainMenu", "wait 0.5");
        Assert.DoesNotContain("quit", shown);
        Assert.EndsWith("quit" + Environment.NewLine, Run(null, "key escape"));
    }

    [Fact]
    public void PackChooserListsPacksAndOpensTheTappedOne()
    {
        string shown = Run("ChoosePackage");
        Assert.Contains("text \"Easy Mazes\" at 64 496", shown);
        Assert.Contains("text \"13x13 to 15x15\" at 64 380", shown);
        Assert.Contains("text \"0/48\" at 416 400", shown);
        // This screen counts no done levels, so its rate button stays hidden until shown by hand.
        Assert.DoesNotContain("Rate", shown);
        // The button is switched on directly so the tap at 360 40 can reach it.
        Find<PackageChooserControl>().RateButton.gameObject.SetActive(true);
        Assert.Contains("android: rateItUnity()", Run(null, "wait 0.1", "tap 360 40"));
        // The tap at 240 400 falls on the second pack, so the level grid opens for Medium Mazes
        // and CurrentPackage becomes 1.
        shown = Run(null, "tap 240 400", "wait 1");
        Assert.Contains("scene ChooseInfinitLevel", shown);
        Assert.Contains("text \"Medium Mazes\"", shown);
        Assert.Contains("text \"13x13\"", shown);
        Assert.Equal(1, PrettyMazeGlobal.CurrentPackage);
        // A fresh start of the pack chooser is used, so escape here quits instead of going back.
        Assert.Contains("quit", Run("ChoosePackage", "key escape"));
    }

    [Fact]
    public void SizeChooserShowsSizesDoneCountsAndRateButton()
    {
        Program.Start("MainMenu");
        // With no level of size 1 done yet, the size screen shows no rate button.
        Assert.DoesNotContain("Rate", Run(null, "load SelectSize"));
        for (int level = 0; level < 21; level++)
            PrettyMazeGlobal.SetLevelSizeDone(1, level);
        // After 21 levels of size 1 are marked done, reloading shows that count beside the second
        // row, at y 600 below Tiny at 696.
        string shown = Run(null, "load SelectSize");
        Assert.Contains("android: trackScreenUnity(SelectSize)", shown);
        Assert.Contains("text \"Tiny  6 x 8\" at 64 696", shown);
        Assert.Contains("text \"21\" at 416 600", shown);
        // Single fails unless exactly one TextMesh carries this label.
        TextMesh small = ((TextMesh[])UnityEngine.Object.FindObjectsOfType(typeof(TextMesh))).Single(t => t.text == "Small  8 x 11");
        Assert.Equal(PrettyMazeGlobal.Sizes[1].SColor, small.color);
        Assert.Contains("android: rateItUnity()", Run(null, "tap 360 40"));
        // Rows are 96 apart (696, 600, 504), so y 520 lands on the third row and selects size 2.
        shown = Run(null, "tap 240 520");
        Assert.Contains("scene ChooseInfinitLevel", shown);
        Assert.Equal(2, PrettyMazeGlobal.CurrentSizeID);
        Assert.Contains("quit", Run("SelectSize", "key escape"));
    }

    [Fact]
    public void LevelGridOpensOnTheLastLevelsPageSlidesAndPlaysTheTappedLevel()
    {
        Program.Start("MainMenu");
        PrettyMazeGlobal.CurrentPackage = 0;
        PrettyMazeGlobal.CurrentSizeID = 3;
        // Size 3 with no level played yet opens on the first page, tracked as Level_Big_1, showing
        // labels from 1 up to 16 but not 17.
        string shown = Run(null, "load ChooseInfinitLevel", "wait 1");
        Assert.Contains("android: trackScreenUnity(Level_Big_1)", shown);
        Assert.Contains("text \"Easy Mazes\"", shown);
        Assert.Contains("text \"1\" at 102 539", shown);
        Assert.Contains("text \"7x7\"", shown);
        Assert.DoesNotContain("text \"17\"", shown);
        // A drag to the left slides to the second page, whose buttons are then where the first page's were.
        Run(null, "swipe 400 100 100 100");
        shown = Run(null, "wait 2");
        Assert.Contains("text \"17\" at 102 53", shown);
        Assert.DoesNotContain("text \"1\"", shown);
        // With level index 37 last played, the grid opens on the third page of 16: it starts at
        // index 32, shown as "33".
        PrettyMazeGlobal.SetLastLevelPlayedForSize(3, 37);
        shown = Run(null, "load ChooseInfinitLevel", "wait 1");
        Assert.Contains("text \"33\" at 102 53", shown);
        // The tapped button is index 37; labels are index plus one, so the game shows "Level 38".
        shown = Run(null, "tap 194 447");
        Assert.Equal(37, PrettyMazeGlobal.CurrentLevel);
        Assert.Contains("scene PureMazeGame", shown);
        Assert.Contains("text \"Level 38\"", shown);
        // Escape on the level grid goes back to the pack chooser.
        Assert.Contains("scene ChoosePackage", Run(null, "load ChooseInfinitLevel", "key escape"));
    }

    /// <summary>A swipe on screen toward world direction d: world x grows to the screen's left.</summary>
    static string Swipe(Vector2i d)
    {
        // For d = (1, 0) this gives "swipe 240 400 120 400"; for d = (0, 1) it gives "swipe 240
        // 400 240 520".
        return "swipe 240 400 " + (240 - d.x * 120) + " " + (400 + d.y * 120);
    }

    /// <summary>
    /// Plays the level as a player would: a swipe to start along the path, and a swipe toward
    /// each turn just before the mouse reaches it. Returns the number of commands, or -1.
    /// </summary>
    static int Win(List<string> log)
    {
        PureMazeGame game = Find<PureMazeGame>();
        MazeBase maze = Find<LabyrinthInstance>().GetLabyrinth();
        // The route always aims at the cell PathFinder reports farthest from the entrance.
        Vector2i target = new PathFinder().GetFarthestAway(maze, maze.GetEntrance());
        // At most 400 commands are tried before giving up with -1.
        for (int commands = 0; commands < 400; commands++)
        {
            if (game.IsGameWon())
                return commands;
            Vector2i d = game.Mouse.GetDirection();
            Vector2 real = game.Mouse.GetRealPosition();
            // The cell the mouse is leaving: rounding up when moving toward lower coordinates,
            // down otherwise. At x 3.4 moving in -x this gives 4; moving in +x it gives 3.
            Vector2i last = new Vector2i(d.x < 0 ? (int)Math.Ceiling(real.x) : (int)real.x, d.y < 0 ? (int)Math.Ceiling(real.y) : (int)real.y);
            // The first step of this route tells the direction the mouse should be going now.
            List<Vector2i> back = new PathFinder().FindPath(maze, last.x, last.y, target.x, target.y);
            Vector2i next = last + d;
            // A route from the cell just ahead lets the turn be swiped before the mouse reaches
            // that cell.
            List<Vector2i> ahead = new PathFinder().FindPath(maze, next.x, next.y, target.x, target.y);
            string command = "wait 0.1";
            // A swipe is needed when the mouse has nearly stopped or its current direction leaves
            // the route; otherwise a turn ahead is swiped early, and if neither applies it only
            // waits.
            if (game.Mouse.GetAbsSpeed() < 1 || back.Count < 2 || !(back[1] - back[0]).Equals(d))
                command = Swipe(back[1] - back[0]);
            else if (ahead.Count > 1 && !(ahead[1] - ahead[0]).Equals(d))
                command = Swipe(ahead[1] - ahead[0]);
            // Each entry keeps the command and its output, so later asserts can find events
            // printed mid-play.
            log.Add(command + "\n" + Run(null, command));
        }
        return -1;
    }

    [Fact]
    public void MazeLevelIsWonBySwipingCountedOnceAndNextLevelFollows()
    {
        Program.Start("MainMenu");
        PrettyMazeGlobal.CurrentSizeID = 0;
        // Size 0 with level index 4 is shown as Level 5 of Tiny.
        PrettyMazeGlobal.CurrentLevel = 4;
        string shown = Run(null, "load PureMazeGame");
        Assert.Contains("text \"Level 5\"", shown);
        Assert.Contains("text \"    Tiny\"", shown);
        PureMazeGame game = Find<PureMazeGame>();
        MazeBase maze = Find<LabyrinthInstance>().GetLabyrinth();
        Assert.Equal(new Vector2i(13, 17), new Vector2i(maze.GetWidth(), maze.GetHeight()));
        Assert.Equal(maze.GetEntrance(), game.Mouse.GetRoundedPosition());
        Assert.Equal(PrettyMazeGlobal.GetLevelColor(4), game.MaterialTop.color);
        // The maze camera fits the whole maze on the screen.
        Camera mazeCamera = Find<FitSizeCameraControl>().camera;
        // These two points are the maze's opposite corner cells for a 13 by 17 grid.
        foreach (Vector3 corner in new[] { new Vector3(0, 0, 0), new Vector3(12, 16, 0) })
        {
            Vector3 v = mazeCamera.WorldToViewportPoint(corner);
            Assert.InRange(v.x, 0f, 1f);
            Assert.InRange(v.y, 0f, 1f);
        }
        List<string> log = new List<string>();
        Assert.NotEqual(-1, Win(log));
        shown = Run(null, "wait 1");
        Assert.Contains("text \"Next level\" at 240 460", shown);
        // The win event is printed during one of Win's commands, not in the later wait.
        Assert.Contains(log, l => l.Contains("android: trackEventUnity(Playtimes2, WonTime, Level_Tiny_5, "));
        Assert.Equal(1, PrettyMazeGlobal.GetTotalLevelDone(0));
        Assert.True(PrettyMazeGlobal.GetIsLevelSizeDone(0, 4));
        shown = Run(null, "tap 240 460");
        Assert.Contains("android: showInterstitialUnity()", shown);
        Assert.Contains("scene PureMazeGame", shown);
        Assert.Contains("text \"Level 6\"", shown);
        // Moving on to the next level leaves the done count at 1, so the win was counted only
        // once.
        Assert.Equal(1, PrettyMazeGlobal.GetTotalLevelDone(0));
    }

    [Fact]
    public void EscapeOpensTheQuitDialogWhichHoldsTheMouseStill()
    {
        Program.Start("MainMenu");
        PrettyMazeGlobal.CurrentSizeID = 1;
        PrettyMazeGlobal.CurrentLevel = 0;
        Run(null, "load PureMazeGame");
        PureMazeGame game = Find<PureMazeGame>();
        MazeBase maze = Find<LabyrinthInstance>().GetLabyrinth();
        Vector2i entrance = maze.GetEntrance();
        // The single open neighbour of the entrance that is reachable from it; Single fails if
        // there are none or several.
        Vector2i inward = Vector2i.Directions.Single(d => !maze.GetField(entrance + d) && RulesTests.Reachable(maze, entrance).Contains(entrance + d));
        string shown = Run(null, "key escape", "wait 0.1");
        Assert.Contains("text \"Continue\" at 240 460", shown);
        // While the quit dialog is open the mouse may not move, and the swipe below must leave it
        // on the entrance.
        Assert.False(game.AllowMoving());
        Run(null, Swipe(inward), "wait 1");
        Assert.Equal(entrance, game.Mouse.GetRoundedPosition());
        Assert.DoesNotContain("Continue", Run(null, "key escape"));
        // Reopening the dialog and tapping Continue at 240 460 lets the mouse move again.
        Run(null, "key escape", "wait 0.1", "tap 240 460");
        Assert.True(game.AllowMoving());
        Run(null, Swipe(inward), "wait 1");
        Assert.NotEqual(entrance, game.Mouse.GetRoundedPosition());
        // The lower button at 240 340 leaves to the level grid, logging total play time without
        // counting the level as done.
        shown = Run(null, "key escape", "wait 0.1", "tap 240 340");
        Assert.Contains("android: trackEventUnity(Playtimes2, TotalPlayTime, Level_Small_1, ", shown);
        Assert.Contains("scene ChooseInfinitLevel", shown);
        Assert.Equal(0, PrettyMazeGlobal.GetTotalLevelDone(1));
    }

    [Fact]
    public void CatChasesWanderingMiceThatVanishOnTouch()
    {
        Run("CatchMiceGame");
        MazeBase maze = Find<LabyrinthInstance>().GetLabyrinth();
        UserControlled cat = Find<CatchMiceGame>().Cat;
        Vector2i entrance = maze.GetEntrance();
        Assert.Equal(new Vector2i(20, 20), new Vector2i(maze.GetWidth(), maze.GetHeight()));
        Assert.Equal(entrance, cat.GetRoundedPosition());
        Assert.False(maze.GetField(entrance + cat.GetDirection()));
        Vector2i p1 = new Vector2i(), p2 = new Vector2i();
        // No interior cell from 1 to 18 is still a removable dead end.
        for (int x = 1; x < 19; x++)
            for (int y = 1; y < 19; y++)
                Assert.False(maze.CheckIfRemoveableDeadEnd(new Vector2i(x, y), ref p1, ref p2));
        // Opening the removable dead ends gave more open fields than the generator left.
        Assert.True(RulesTests.Reachable(maze, entrance).Count > RulesTests.Reachable(new SimpleLabyrinth(20, 20, 123, true), entrance).Count);
        // Mice are looked up afresh each time because caught ones vanish from the scene.
        Func<AIControlled[]> mice = () => (AIControlled[])UnityEngine.Object.FindObjectsOfType(typeof(AIControlled));
        int before = mice().Length;
        Assert.InRange(before, 20, 30);
        Vector2 wanderer = mice()[0].GetRealPosition();
        Run(null, "wait 1");
        Assert.NotEqual(wanderer, mice()[0].GetRealPosition());
        // Up to 300 rounds, each swiping one step toward the mouse nearest by x plus y distance,
        // until one has been caught.
        for (int i = 0; i < 300 && mice().Length >= before; i++)
        {
            Vector2i at = cat.GetRoundedPosition();
            Vector2i prey = mice().Select(m => m.GetRoundedPosition()).OrderBy(p => Math.Abs(p.x - at.x) + Math.Abs(p.y - at.y)).First();
            List<Vector2i> path = new PathFinder().FindPath(maze, at.x, at.y, prey.x, prey.y);
            // A missing or one-cell path only waits.
            Run(null, path != null && path.Count > 1 ? Swipe(path[1] - path[0]) : "wait 0.1", "wait 0.2");
        }
        Assert.True(mice().Length < before);
        Assert.NotEqual(entrance, cat.GetRoundedPosition());
        // The camera follows the cat.
        Vector3 seen = Camera.main.WorldToViewportPoint(cat.transform.position);
        Assert.InRange(seen.x, 0.1f, 0.9f);
        Assert.InRange(seen.y, 0.1f, 0.9f);
    }

    [Fact]
    public void IconViewParksTheCameraObliquelyOnTheSeedZeroMaze()
    {
        string shown = Run("IconCreationGame");
        MazeBase maze = Find<LabyrinthInstance>().GetLabyrinth();
        DFSMaze seedZero = new DFSMaze(10, 10, 0, true);
        // The scene's maze must match a DFSMaze of 10 by 10 with seed 0 on every field of a 21 by
        // 21 grid.
        for (int x = 0; x < 21; x++)
            for (int y = 0; y < 21; y++)
                Assert.Equal(seedZero.GetField(x, y), maze.GetField(x, y));
        Assert.Contains("#####################", shown);
        Vector3 centre = new Vector3(10.5f, 10.5f, 0);
        Transform cam = Camera.main.transform;
        // Distance 70 from the centre with a height above 55 leaves at most about 43 units of
        // sideways offset, sqrt(70² - 55²), so the view is oblique yet still centred below.
        Assert.Equal(70, Vector3.Distance(cam.position, centre), 3);
        Assert.True(cam.position.z > 55);
        Vector3 v = Camera.main.WorldToViewportPoint(centre);
        Assert.Equal(0.5f, v.x, 3);
        Assert.Equal(0.5f, v.y, 3);
    }
}
