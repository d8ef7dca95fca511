/*
 * Runs a chase game on a grid maze. A singleton builds a labyrinth, opens removable dead ends,
 * puts the player's cat at the entrance and spawns thirty mice on random free cells. Each mouse
 * moves from cell to cell, with mPosPar holding how far it has gone from the last cell toward the
 * next. Each time it reaches a cell, UpdateDirection follows the current path or asks PathFinder
 * for a new one. While a mouse sees the cat, Update replaces its path with an escape path at most
 * every 0.3 seconds; FixedUpdate blends the speed and removes the mouse when it touches the cat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A mouse moving on the maze grid: mLastPosX/Y is the cell it last reached and mDirectionX/Y is
/// the step toward the next cell.
/// </summary>
public class AIControlled : MovingGameObject
{
    public UserControlled UserObject;

    PathFinder pathFinder;

    const float Accel = 1.0f;
    const float RunAwaySpeed = 4.0f;
    const float SearchingSpeed = 0.70f;

    /// <summary>
    /// Share of the gap between current and target speed closed in each FixedUpdate, about 1.7%, so
    /// the speed changes gradually instead of jumping.
    /// </summary>
    const float SpeedBlendValue = 0.017f;

    /// <summary>
    /// Set while the mouse has seen the cat. UpdateDirection clears it when the current path runs
    /// out and passes lastEnemyPosition once to the next random path request.
    /// </summary>
    bool runningAway;
    Vector2i lastEnemyPosition;
    List<Vector2i> currentPath;

    /// <summary>
    /// Time.time of the last escape path request; Update makes a new request only when more than
    /// 0.3 seconds have passed.
    /// </summary>
    float lastEscapePathUpdate;
    /// <summary>
    /// Index in currentPath of the cell the mouse is heading to. StartPath resets it to 0, so the
    /// next arrival steers toward element 1.
    /// </summary>
    int pathIDX;

    enum Turn
    {
        Left, Right, Back
    }

    // Use this for initialization
    void Start()
    {
        lastEscapePathUpdate = 0.0f;

        
        // SetPos may already have created the finder, because the spawner calls SetPos right after
        // Instantiate, before Start has run.
        if (pathFinder == null)
            pathFinder = new PathFinder();
        mRadius = transform.localScale.x * 0.5f;
        mSpeed = Accel;
    }

    /// <summary>
    /// Chooses the next step when there is no path. Forward and the two sideways cells are
    /// candidates when free; going back is a candidate only when forward is blocked. With no
    /// direction yet, it first picks a random axis and sign. If every candidate is blocked, the
    /// direction becomes zero and the speed 0.
    /// </summary>
    void RandomMovement(ref int dx, ref int dy)
    {
        if (dx == 0 && dy == 0)
        {
            if (UnityEngine.Random.value > 0.5f)
                dx = UnityEngine.Random.value > 0.5f ? 1 : -1;
            else
                dy = UnityEngine.Random.value > 0.5f ? 1 : -1;
        }

        List<Vector2i> possiblePositions = new List<Vector2i>();

        Vector2i pos1 = new Vector2i(mLastPosX + dx, mLastPosY + dy);
        // For dx=1, dy=0 the candidates are (x+1,y), (x,y-1), (x,y+1) and, only if (x+1,y) is a
        // wall, (x-1,y).
        Vector2i pos2 = new Vector2i(mLastPosX + dy, mLastPosY - dx);
        Vector2i pos3 = new Vector2i(mLastPosX - dy, mLastPosY + dx);
        Vector2i pos4 = new Vector2i(mLastPosX - dx, mLastPosY - dy);

        bool farwardPathFree = !TestField(pos1.x, pos1.y);

        if (farwardPathFree)
        {
            possiblePositions.Add(pos1);
        }

        if (!TestField(pos2.x, pos2.y))
        {
            possiblePositions.Add(pos2);
        }

        if (!TestField(pos3.x, pos3.y))
        {
            possiblePositions.Add(pos3);
        }

        if (!farwardPathFree && !TestField(pos4.x, pos4.y))
        {
            possiblePositions.Add(pos4);
        }

        if (possiblePositions.Count == 0)
        {
            dx = 0;
            dy = 0;
            mSpeed = 0.0f;
            return;
        }

        // Picks one of the candidates at random.
        int rnd = UnityEngine.Random.Range(0, possiblePositions.Count);
        Vector2i v = possiblePositions[rnd];

        dx = v.x - mLastPosX;
        dy = v.y - mLastPosY;
    }

    /// <summary>
    /// Returns true when the cat shares the mouse's row or column, within the path width plus each
    /// one's radius, and every cell from the mouse's cell up to the cat's cell (not counting the
    /// cat's cell) is open. While not fleeing, a mouse heading away from the cat or across the line
    /// to it cannot see it.
    /// </summary>
    bool CanSee(MovingGameObject other)
    {
        Vector2i meRounded = GetRoundedPosition();
        Vector2i othRounded = other.GetRoundedPosition();
        Vector2 mePos = GetRealPosition();
        Vector2 othPos = other.GetRealPosition();

        Vector2i dir = new Vector2i(othRounded.x - meRounded.x, othRounded.y - meRounded.y);

        bool mouseInColumn = false;
        bool mouseInRow = false;
        float pathWidth = Singleton<LabyrinthInstance>.Instance.PathWidth;

        if (dir.x == 0)
        {
            // enemy mouse in column
            float distX = mePos.x - meRounded.x;
            float othDistX = othPos.x - othRounded.x;
            if (Mathf.Abs(distX) < pathWidth + GetRadius() && Mathf.Abs(othDistX) < pathWidth + other.GetRadius())
                mouseInColumn = true;
        }

        if (dir.y == 0)
        {
            // enemy mouse in row
            float distY = mePos.y - meRounded.y;
            float othDistY = othPos.y - othRounded.y;
            if (Mathf.Abs(distY) < pathWidth + GetRadius() && Mathf.Abs(othDistY) < pathWidth + other.GetRadius())
                mouseInRow = true;
        }

        // A diagonal offset fails both checks, so the walk below always moves along a single axis;
        // when both share a cell, the walk is skipped and the result is true.
        if (!mouseInColumn && !mouseInRow)
            return false;

        Vector2i myDir = GetDirection();
        Vector2i othDir = other.GetDirection();

        int myBlock = (myDir.x == 0) ? 0 : 1; // 0 column, 1 row
        int othBlock = (othDir.x == 0) ? 0 : 1;

        int maxDist = Mathf.Max(dir.x, dir.y);
        // Turns the offset into a unit step, e.g. (0,-3) becomes (0,-1).
        dir.x = (dir.x > 0 ? 1 : (dir.x < 0) ? -1 : 0);
        dir.y = (dir.y > 0 ? 1 : (dir.y < 0) ? -1 : 0);

        if (!runningAway)
        {
            if (myDir.Equals(-dir))
                return false;

            Vector2i rightTurn = new Vector2i(-dir.y, dir.x);

            if (myDir.Equals(rightTurn))
                return false;

            if (myDir.Equals(-rightTurn))
                return false;
        }

        Vector2i p = meRounded;

        int its = 0;
        while (!p.Equals(othRounded))
        {
            its++;

            // Limits the walk to 100 cells; beyond that it logs a message and reports no sight.
            if (its > 100)
            {
                print("To many cansee steps!");
                return false;
            }

            if (TestField(p.x, p.y))
                return false;

            p.x += dir.x;
            p.y += dir.y;
        }

        return true;
    }

    /// <summary>
    /// Treats any cell outside the maze as blocked, so callers can probe the neighbours of border
    /// cells without range checks. Inside the maze, the field value decides, with true meaning
    /// wall.
    /// </summary>
    bool TestField(int x, int y)
    {
        MazeBase maze = GetMaze();

        if (x < 0)
            return true;

        if (y < 0)
            return true;

        if (x >= maze.GetWidth())
            return true;

        if (y >= maze.GetHeight())
            return true;

        return maze.GetField(x, y);
    }

    /// <summary>
    /// Runs each time the mouse reaches a cell. With a path, it advances pathIDX and steers toward
    /// that cell, and after the last cell it falls back to RandomMovement. Without a path, it asks
    /// GetRandomTarget for a new one. While fleeing it passes the last seen cat cell, otherwise the
    /// mouse's own cell.
    /// </summary>
    void UpdateDirection()
    {
        if (currentPath != null)
        {
            pathIDX++;

            if (pathIDX >= currentPath.Count)
            {
                currentPath = null;
                pathIDX = 0;

                RandomMovement(ref mDirectionX, ref mDirectionY);
            }
            else
            {
                Vector2i v = currentPath[pathIDX];

                mDirectionX = v.x - mLastPosX;
                mDirectionY = v.y - mLastPosY;
            }
        }
        else
        {
            Vector2i targetPos;

            if (runningAway)
            {
                targetPos = lastEnemyPosition;
                // Fleeing ends here, so the remembered cat cell feeds only one path request.
                runningAway = false;
            }
            else
            {
                targetPos = GetLastPos();
            }

            if (pathFinder == null)
                pathFinder = new PathFinder();

            currentPath = pathFinder.GetRandomTarget(GetMaze(), GetLastPos(), GetNextPos(), mPosPar, targetPos, 15);
            StartPath();
        }
    }

    /// <summary>
    /// Checks a new path. An empty list is dropped. The first cell must be either the cell just
    /// left, in which case the mouse reverses, or the cell ahead. Any other first cell discards the
    /// path and logs an error.
    /// </summary>
    void StartPath()
    {
        pathIDX = 0;
        if (currentPath != null && currentPath.Count == 0)
        {
            currentPath = null;
        }

        if (currentPath != null)
        {
            Vector2i startPos = GetLastPos();
            Vector2i nextEdge = GetNextPos();

            if (startPos.Equals(currentPath[0]))
            {
                ReverseDirection();
            }
            else if (!nextEdge.Equals(currentPath[0]))
            {
                currentPath = null;
                print("PATH ERROR");

            }
        }
    }

    /// <summary>
    /// Places the mouse with no direction, so GetNextPos equals its own cell, then plans its first
    /// move at once.
    /// </summary>
    public void SetPos(int x, int y)
    {
        SetPos(x, y, 0, 0);

        UpdateDirection();
    }

    Vector2i GetLastPos()
    {
        return new Vector2i(mLastPosX, mLastPosY);
    }

    Vector2i GetNextPos()
    {
        return new Vector2i(mLastPosX + mDirectionX, mLastPosY + mDirectionY);
    }

    void FixedUpdate()
    {
        float targetSpeed = 0.0f;

        if (runningAway)
        {
            if (CanSee(UserObject))
            {
                targetSpeed = RunAwaySpeed;
            }
            else if (currentPath != null && currentPath.Count > 1)
            {
                // Progress along the escape path slows the mouse after it loses sight of the cat.
                // For example, pathIDX 5 of an 11-cell path gives 0.5, so the target is 4*0.5 +
                // 0.7*0.5 = 2.35.
                float parpath = (float)pathIDX / (currentPath.Count - 1);

                targetSpeed = RunAwaySpeed * (1.0f - parpath) + SearchingSpeed * parpath;
            }
            else
                targetSpeed = RunAwaySpeed;
        }
        else
        {
            targetSpeed = SearchingSpeed;
        }

        mSpeed = mSpeed * (1.0f - SpeedBlendValue) + targetSpeed * SpeedBlendValue;
        
        // When the distance is less than the sum of both radii, this mouse is destroyed.
        if ((UserObject.GetRealPosition() - GetRealPosition()).magnitude < UserObject.GetRadius() + GetRadius())
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (CanSee(UserObject))
        {
            runningAway = true;
            lastEnemyPosition = UserObject.GetRoundedPosition();

            if (Time.time - lastEscapePathUpdate > 0.3f)
            {
                // StartPath resets pathIDX here, so the escape path replaces any random path in
                // progress.
                currentPath = pathFinder.GetEscapePath(GetMaze(), GetLastPos(), GetNextPos(), mPosPar, UserObject.GetRoundedPosition(), UserObject.GetRealPosition(), 20);
                StartPath();

                lastEscapePathUpdate = Time.time;
            }
        }

        mPosPar += mSpeed * Time.deltaTime;

        // Uses a loop so a fast mouse or a long frame can cross several cells. Each crossing
        // commits the step and re-plans the direction.
        while (mPosPar >= 1.0f)
        {
            mLastPosX += mDirectionX;
            mLastPosY += mDirectionY;
            mPosPar -= 1.0f;

            UpdateDirection();
        }

        // Places the mouse between the last cell and the next using the leftover fraction.
        float px = mLastPosX + mPosPar * mDirectionX;
        float py = mLastPosY + mPosPar * mDirectionY;
        float blockScale = 1.0f;

        transform.position = new Vector3(px * blockScale, py * blockScale, 0.0f);
    }
}

public class CatchMiceGame : Singleton<CatchMiceGame>
{
    public AIControlled MousePrefab;
    public UserControlled Cat;

    public Material LabyrinthMaterial;

    MazeBase Maze;

    public float BottomWorld2UV;
    public float TopWorld2UV;
    public float WallWorld2UV;

	// Use this for initialization
	void Awake () {
        int width = 20;
        int height = 20;
        Maze = new SimpleLabyrinth(width, height, 123, true);

        Vector2i p = new Vector2i();
        Vector2i d = new Vector2i();
        Vector2i o = new Vector2i();

        // Checks only interior cells, and opens each removable dead end by clearing its field. d
        // and o are passed by reference and reused across calls.
        for (int x = 1; x < width - 1; x++)
            for (int y = 1; y < height - 1; y++)
            {
                p.x = x;
                p.y = y;

                if (Maze.CheckIfRemoveableDeadEnd(p, ref d, ref o))
                {
                    Maze.SetField(x, y, false);
                }
            }

        GameObject labyInstance = new GameObject();
        LabyrinthInstance labyInstComponent = labyInstance.AddComponent<LabyrinthInstance>();

        labyInstComponent.CreateMaze(Maze, LabyrinthMaterial, LabyrinthMaterial, LabyrinthMaterial, 0.5f, 1.0f, 1.0f, 0.1f, TopWorld2UV, BottomWorld2UV, WallWorld2UV);

        int dx = 0;
        int dy = 0;

        Vector2i ent = Maze.GetEntrance();

        // Starts the cat facing inward from the border the entrance lies on; e.g. an entrance at x
        // = 0 gives dx = 1.
        if (ent.x == 0)
            dx = 1;
        else if (ent.x == width - 1)
            dx = -1;
        else if (ent.y == 0)
            dy = 1;
        else if (ent.y == height - 1)
            dy = -1;

        Cat.SetPos(ent.x, ent.y, dx, dy);

        // Each mouse gets the cat reference before SetPos, because its sight and collision checks
        // use it from the first frame.
        for (int i = 0; i < 30; i++)
        {
            Vector2i rndPos = Maze.GetRandomFreePos();

            GameObject mouseInst = (GameObject)GameObject.Instantiate(MousePrefab.gameObject);
            AIControlled mouse = mouseInst.GetComponent<AIControlled>();
            mouse.UserObject = Cat;

            mouse.SetPos(rndPos.x, rndPos.y);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
