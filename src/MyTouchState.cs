/*
 * Rebuilds a static touches array every frame. On iPhone and Android it copies Input.touches;
 * elsewhere the left mouse button is simulated as a single touch. Readers see only the current
 * frame's snapshot.
 */
using UnityEngine;

public class MyTouchState : MonoBehaviour 
{
	public static MyTouch[] touches = new MyTouch[0];

	public struct MyTouch
	{
		public readonly int fingerId;
		public readonly Vector3 position;
		public readonly TouchPhase phase;

		public MyTouch(Touch t)
		{
			fingerId = t.fingerId;
			position = t.position;
			phase = t.phase;
		}

		public MyTouch(int _fingerid, Vector3 _position, TouchPhase _phase)
		{
			fingerId = _fingerid;
			position = _position;
			phase = _phase;
		}
	}

	static int mSimFingerID = 0;

	void Awake()
	{
		touches = new MyTouch[0];
		mSimFingerID = 0;
	}

	void Update () 
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Each mouse press gets a new finger id, so consumers treat it as a separate
				// touch; the Moved and Ended events reuse that id.
				mSimFingerID++;
				MyTouch t = new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Began);
				touches = new MyTouch[1];
				touches[0] = t;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				MyTouch t = new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Ended);
				touches = new MyTouch[1];
				touches[0] = t;
			}
			else if (Input.GetMouseButton(0)) // dragging
			{
				MyTouch t = new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Moved);
				touches = new MyTouch[1];
				touches[0] = t;
			}
			else
			{
				// With no button held there are no touches at all, rather than a leftover one from
				// the last frame.
				touches = new MyTouch[0];
			}
		}
		else
		{
			touches = new MyTouch[Input.touches.Length];
			for (int i=0;i<touches.Length;i++)
			{
				touches[i] = new MyTouch(Input.touches[i]);
			}
		}
	}
}
