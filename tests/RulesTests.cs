/*
 * Tests the maze rules without a scene: Java-compatible random numbers, generated mazes, dead-end
 * detection, path finding, mesh building, saved progress and level packages. DrawnMaze builds
 * fixed mazes from text pictures. Reachable, OpenFields, OnBorder and Covers compute independent
 * answers that the tests compare against the game code. Most tests call Engine.Reset before
 * touching shared state. Parallelization is switched off for the assembly, so tests run one at a
 * time and one test's reset cannot interleave with another test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A maze drawn row by row from the top, '#' for a closed field.</summary>
class DrawnMaze : MazeBase
{
    /// <summary>
    /// Width comes from the first row, so every row must be at least that long.
    /// </summary>
    public DrawnMaze(params string[] rows) : base(rows[0].Length, rows.Length, 0, false)
    {
        // Text row 0 is the top, so it becomes y = height - 1; in a 5-row picture, row 0 lands on
        // y 4. Only '#' closes a field, and any other character leaves it open.
        for (int y = 0; y < rows.Length; y++)
            for (int x = 0; x < rows[0].Length; x++)
                SetField(x, rows.Length - 1 - y, rows[y][x] == '#');
    }
}

/// <summary>The rules that the jobs rest on, needing no scene.</summary>
public class RulesTests
{
    /// <summary>Open fields reachable from start, walking through open neighbours.</summary>
    internal static HashSet<Vector2i> Reachable(MazeBase m, Vector2i start)
    {
        // Breadth-first flood fill. The start is counted even if it is closed. seen.Add returns
        // false for a cell already found, so each cell is queued at most once.
        HashSet<Vector2i> seen = new HashSet<Vector2i> { start };
        Queue<Vector2i> todo = new Queue<Vector2i>(seen);
        while (todo.Count > 0)
        {
            Vector2i p = todo.Dequeue();
            foreach (Vector2i d in Vector2i.Directions)
            {
                Vector2i n = p + d;
                // The bounds test comes first, so GetField is never asked about a cell outside the
                // maze.
                if (n.x >= 0 && n.y >= 0 && n.x < m.GetWidth() && n.y < m.GetHeight() && !m.GetField(n) && seen.Add(n))
                    todo.Enqueue(n);
            }
        }
        return seen;
    }

    /// <summary>
    /// Lists the open fields column by column; only its Count is used against Reachable.
    /// </summary>
    static List<Vector2i> OpenFields(MazeBase m)
    {
        List<Vector2i> open = new List<Vector2i>();
        for (int x = 0; x < m.GetWidth(); x++)
            for (int y = 0; y < m.GetHeight(); y++)
                if (!m.GetField(x, y))
                    open.Add(new Vector2i(x, y));
        return open;
    }

    static bool OnBorder(MazeBase m, Vector2i p)
    {
        return p.x == 0 || p.y == 0 || p.x == m.GetWidth() - 1 || p.y == m.GetHeight() - 1;
    }

    /// <summary>
    /// Covers power-of-two bounds (16 and 1 &lt;&lt; 30), other bounds, and a negative and a zero
    /// seed, because those take different paths in Java's nextInt.
    /// </summary>
    [Fact]
    public void JavaRandomGivesJavasNumbers()
    {
        // From java.util.Random on this machine.
        JavaRandom r = new JavaRandom(42);
        Assert.Equal(new[] { 0, 0, 248, 102948884, 331484985 },
            new[] { r.nextInt(10), r.nextInt(16), r.nextInt(1000), r.nextInt(int.MaxValue), r.nextInt(1 << 30) });
        JavaRandom n = new JavaRandom(-7);
        Assert.Equal(new[] { 1, 97, 1 }, new[] { n.nextInt(4), n.nextInt(100), n.nextInt(3) });
        JavaRandom z = new JavaRandom(0);
        Assert.Equal(new[] { 1360, 3, 4 }, new[] { z.nextInt(10000), z.nextInt(4), z.nextInt(9) });
        // A bound of zero or below must throw instead of returning a number.
        Assert.Throws<ArgumentException>(() => z.nextInt(0));
        Assert.Throws<ArgumentException>(() => z.nextInt(-3));
    }

    [Fact]
    public void DFSMazeIsPerfectWithItsEntranceOnTheBorder()
    {
        Engine.Reset();
        // Sizes vary with the seed: seed 4 gives 10 by 9.
        for (int seed = 0; seed < 12; seed++)
        {
            DFSMaze m = new DFSMaze(6 + seed % 5, 8 + seed % 3, seed * 7919, true);
            Vector2i entrance = m.GetEntrance();
            Assert.True(OnBorder(m, entrance));
            Assert.False(m.GetField(entrance));
            List<Vector2i> open = OpenFields(m);
            Assert.Equal(open.Count, Reachable(m, entrance).Count);
            // Every field with two odd coordinates must be open, since these are the maze's cells.
            for (int x = 1; x < m.GetWidth(); x += 2)
                for (int y = 1; y < m.GetHeight(); y += 2)
                    Assert.False(m.GetField(x, y));
            // A connected graph with one edge fewer than nodes is a tree: one path between two cells.
            int edges = open.Count(p => !m.GetField(p + new Vector2i(1, 0)) && p.x + 1 < m.GetWidth())
                + open.Count(p => !m.GetField(p + new Vector2i(0, 1)) && p.y + 1 < m.GetHeight());
            // A value of open.Count - 1, together with every open field being reachable, rules out
            // loops.
            Assert.Equal(open.Count - 1, edges);
        }
    }

    [Fact]
    public void SimpleLabyrinthIsClosedButForItsEntranceAndConnected()
    {
        // Checks that the border is closed everywhere except the entrance, that the entrance is
        // not a corner, and that the entrance reaches every open field.
        for (int seed = 0; seed < 8; seed++)
        {
            SimpleLabyrinth m = new SimpleLabyrinth(20, 20, 123 + seed, true);
            Vector2i entrance = m.GetEntrance();
            for (int x = 0; x < 20; x++)
                for (int y = 0; y < 20; y++)
                {
                    Vector2i p = new Vector2i(x, y);
                    if (OnBorder(m, p))
                        Assert.Equal(!p.Equals(entrance), m.GetField(p));
                }
            Assert.False((entrance.x == 0 || entrance.x == 19) && (entrance.y == 0 || entrance.y == 19));
            Assert.Equal(OpenFields(m).Count, Reachable(m, entrance).Count);
        }
    }

    [Fact]
    public void RemoveableDeadEndIsAWallBetweenTwoOpenFieldsWithWallsBeside()
    {
        Vector2i p1 = new Vector2i(), p2 = new Vector2i();
        // With the rows flipped, (2,2) is the '#' in the middle row, between open (1,2) and (3,2),
        // with walls at (2,1) and (2,3).
        DrawnMaze m = new DrawnMaze(
            "#####",
            "#.###",
            "#.#.#",
            "#.###",
            "#####");
        // The two open sides come back in the ref arguments, the right one (3,2) first and the
        // left one (1,2) second.
        Assert.True(m.CheckIfRemoveableDeadEnd(new Vector2i(2, 2), ref p1, ref p2));
        Assert.Equal(new Vector2i(3, 2), p1);
        Assert.Equal(new Vector2i(1, 2), p2);
        // Open on both sides of each diagonal pair: removing it would join two corridors.
        DrawnMaze open = new DrawnMaze(
            "#####",
            "#.#.#",
            "#.#.#",
            "#.#.#",
            "#####");
        Assert.False(open.CheckIfRemoveableDeadEnd(new Vector2i(2, 2), ref p1, ref p2));
        // (1,2) is open, so it is not a wall at all.
        Assert.False(m.CheckIfRemoveableDeadEnd(new Vector2i(1, 2), ref p1, ref p2));
        // (2,3) is a wall with only one open neighbour, (1,3).
        Assert.False(m.CheckIfRemoveableDeadEnd(new Vector2i(2, 3), ref p1, ref p2));
    }

    /// <summary>
    /// After flipping, the open fields form one loop around the walls plus a branch: y 1 and y 5
    /// are open from x 1 to 5, and x 1 is open from y 1 to 5.
    /// </summary>
    static readonly string[] Loop = {
        "#######",
        "#.....#",
        "#.###.#",
        "#.#...#",
        "#.#.###",
        "#.....#",
        "#######" };

    [Fact]
    public void PathFinderFindsShortestPathsAndFarthestCells()
    {
        Engine.Reset();
        DrawnMaze m = new DrawnMaze(Loop);
        PathFinder f = new PathFinder();
        List<Vector2i> path = f.FindPath(m, 1, 1, 3, 3);
        Assert.Equal(new Vector2i(1, 1), path[0]);
        Assert.Equal(new Vector2i(3, 3), path[path.Count - 1]);
        // The short way is (1,1), (2,1), (3,1), (3,2), (3,3): five cells and four steps, while
        // going round the top of the loop is longer.
        Assert.Equal(5, path.Count);
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1, Math.Abs(path[i].x - path[i - 1].x) + Math.Abs(path[i].y - path[i - 1].y));
        Assert.Equal(4, f.GetMinDist(m, 1, 1, 3, 3, 100));
        // The result is capped at the limit, so a true distance of 4 with limit 3 gives 3.
        Assert.Equal(3, f.GetMinDist(m, 1, 1, 3, 3, 3));
        // The closed start (0,0) yields the limit itself.
        Assert.Equal(100, f.GetMinDist(m, 0, 0, 3, 3, 100));
        Assert.Null(f.FindPath(m, 1, 1, 0, 0));
        // Walking from (5,1), both arms of the loop meet at (3,5), ten steps away in either
        // direction, which is farther than any other cell.
        Assert.Equal(new Vector2i(3, 5), f.GetFarthestAway(m, new Vector2i(5, 1)));
        // A closed start has no open neighbours, so the start itself is returned.
        Assert.Equal(new Vector2i(0, 0), f.GetFarthestAway(m, new Vector2i(0, 0)));
    }

    [Fact]
    public void EscapeAndRandomPathsStayOnOpenCellsAwayFromTheThreat()
    {
        Engine.Reset();
        DrawnMaze m = new DrawnMaze(Loop);
        PathFinder f = new PathFinder();
        Vector2i threat = new Vector2i(1, 3);
        // Repeated ten times because these paths are chosen at random.
        for (int i = 0; i < 10; i++)
        {
            List<Vector2i> escape = f.GetEscapePath(m, new Vector2i(1, 2), new Vector2i(1, 1), 0.5f, threat, new Vector2(1, 3), 20);
            Assert.DoesNotContain(threat, escape);
            Assert.True(escape.Count > 1);
            // With 3 as the last argument, the path is allowed between 1 and 4 cells.
            List<Vector2i> wander = f.GetRandomTarget(m, new Vector2i(3, 1), new Vector2i(3, 2), 0.2f, new Vector2i(3, 1), 3);
            Assert.InRange(wander.Count, 1, 4);
            foreach (List<Vector2i> p in new[] { escape, wander })
                for (int k = 0; k < p.Count; k++)
                {
                    Assert.False(m.GetField(p[k]));
                    if (k > 0)
                        Assert.Equal(1, Math.Abs(p[k].x - p[k - 1].x) + Math.Abs(p[k].y - p[k - 1].y));
                }
        }
    }

    [Fact]
    public void CreateMazeBuildsTopWallAndBottomMeshes()
    {
        Engine.Reset();
        LabyrinthInstance laby = new GameObject().AddComponent<LabyrinthInstance>();
        Material mat = new Material();
        laby.CreateMaze(new DrawnMaze(Loop), mat, mat, mat, 0.5f, 1.0f, 1.5f, 0.1f, 0.5f, 0.5f, 0.1f);
        // Collects the MeshFilters named MAZE_*; ToDictionary throws if a name appears twice.
        Func<Dictionary<string, Mesh>> built = () => ((MeshFilter[])UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)))
            .Where(mf => mf.name.StartsWith("MAZE_")).ToDictionary(mf => mf.name, mf => mf.mesh);
        Dictionary<string, Mesh> meshes = built();
        // Exactly three meshes must be built.
        Assert.Equal(new[] { "MAZE_BOTTOM", "MAZE_TOP", "MAZE_WALL" }, meshes.Keys.OrderBy(k => k));
        // The top sits at z 1.5, the third float passed to CreateMaze, the floor sits at 0, and
        // the walls span the whole range between them.
        Assert.All(meshes["MAZE_TOP"].vertices, v => Assert.Equal(1.5f, v.z));
        Assert.All(meshes["MAZE_BOTTOM"].vertices, v => Assert.Equal(0f, v.z));
        Assert.All(meshes["MAZE_WALL"].vertices, v => Assert.InRange(v.z, 0f, 1.5f));
        Assert.Contains(meshes["MAZE_WALL"].vertices, v => v.z == 0);
        Assert.Contains(meshes["MAZE_WALL"].vertices, v => v.z == 1.5f);
        // The normals that the pieces' RecalculateNormals gave are carried over: tops face the camera side.
        Assert.All(meshes["MAZE_TOP"].normals, n => Assert.True(n.z > 0.99f));
        // Every top vertex has a UV.
        Assert.Equal(meshes["MAZE_TOP"].vertexCount, meshes["MAZE_TOP"].uv.Length);

        // At two units a path segment, the top covers each closed field around its centre and the
        // floor each open one, also where open fields meet only across a corner.
        Engine.Reset();
        // Open fields (2,2), (1,1), (1,3), (3,1) and (3,3) touch only at corners.
        DrawnMaze diagonal = new DrawnMaze("#####", "#.#.#", "##.##", "#.#.#", "#####");
        new GameObject().AddComponent<LabyrinthInstance>().CreateMaze(diagonal, mat, mat, mat, 1.0f, 2.0f, 1.5f, 0.1f, 0.5f, 0.5f, 0.1f);
        meshes = built();
        for (int x = 1; x < 4; x++)
            for (int y = 1; y < 4; y++)
                foreach (Vector2 d in new[] { new Vector2(0.4f, 0.4f), new Vector2(-0.4f, 0.4f), new Vector2(0.4f, -0.4f), new Vector2(-0.4f, -0.4f) })
                {
                    // Cell (x,y) is centred at (2x, 2y), so probes at plus or minus 0.4 stay
                    // inside the same cell.
                    Assert.Equal(diagonal.GetField(x, y), Covers(meshes["MAZE_TOP"], 2 * x + d.x, 2 * y + d.y));
                    Assert.Equal(!diagonal.GetField(x, y), Covers(meshes["MAZE_BOTTOM"], 2 * x + d.x, 2 * y + d.y));
                }
    }

    /// <summary>Whether a triangle of the mesh, seen from above, holds the point (x, y).</summary>
    static bool Covers(Mesh mesh, float x, float y)
    {
        // Projects onto x and y and ignores z.
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        for (int i = 0; i < t.Length; i += 3)
        {
            bool[] side = new bool[3];
            for (int k = 0; k < 3; k++)
            {
                Vector3 a = v[t[i + k]], b = v[t[i + (k + 1) % 3]];
                // The sign of the edge cross product tells which side of edge a to b the point
                // lies on.
                side[k] = (b.x - a.x) * (y - a.y) - (b.y - a.y) * (x - a.x) >= 0;
            }
            // All three signs equal means the point is inside, whichever way the triangle winds.
            if (side[0] == side[1] && side[1] == side[2])
                return true;
        }
        return false;
    }

    [Fact]
    public void ProgressCountsALevelOnceAndKeepsTheLastLevelPerSize()
    {
        Engine.Reset();
        // The duplicate call must not count twice, so size 2 totals 2 and size 3 totals 1.
        PrettyMazeGlobal.SetLevelSizeDone(2, 5);
        PrettyMazeGlobal.SetLevelSizeDone(2, 5);
        PrettyMazeGlobal.SetLevelSizeDone(2, 6);
        PrettyMazeGlobal.SetLevelSizeDone(3, 5);
        Assert.Equal(2, PrettyMazeGlobal.GetTotalLevelDone(2));
        Assert.Equal(1, PrettyMazeGlobal.GetTotalLevelDone(3));
        // A size with nothing recorded gives 0.
        Assert.Equal(0, PrettyMazeGlobal.GetTotalLevelDone(0));
        Assert.True(PrettyMazeGlobal.GetIsLevelSizeDone(2, 6));
        Assert.False(PrettyMazeGlobal.GetIsLevelSizeDone(2, 7));
        // An unset last level reads as 0.
        Assert.Equal(0, PrettyMazeGlobal.GetLastLevelPlayedForSize(4));
        PrettyMazeGlobal.SetLastLevelPlayedForSize(4, 19);
        Assert.Equal(19, PrettyMazeGlobal.GetLastLevelPlayedForSize(4));
        Assert.Equal(0, PrettyMazeGlobal.GetLastLevelPlayedForSize(5));
    }

    [Fact]
    public void PackageDescSplitsLevelsIntoPagesOfSixteen()
    {
        // Three pages and 48 levels means 16 per page, so index 15 is the last of the first page,
        // 16 is the first of the second page, and 47 is the last of all.
        PackageDesc medium = PrettyMazeGlobal.Packages[1];
        Assert.Equal(3, medium.pages.Count);
        Assert.Equal(48, medium.GetLevelCount());
        Assert.Equal(13, medium.GetLevelWidth(15));
        Assert.Equal(14, medium.GetLevelHeight(16));
        Assert.Equal(15, medium.GetLevelWidth(47));
        Assert.Equal(new Color(1.0f, 0.7f, 0.7f), medium.GetLevelColor(20));
        // 48 is one past the last level and must throw.
        Assert.Throws<ArgumentOutOfRangeException>(() => medium.GetLevelWidth(48));
    }
}
