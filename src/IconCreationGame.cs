/*
 * Builds a DFSMaze of Width by Height cells with seed 0, and times the generation and the mesh
 * creation with ApeTimer. It then places this object 70 units from the maze centre along a fixed
 * diagonal, looking at the maze with +z as up.
 */
using UnityEngine;

public class IconCreationGame : Singleton<IconCreationGame>
{
    public int Width;
    public int Height;

    public Material MaterialTop;
    public Material MaterialWall;
    public Material MaterialGround;

    MazeBase Maze;

    public float BottomWorld2UV;
    public float TopWorld2UV;
    public float WallWorld2UV;

    bool gameWon;

    Vector2i cheesePos;

    void Awake()
    {
        Application.targetFrameRate = 60;

        ApeTimer.StartClock();

        Maze = new DFSMaze(Width, Height, 0, true);

        ApeTimer.StopClock("Create Maze");

        GameObject labyInstance = new GameObject();
        LabyrinthInstance labyInstComponent = labyInstance.AddComponent<LabyrinthInstance>();

        ApeTimer.StartClock();

        labyInstComponent.CreateMaze(Maze, MaterialTop, MaterialWall, MaterialGround, 1.6f, 1.0f, 1.8f, 0.1f, TopWorld2UV, BottomWorld2UV, WallWorld2UV);

        ApeTimer.StopClock("CreateMazeMesh");

        int dx = 0;
        int dy = 0;

        Vector2i ent = Maze.GetEntrance();

        if (ent.x == 0)
            dx = 1;
        else if (ent.x == Width - 1)
            dx = -1;
        else if (ent.y == 0)
            dy = 1;
        else if (ent.y == Height - 1)
            dy = -1;

        Vector3 dir = new Vector3(1.0f, 1.0f, -2.1f);

        // Centres on the field grid that GetWidth and GetHeight return, not on the cell counts in
        // Width and Height.
        Vector3 pos = new Vector3(Maze.GetWidth() * 0.5f, Maze.GetHeight() * 0.5f, 0.0f);


        dir.Normalize();

        // The direction is normalised, so the camera sits exactly 70 units from the centre
        // whatever the vector's scale.
        Vector3 camPos = pos - dir * 70.0f;

        Quaternion camRot = Quaternion.LookRotation(dir, new Vector3(0, 0, 1));

        transform.position = camPos;
        transform.rotation = camRot;
    }

    public bool IsGameWon()
    {
        return gameWon;
    }
}
