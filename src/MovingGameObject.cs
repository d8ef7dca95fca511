/*
 * Grid-bound movement base for maze actors: position is kept as the last cell reached
 * (mLastPosX/Y), a unit step direction and a fraction mPosPar of the way to the next cell, and the
 * real and rounded positions are derived from these. SetPos initialises that state, and
 * UpdateRotation, called every frame, eases the visual heading toward the travel direction at a
 * rate tied to speed. Static helpers convert between the Direction enum, integer steps and screen
 * points on the z=0 plane, and CanMoveTo tests maze cells for bounds and walls.
 */
using UnityEngine;

public class MovingGameObject : MonoBehaviour
{
	public enum Direction
	{
		Up = 0,
		Right = 1,
		Down = 2,
		Left = 3,
		Stop = 4
	}
	public bool DoRotate;
	private float currentLookAngle;
	private float currentBlendedLookAngle;
	protected int mLastPosX;
	protected int mLastPosY;
	protected int mDirectionX;
	protected int mDirectionY;
	/// <summary>
	/// Progress from (mLastPosX, mLastPosY) toward the neighbouring cell in the current direction,
	/// where 1 is a full cell; SetPos resets it to 0.
	/// </summary>
	protected float mPosPar;
	protected float mSpeed;
	protected float mRadius;
	private MazeBase mLabyrinth;
	protected static Plane GamePlane = new Plane(new Vector3(0, 0, 1), 0.0f);
	public float GetAbsSpeed()
	{
		return mSpeed;
	}
	public Vector2 GetSpeed2()
	{
		return new Vector2(mSpeed * mDirectionX, mSpeed * mDirectionY);
	}
	protected MazeBase GetMaze()
	{
		if (mLabyrinth == null)
		{
			mLabyrinth = Singleton<LabyrinthInstance>.Instance.GetLabyrinth();
		}
		return mLabyrinth;
	}
	public void ReverseDirection()
	{
		// The anchor first moves to the cell ahead, so flipping the direction and mirroring the
		// progress leaves GetRealPosition unchanged: last (2,3), dir (1,0), par 0.3 gives x 2.3,
		// and afterwards last (3,3), dir (-1,0), par 0.7 gives 3 - 0.7 = 2.3.
		mLastPosX += mDirectionX;
		mLastPosY += mDirectionY;
		mDirectionX = -mDirectionX;
		mDirectionY = -mDirectionY;
		mPosPar = 1.0f - mPosPar;
		mSpeed = Mathf.Abs(mSpeed);
	}
	public float GetRadius()
	{
		return mRadius;
	}
	public Vector2 GetRealPosition()
	{
		return new Vector2(mLastPosX + mPosPar * mDirectionX, mLastPosY + mPosPar * mDirectionY);
	}
	
	public Vector2i GetRoundedPosition()
	{
		// Snaps to whichever cell is nearer along the direction, e.g. last (2,3), dir (0,-1), par
		// 0.6 gives (2,2); Mathf.Round sends an exact 0.5 to 0.
		return new Vector2i
			((int)(mLastPosX +  Mathf.Round(mPosPar)*mDirectionX),
			 (int)(mLastPosY + Mathf.Round(mPosPar)*mDirectionY));
	}
	
	public virtual void SetPos(int x, int y, int dx, int dy)
	{
		mLastPosX = x;
		mLastPosY = y;
		mDirectionX = dx;
		mDirectionY = dy;
		mPosPar = 0.0f;
		mSpeed = 0.0f;
		transform.position = new Vector3(x, y, 0.0f);
		// Both angles start equal, so no turn is blended in after a placement.
		currentLookAngle = GetCurrentDesiredAngle();
		currentBlendedLookAngle = currentLookAngle;
	}
	static float MyRepeat(float t, float length)
	{
        // C# % keeps the sign of the dividend, so a negative remainder is shifted into [0,
        // length), e.g. -0.5 with 2π gives about 5.78.
        float val = t % length;
        if (val < 0.0f)
            val += length;
        return val;
	}
	float GetCurrentDesiredAngle()
	{
		// Subtracting π/2 makes Up map to 0, Left to π/2, Down to π and Right to 3π/2, all wrapped
		// into [0, 2π).
		return MyRepeat(Mathf.Atan2(mDirectionY, mDirectionX) - Mathf.PI/2f, 2f*Mathf.PI);
	}
	protected void UpdateRotation()
	{
		// A zero direction leaves the last heading in place, so a stopped object keeps facing
		// where it went.
		if (mDirectionX != 0 || mDirectionY != 0)
			currentLookAngle = GetCurrentDesiredAngle();
		
		currentBlendedLookAngle = MyRepeat(currentBlendedLookAngle, 2f*Mathf.PI);
		
		// Takes the short way round the circle: desired 0.1 against blended 6.0 gives -5.9, which
		// becomes about 0.38, so the turn passes through 0.
		float dAngle = currentLookAngle - currentBlendedLookAngle;
		if (dAngle > Mathf.PI)
			dAngle = -2f * Mathf.PI + dAngle;
		else if (dAngle < -Mathf.PI)
			dAngle = 2f * Mathf.PI + dAngle;
		
		// The blend fraction is speed times 0.05 clamped to 1, so at speed 20 or more the heading
		// snaps, and at speed 0 it does not turn.
		currentBlendedLookAngle += dAngle * Mathf.Clamp01(mSpeed * 0.05f);
		if (DoRotate)
			transform.localEulerAngles = GetEulerRotation();
	}
	
	public Vector3 GetEulerRotation()
	{
		return new Vector3(0,0,currentBlendedLookAngle * Mathf.Rad2Deg);
	}
	
	public Vector2i GetDirection()
	{
		return new Vector2i(mDirectionX, mDirectionY);
	}
	
	public static Direction OppositeDir(Direction d)
	{
		switch (d)
		{
		case Direction.Up:
			return Direction.Down;
		case Direction.Left:
			return Direction.Right;
		case Direction.Down:
			return Direction.Up;
		case Direction.Right:
			return Direction.Left;
		default:
			return Direction.Stop;
		}
	}
	public static void Direction2IntDir(Direction d, out int dx, out int dy)
	{
		switch (d)
		{
		case Direction.Up:
			dx = 0;
			dy = 1;
			break;
		case Direction.Left:
			dx = -1;
			dy = 0;
			break;
		case Direction.Down:
			dx = 0;
			dy = -1;
			break;
		case Direction.Right:
			dx = 1;
			dy = 0;
			break;
		default:
			dx = 0;
			dy = 0;
			break;
		}
	}
	/// <summary>
	/// The larger absolute component chooses the axis, a tie goes to the vertical axis, and both
	/// below 0.01 means Stop, e.g. (0.3, -0.3) gives Down.
	/// </summary>
	public static Direction GetDir(float x, float y)
	{
		float ax = Mathf.Abs(x);
		float ay = Mathf.Abs(y);
		if (ax < 0.01 && ay < 0.01)
			return Direction.Stop;
		if (ax > ay)
		{
			if (x > 0)
				return Direction.Right;
			else
				return Direction.Left;
		}
		else
		{
			if (y > 0)
				return Direction.Up;
			else
				return Direction.Down;
		}
	}
	/// <summary>
	/// Treats (r·v)² as energy, adds e plus sign(e)·M·e², then takes a signed square root over r:
	/// v=1, e=1 gives f = 4 + 1 + 3 = 8 and a result of about 1.41; a large negative e can make the
	/// result negative.
	/// </summary>
	public float AddEnergy(float v, float e)
	{
		float r = 2;
		float M = 3;
		float f = (r * r * v * v + e + Mathf.Sign(e) * e * e * M);
		return (Mathf.Sqrt(Mathf.Abs(f)) * Mathf.Sign(f)) / r;
	}
	public bool CanMoveTo(int x, int y)
	{
		// Cells outside the maze count as blocked, and a true field is treated as a wall.
		if (x < 0 || x >= mLabyrinth.GetWidth() || y < 0 || y >= mLabyrinth.GetHeight())
			return false;
		return !mLabyrinth.GetField(x, y);
	}
	
	/// <summary>
	/// Returns the larger absolute component rather than the vector length.
	/// </summary>
	public static float GetSpeed(Vector2 vx)
	{
		float mx = Mathf.Abs(vx.x);
		float my = Mathf.Abs(vx.y);
		if (mx > my)
			return mx;
		return my;
	}
	public static Vector3 Screen2GamePlane(Vector3 screenpos)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenpos);
		// The camera's ray direction for the pixel is kept, but the ray is cast from (0,0,-10),
		// and the point where it meets the z=0 plane is returned.
		ray.origin = new Vector3(0, 0, -10);
		float dist;
		GamePlane.Raycast(ray, out dist);
		return ray.GetPoint(dist);
	}
}
