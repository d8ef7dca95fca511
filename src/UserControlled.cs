/*
 * Turns touch swipes into movement of the player along the maze grid. Touches are mirrored in x
 * and scaled to the shorter screen side, then turned into a finger velocity. Update returns early
 * while PureMazeGame forbids moving. Otherwise the finger's direction speeds up, brakes or
 * reverses the player, and speed decays over time. Update then adds to mPosPar, the progress
 * between cells. Each time mPosPar passes 1, the player steps one cell. It may then turn toward
 * the current gesture, follows single bends by itself, and stops at junctions it has no gesture
 * for.
 */
using UnityEngine;

public class UserControlled : MovingGameObject
{
	private const float MaxSpeed = 22;
	public GameObject FollowLight;
	int mControlFingerID;
	private Vector3 mLastTouchPos;
	private float mLastTouchTime;
	private Vector3 mFingerVelocity;
	
	private Direction mLastFingerDir;
	
	private Vector3 mCurrentGesture;
	
	private float fingerUpTime;
	
	// Use this for initialization
	void Start ()
	{
		GetMaze();
		mFingerVelocity = Vector3.zero;
		mControlFingerID = -1;
		mLastFingerDir = Direction.Stop;
		
		// The radius is half the x scale.
		mRadius = transform.localScale.x * 0.5f;
	}
	
	void FixedUpdate ()
	{
		UpdateRotation();
	}
	
	void UpdateTouch ()
	{
		if (MyTouchState.touches.Length == 0)
		{
			mControlFingerID = -1;
		}
		
		
		foreach (MyTouchState.MyTouch touch in MyTouchState.touches)
		{
			Vector3 pos = touch.position;
			// Mirrors x and scales by the shorter screen side times 38. On an 800x480 screen, a
			// swipe over the full height covers 38 units.
			pos.x = Screen.width - pos.x;
			float divider = Mathf.Min(Screen.width, Screen.height);
			pos.x /= divider;
			pos.y /= divider;
			pos *= 38;
			if (touch.phase == TouchPhase.Began)
			{
				// The newest touch to begin takes control, and its velocity starts from zero.
				mControlFingerID = touch.fingerId;
				mLastTouchPos = pos;
				mLastTouchTime = Time.time;
				mFingerVelocity = Vector2.zero;
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (mControlFingerID == touch.fingerId)
				{
					mControlFingerID = -1;
				}
			}
			else
			{
				if (mControlFingerID == touch.fingerId)
				{
					float time = Time.time - mLastTouchTime;
					// The time>0 guard avoids dividing by zero when two moves share a timestamp.
					if (time > 0)
					{
						mFingerVelocity = (pos - mLastTouchPos) / time;
						mLastTouchPos = pos;
						mLastTouchTime = Time.time;
					}
				}
			}
		}
	}
	
	public override void SetPos(int x, int y, int dx, int dy)
	{
		base.SetPos(x, y, dx, dy);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Singleton<PureMazeGame>.IsThereInstance() && !Singleton<PureMazeGame>.Instance.AllowMoving())
		{
			return;
		}
		// Remembered so that a new touch, going from -1 to an id, can reset the gesture.
		int lastControlFingerID = mControlFingerID;
		UpdateTouch();
		Direction fingerD = GetDir(mFingerVelocity.x, mFingerVelocity.y);
		if (fingerD != Direction.Stop)
		{
			mLastFingerDir = fingerD;
		}
		Direction lastD = GetDir(mDirectionX, mDirectionY);
		
		if (mControlFingerID != -1)
		{
			fingerUpTime = 0;
			if (lastControlFingerID == -1)
			{
				mCurrentGesture = Vector3.zero;
			}
			// The gesture loses half its size per second while adding recent finger motion. It is
			// cleared on a new touch or 0.3 s after the finger lifts.
			mCurrentGesture *= (Mathf.Pow(0.5f, Time.deltaTime));
			mCurrentGesture += mFingerVelocity * Time.deltaTime;
		}
		else
		{
			fingerUpTime += Time.deltaTime;
			if (fingerUpTime > 0.3f)
			{
				mCurrentGesture = Vector3.zero;
			}
		}
		
		
		float fingerSpeed = GetSpeed(mFingerVelocity) * Time.deltaTime;
		// Scaled by the frame time, so the push felt is about the same at any frame rate.
		fingerSpeed *= 3;
		
		int sdx;
		int sdy;
		Direction2IntDir(fingerD, out sdx, out sdy);
		
		// From a standstill, a swipe toward an open cell starts motion from the start of the
		// current cell.
		if (lastD == Direction.Stop && fingerD != Direction.Stop && CanMoveTo(mLastPosX + sdx, mLastPosY + sdy))
		{
			mPosPar = 0;
			lastD = fingerD;
			mDirectionX = sdx;
			mDirectionY = sdy;
		}
		
		bool isSidewaysSwipe = (lastD != Direction.Stop &&
		                        fingerD != Direction.Stop &&
		                        fingerD != lastD &&
		                        fingerD != OppositeDir(lastD));
		
		// A swipe along the movement adds energy and a swipe against it removes energy. A sideways
		// swipe adds energy if the diagonal cell ahead is open and brakes if the side cell here is
		// open.
		if (lastD != Direction.Stop && mControlFingerID != -1)
		{
			if (fingerD == lastD)
			{
				mSpeed = AddEnergy(mSpeed, fingerSpeed);
			}
			else if (fingerD == OppositeDir(lastD))
			{
				mSpeed = AddEnergy(mSpeed, -fingerSpeed);
			}
			else if (isSidewaysSwipe)
			{
				if (CanMoveTo(mLastPosX + mDirectionX + sdx, mLastPosY + mDirectionY + sdy))
				{
					mSpeed = AddEnergy(mSpeed, fingerSpeed);
				}
				else if (CanMoveTo(mLastPosX + sdx, mLastPosY + sdy))
				{
					mSpeed = AddEnergy(mSpeed, -fingerSpeed);
				}
			}
			// Braking past zero turns the player around at zero speed.
			if (mSpeed < 0)
			{
				mSpeed = 0;
				ReverseDirection();
			}
			
			mSpeed = Mathf.Clamp(mSpeed, 0, MaxSpeed);
		}
		
		
		// Speed falls to 22% after one second without input.
		mSpeed *= Mathf.Pow(0.22f, Time.deltaTime);
		
		mPosPar += mSpeed * Time.deltaTime;
		
		Direction currentGesture = GetDir(mCurrentGesture.x, mCurrentGesture.y);
		
		while (mPosPar >= 1.0f)
		{
			// Steps one whole cell and keeps the fraction left over.
			mLastPosX += mDirectionX;
			mLastPosY += mDirectionY;
			mPosPar--;
			
			int fdx = 0;
			int fdy = 0;
			
			
			
			if (currentGesture != Direction.Stop)
			{
				Direction2IntDir(currentGesture, out fdx, out fdy);
				
				// The gesture may turn the player but never reverse it, and only into an open
				// cell.
				if (
					OppositeDir(currentGesture) != GetDir(mDirectionX, mDirectionY) &&
					CanMoveTo(mLastPosX + fdx, mLastPosY + fdy))
				{
					lastD = currentGesture;
					mDirectionX = fdx;
					mDirectionY = fdy;
				}
			}
			
			
			if (!CanMoveTo(mLastPosX + mDirectionX, mLastPosY + mDirectionY))
			{
				int nx0 = -mDirectionY;
				int ny0 = mDirectionX;
				
				int nx1 = mDirectionY;
				int ny1 = -mDirectionX;
				bool canGoStraight = CanMoveTo(mLastPosX + mDirectionX, mLastPosY + mDirectionY);
				bool canTurnLeft = CanMoveTo(mLastPosX + nx0, mLastPosY + ny0);
				bool canTurnRight = CanMoveTo(mLastPosX + nx1, mLastPosY + ny1);
				int canMoveCount = 0;
				if (canGoStraight) canMoveCount++;
				if (canTurnLeft) canMoveCount++;
				if (canTurnRight) canMoveCount++;
				
				
				// With exactly one open side the player follows the bend by itself. Otherwise it
				// turns only where fdx and fdy from the gesture match an open side, and it stops
				// if there is no match. With no gesture, fdx and fdy are 0, so the player stops at
				// any junction or dead end. Moving (1,0), left is (0,1) and right is (0,-1).
				if (canMoveCount != 1)
				{
					if (canGoStraight && fdx == mDirectionX && fdy == mDirectionY)
					{}
					else if (canTurnLeft && fdx == nx0 && fdy == ny0)
					{
						mDirectionX = nx0;
						mDirectionY = ny0;
					}
					else if (canTurnRight && fdx == nx1 && fdy == ny1)
					{
						mDirectionX = nx1;
						mDirectionY = ny1;
					}
					else
					{
						mSpeed = 0;
						mDirectionX = 0;
						mDirectionY = 0;
					}
				}
				else if (canGoStraight)
				{
					continue;
				}
				else if (canTurnLeft)
				{
					mDirectionX = nx0;
					mDirectionY = ny0;
				}
				else
				{
					mDirectionX = nx1;
					mDirectionY = ny1;
				}
			}
			
			
			
			
		}
		// Interpolates between the last cell and the next using mPosPar.
		float x = mLastPosX + mPosPar * mDirectionX;
		float y = mLastPosY + mPosPar * mDirectionY;
		
		float scale = 1.0f;
		transform.position = new Vector3(x * scale, y * scale);
		
		if (FollowLight != null)
		{
			FollowLight.transform.position = transform.position;
		}
	}
	
	/// <summary>
	/// Treats speed as energy: it returns the signed square root of m²v² + e + sign(e)·3e², divided
	/// by m. With v=0 and e=1, ke=4 and the result is 1. With v=1 and e=-1, ke=0, so the player
	/// stops.
	/// </summary>
	float AddEnergy (float v, float e)
	{
		float m = 2;
		float scale = 3;
		
		float ke = m * m * v * v + e + Mathf.Sign(e) * e * e * scale;
		return Mathf.Sqrt(Mathf.Abs(ke)) * Mathf.Sign(ke) / m;
	}
}
