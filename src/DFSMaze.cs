/*
 * Builds a maze over width by height cells, stored as a (2*width+1) by (2*height+1) field grid.
 * Odd-odd fields are cell centres, and the fields between them stay walls until opened. The
 * constructor opens an entrance on a random border and draws turn weights and a backtracking mode.
 * GenRandomPath then carves passages with a weighted random walk. Cells with several unvisited
 * neighbours are saved, and when the walk is stuck, NextSegment takes one back according to
 * nodeMode.
 */
using UnityEngine;
using System.Collections.Generic;

public class DFSMaze : MazeBase
{
    /// <summary>
    /// A cell plus the step that led into it; the step decides which continuations count as left,
    /// right or straight.
    /// </summary>
    public struct MazePathSegment
    {
        public Vector2i position;
        public Vector2i direction;

        public MazePathSegment(Vector2i p, Vector2i d)
        {
            position = p; direction = d;
        }
    }

    enum NextNodeMode
    {
        ChooseMiddle,
        ChooseFirst, // (min)
        ChooseRandom,
    };

    int cellHeight, cellWidth;
    Vector2i cellEntrance;

    /// <summary>
    /// Relative weights for going straight or turning; each is 0.3 plus a tenth of a random draw.
    /// </summary>
    float StraightProp, LeftProp, RightProp;

    NextNodeMode nodeMode;

    public DFSMaze(int width, int height, int seed, bool hasEntrance)
        : base(width * 2 + 1, height * 2 + 1, seed, hasEntrance)
    {
        cellHeight = height;
        cellWidth = width;
        Initialize();

        random.nextInt(10000);
        int stype = random.nextInt(4);
        Vector2i start = new Vector2i();
        // An odd stype puts the entrance on the bottom or top row of cells, an even one on the
        // left or right column; stype/2 picks the low or high side. For stype 3 the entrance field
        // row is 2*(height-1)+2 = 2*height, the outermost row.
        if ((stype % 2) == 1)
        {
            start.x = random.nextInt(width - 1);
            start.y = (stype / 2) * (height - 1);

            mEntranceX = start.x * 2 + 1;
            mEntranceY = (stype / 2) * ((start.y * 2) + 1 + 1);
        }
        else
        {
            start.y = random.nextInt(height - 1);
            mEntranceY = start.y * 2 + 1;

            start.x = (stype / 2) * (width - 1);
            mEntranceX = (stype / 2) * ((start.x * 2) + 1 + 1);
        }

        nodeMode = (NextNodeMode)random.nextInt(3);

        print("DFSMode: " + nodeMode);
        

        cellEntrance = start;
        // Opening the entrance field makes the start cell count as connected, so the walk never
        // enters it again.
        SetField(mEntranceX, mEntranceY, false);

        StraightProp = 0.3f + random.nextInt(10) * 0.1f;
        RightProp = 0.3f + random.nextInt(10) * 0.1f;
        LeftProp = 0.3f + random.nextInt(10) * 0.1f;

        GenRandomPath(cellEntrance);
    }

    /// <summary>
    /// Collects in-bounds neighbour cells with no open field around their centre, meaning not yet
    /// reached. propsum[i] is the cumulative turn weight up to candidate i, which ChooseRandomID
    /// samples.
    /// </summary>
    void SetPossibleNextCells(MazePathSegment cp, List<Vector2i> nextpos, List<float> propsum)
    {
        nextpos.Clear();
        propsum.Clear();

        float sum = 0;

        Vector2i leftDir = cp.direction.GetLeftTurn();
        Vector2i rightDir = cp.direction.GetRightTurn();

        foreach (Vector2i d in Vector2i.Directions)
        {
            Vector2i pos = cp.position + d;

            if (pos.x < 0 || pos.y < 0 || pos.x >= cellWidth || pos.y >= cellHeight)
            {
                continue;
            }

            if (!HasConnection(pos))
            {
                nextpos.Add(pos);

                
                if (leftDir.Equals(d))
                {
                    sum += LeftProp;
                }
                else if (rightDir.Equals(d))
                {
                    sum += RightProp;
                }
                else
                {
                    sum += StraightProp;
                }

             

                propsum.Add(sum);
            }
        }
    }

    /// <summary>
    /// At each step, connects to a weighted random unvisited neighbour. A segment with several
    /// choices is saved before one is taken. When no choice remains, saved segments are taken back
    /// and re-checked, because their neighbours may have been reached since. The walk returns when
    /// nothing is saved and the current cell is stuck.
    /// </summary>
    void GenRandomPath(Vector2i start)
    {
        List<Vector2i> nextpos = new List<Vector2i>();
        List<float> propsum = new List<float>();

        MazePathSegment currentPos = new MazePathSegment(start, new Vector2i(0, 0));
        LinkedList<MazePathSegment> remainingPos = new LinkedList<MazePathSegment>();

        while (true)
        {
            SetPossibleNextCells(currentPos, nextpos, propsum);

            while (nextpos.Count == 0)
            {
                if (remainingPos.Count == 0)
                    return;

                currentPos = NextSegment(remainingPos);
                SetPossibleNextCells(currentPos, nextpos, propsum);
            }

            if (nextpos.Count > 1)
            {
                Add(currentPos, remainingPos);
            }

            int nextid = ChooseRandomID(propsum);

            Connect(currentPos.position, nextpos[nextid]);
            // The new direction is the step just taken, which sets what counts as straight for the
            // next choice.
            currentPos = new MazePathSegment(nextpos[nextid], nextpos[nextid] - currentPos.position);
        }
    }

    MazePathSegment NextSegment(List<MazePathSegment> stack)
    {
        MazePathSegment r = stack[0];
        stack.RemoveAt(0);
        return r;
    }

    /// <summary>
    /// Removes a random element in constant time by moving the last element into its slot, so the
    /// list order is not kept.
    /// </summary>
    MazePathSegment RandomNextSegment(List<MazePathSegment> stack)
    {
        int id = random.nextInt(stack.Count);
        MazePathSegment r = stack[id];
        stack[id] = stack[stack.Count - 1];
        stack.RemoveAt(stack.Count - 1);
        return r;
    }

    void Add(MazePathSegment s, LinkedList<MazePathSegment> stack)
    {
        stack.AddLast(s);
    }

    void Add(MazePathSegment s, List<MazePathSegment> stack)
    {
        stack.Add(s);
    }
    /// <summary>
    /// ChooseFirst takes the oldest saved segment. ChooseMiddle walks Count/2-1 nodes, so 6 saved
    /// gives index 2. ChooseRandom walks rndID-1 nodes, so draws of 0 and 1 both give the first
    /// node.
    /// </summary>
    MazePathSegment NextSegment(LinkedList<MazePathSegment> stack)
    {
        LinkedListNode<MazePathSegment> n = stack.First;

        switch (nodeMode)
        {
            case NextNodeMode.ChooseFirst:
                n = stack.First;
                break;
            case NextNodeMode.ChooseMiddle:

                for (int i = 1; i < stack.Count / 2; i++)
                {
                    n = n.Next;
                }

                break;
            case NextNodeMode.ChooseRandom:

                int rndID = random.nextInt(stack.Count);

                for (int i = 1; i < rndID; i++)
                {
                    n = n.Next;
                }

                break;
        }

        MazePathSegment r = n.Value;
        stack.Remove(n);

        return r;
    }

    /// <summary>
    /// Roulette selection over cumulative weights: a fraction of the total is drawn, and the first
    /// entry that reaches it wins. With weights 0.5 and 1.0, propsum is [0.5, 1.5], and a draw of
    /// 0.9 picks index 1.
    /// </summary>
    int ChooseRandomID(List<float> propsum)
    {
        float maxValue = propsum[propsum.Count - 1];

        float rv = maxValue * ((random.nextInt(10000) / 10000.0f));

        for (int i = 0; i < propsum.Count; i++)
        {
            if (propsum[i] >= rv)
                return i;
        }

        return propsum.Count - 1;
    }

    static void print(object message)
    {
        MonoBehaviour.print(message);
    }
    void Initialize()
    {
        // come with maze each line one field (wall or noWall) alterInfinity
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
            {
                // In C#, % keeps the sign, so x = 0 gives -1 and stays a wall; only fields where
                // both x and y are odd start open.
                bool noWall = ((x - 1) % 2 == 0 && (y - 1) % 2 == 0);
                SetField(x, y, !noWall);
            }
    }

    Vector2i CellToField(Vector2i c)
    {
        return new Vector2i(c.x * 2 + 1, c.y * 2 + 1);
    }

    bool HasConnection(Vector2i v)
    {
        v = CellToField(v);

        foreach (Vector2i d in Vector2i.Directions)
        {
            if (!GetField(v + d))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Opens the field midway between two adjacent cell centres; e.g. cells (0,0) and (1,0) map to
    /// fields (1,1) and (3,1), which opens (2,1).
    /// </summary>
    void Connect(Vector2i v1, Vector2i v2)
    {
        v1 = CellToField(v1);
        v2 = CellToField(v2);

        int betweenX = (v1.x + v2.x) / 2;
        int betweenY = (v1.y + v2.y) / 2;

        SetField(betweenX, betweenY, false);
    }
}
