/*
 * Estimates how fast the parent object moves and plays a walk or run animation to match. Each
 * frame it smooths both the frame time and the distance moved, then sets the playback speed. It
 * switches clips only when a threshold is crossed.
 */
using UnityEngine;

public class RatAnimationControl : MonoBehaviour
{
	Vector3 lastpos;
	Vector3 speed;
	
	float TotalTime;
	float TotalDistance;

	int state = 0;
	// Use this for initialization
	void Start ()
	{
		lastpos = transform.parent.position;
		state = 1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Halves the old value each frame, so older frames fade out fast.
		TotalTime = TotalTime * 0.5f + Time.deltaTime * 0.5f;
		TotalDistance = TotalDistance * 0.5f + (transform.parent.position - lastpos).magnitude * 0.5f;
		lastpos = transform.parent.position;
		float f = TotalDistance / TotalTime;
		// Divides by the parent's scale, so the speed is measured in body lengths per second.
		f /= transform.parent.localScale.x;
		animation["walk"].speed = f * 0.5f;
		animation["run"].speed = f * 0.2f;
		
		
		// Runs above 5.5 and walks below 4.0; between the two the current clip is kept, so small
		// changes don't cause flicker.
		if (f > 5.5)
		{
			if (state != 2)
			{
				state = 2;
				
				animation.CrossFade("run", 0.2f);
			}
		}
		else if (f < 4.0f)
		{
			if (state != 1)
			{
				state = 1;
				animation.CrossFade("walk", 0.2f);
			}
		}
	}
}
