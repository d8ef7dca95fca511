/*
 * Holds a rectangular grid of boolean cells for a maze, stored row by row in one array, along with
 * a random generator seeded from the constructor's seed. Reads outside the grid return false, and
 * the other queries build on that. The dead-end test inspects a cell's neighbours and diagonals,
 * and the two free-position pickers count unset interior cells, then return the one at a randomly
 * drawn index.
 */
using System;

public abstract class MazeBase{

    protected JavaRandom random;
    
    
    /// <summary>
    ///  the maze
    /// </summary>
    protected bool[] mField;

    /// <summary>
    /// width of the field
    /// </summary>
    protected int mWidth;
    /// <summary>
    /// height of the field
    /// </summary>
    protected int mHeight;

    /// <summary>
    /// does the map have an entrance
    /// </summary>
    protected bool HasEntrance;

    /// <summary>
    /// entrance position
    /// </summary>
    protected int mEntranceX;
    /// <summary>
    /// entrance position
    /// </summary>
    protected int mEntranceY;

    ///<summary>
    /// loads the maze
    ///</summary>
    public MazeBase(int width, int height, int seed, bool hasentrance)
    {
	

	// Seeding JavaRandom makes the seeded position picker repeatable for a given seed.
	random = new JavaRandom (seed);

	mWidth = width;
	mHeight = height;
	mField = new bool[width*height];
    }

    public Vector2i GetEntrance()
    {
	return new Vector2i(mEntranceX,mEntranceY);
    }

    public int GetWidth()
    {
	return mWidth;
    }
    public int GetHeight(){
	return mHeight;
    }
    /// <summary>
    /// Sets the field value at x,y
    /// </summary>
    public void SetField(int x, int y,bool v)
    {
	// Row-major index, e.g. width 5 puts (2,3) at 2+3*5=17; unlike GetField, there is no bounds
	// check here.
	mField[x + y*mWidth]=v;
    }
    public bool GetField(int x, int y) {
	if(x < 0 || y < 0 || x >= mWidth || y >= mHeight)
	    {
		return false;
	    }
	
	return mField [x+y*mWidth];
    }

    public bool GetField(Vector2i v)
    {
	return GetField(v.x,v.y);
    }
    
    /// <summary>
    /// True when v is set, one axis (dir1 or dir2, the first two entries of Vector2i.Directions)
    /// has both neighbours set and the other has both clear. It also needs both cells flanking p1
    /// or both flanking p2 to be set, where p1 and p2 are the clear neighbours.
    /// </summary>
    public bool CheckIfRemoveableDeadEnd(Vector2i v, ref Vector2i p1,ref Vector2i p2)
    {
	Vector2i dir1 = Vector2i.Directions[0];
	Vector2i dir2 = Vector2i.Directions[1];

	if(!GetField(v))
	    return false;

	bool n1 = GetField(v +dir1);
	bool n2 = GetField(v - dir1);
	if(n1 != n2)
	    return false;
	
	bool m1 = GetField(v +dir2);
	bool m2 = GetField(v - dir2);

	if(m1 != m2)
	    return false;

	
	// n and m are on opposite sides
	if(m1 == n1) 
	    return false;

	

	bool a = n1;

	if(a)
	    {
		// p1 and p2 are written before the diagonal checks, so they change even when false is
		// returned.
		p1 = v+dir2;
		p2 = v-dir2;
		if(GetField(v-dir1+dir2) && GetField(v+dir1+dir2))
		    {
			return true;
		    }
		if(GetField(v-dir1-dir2) && GetField(v+dir1-dir2))
		    {
			return true;
		    }
		

		return false;
	    }


	p1 = v+dir1;
	p2 = v-dir1;
	
	if(GetField(v+dir1-dir2) && GetField(v+dir1+dir2))
	    {
		return true;
	    }
	if(GetField(v-dir1-dir2) && GetField(v-dir1+dir2))
	    {
		return true;
	    }

	return false;
    }

    
    /// <summary>
    /// Picks among unset interior cells, skipping border rows and columns and any cell with
    /// |x-xp|&lt;minxdist and |y-yp|&lt;minydist. The first pass counts candidates and the seeded
    /// generator draws s. The second pass scans in the same x-then-y order with the same skips and
    /// returns candidate s.
    /// </summary>
    public Vector2i GetRandomFreePos(int xp,int yp, int minxdist, int minydist)
    {
	
	int c = 0;

	for(int x=1;x< GetWidth()-1;x++)
	    for(int y=1;y< GetHeight()-1;y++)
		{
		    if(Math.Abs(yp-y) < minydist && Math.Abs(xp-x) < minxdist)
			continue;
		    if(!GetField(x,y))			
			c++;
		}
	
	int s = random.nextInt(c);

	c=0;
	for(int x=1;x< GetWidth()-1;x++)
	    for(int y=1;y< GetHeight()-1;y++)
		{
		    if(Math.Abs(yp-y) < minydist && Math.Abs(xp-x) < minxdist)
			continue;

		    if(!GetField(x,y))
		    {
			if(c == s)
			{
			    return new Vector2i(x,y);
			}
			c++;
		    }
		}


	return default(Vector2i);
    }

    public Vector2i GetRandomFreePos()
    {
	
	int c = 0;

	for(int x=1;x< GetWidth()-1;x++)
	    for(int y=1;y< GetHeight()-1;y++)
		{

		    if(!GetField(x,y))			
			c++;
		}

	

	// The same two-pass pick with no exclusion box, but it draws from UnityEngine.Random, so the
	// result does not follow the maze seed.
	int s = UnityEngine.Random.Range(0,c);

	c=0;
	for(int x=1;x< GetWidth()-1;x++)
	    for(int y=1;y< GetHeight()-1;y++)
		{


		    if(!GetField(x,y))
		    {
			if(c == s)
			{
			    return new Vector2i(x,y);
			}
			c++;
		    }
		}


	return default(Vector2i);
    }

}
