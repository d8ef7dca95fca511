/*
 * Shrinks an object's x scale from 1 to 0 over InitTime, holding its height at YSize, then
 * destroys it. StartTime shortens the remaining life.
 */
using UnityEngine;

using System.Linq;

public class TrailScript : MonoBehaviour
{
	public float InitTime;
	public float StartTime;
	public float YSize;
	float TimeLeft;
	
	// Use this for initialization
	void Start ()
	{
		TimeLeft = this.InitTime - StartTime;
		// Starts at zero scale, so nothing shows before the first Update.
		transform.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		TimeLeft -= Time.deltaTime;
		if (TimeLeft < 0)
		{
			Destroy(gameObject);
		}
		else
		{
			// The width stays 1 for the first 30% of the life, then falls off squared; at 65% it
			// is 0.25.
			float time = (InitTime - TimeLeft) / InitTime;
			float s = Mathf.Clamp01((1.0f - time) / 0.7f);
			time = Mathf.Min(1.0f, s);
			time = time * time;
			transform.localScale = new Vector3(time, this.YSize, 0.1f);
		}
	}
}
