/*
 * Integer 2D grid vector with four unit directions, quarter-turns, indexing and value equality.
 */
using UnityEngine;

public struct Vector2i
{
	public int x,y;
	
	public Vector2i(int X, int Y) {
		x = X;
		y = Y;
	}
	
	/// <summary>
	/// The order is up, right, down, left, so each entry is the right turn of the one before it.
	/// </summary>
	public static Vector2i[] Directions = new Vector2i[] {
		new Vector2i(0,1),
		new Vector2i(1,0),
		new Vector2i(0,-1),
		new Vector2i(-1,0)};
	
	public void Set(int X, int Y) {
		x=X;
		y=Y;
	}
	
	public Vector2i GetLeftTurn() {
		// Rotates 90 degrees counter-clockwise: (1,0) becomes (0,1).
		return new Vector2i(-y,x);
	}
	
	public Vector2i GetRightTurn() {
		return new Vector2i(y,-x);
	}
	
	public override string ToString ()
	{
		return string.Empty + x + "," + y;
	}
	
	public int this[int idx] {
		get {
			// Any index other than 0 reads y, while the setter ignores indices other than 0 and 1.
			return (idx == 0)?x:y;
		}
		set {
			if (idx==0)
				x = value;
			else if (idx==1)
				y = value;
		}
	}
	
	public override bool Equals (object obj)
	{
		Vector2i v = (Vector2i)obj;
		return v.x == x && v.y == y;
	}
	
	public override int GetHashCode ()
	{
		// Packs x above the low 8 bits: (2,3) gives 515.
		return x << 8 | y;
	}
	
	public static Vector2i operator + (Vector2i c1, Vector2i c2) {
		return new Vector2i(c1.x+c2.x,c1.y+c2.y);
	}
	public static Vector2i operator - (Vector2i c) {
		return new Vector2i(-c.x,-c.y);
	}
	public static Vector2i operator - (Vector2i c1, Vector2i c2) {
		return new Vector2i(c1.x-c2.x,c1.y-c2.y);
	}
}
