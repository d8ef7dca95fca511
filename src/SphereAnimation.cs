using UnityEngine;

public class SphereAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		float sc = Mathf.Sin(Time.time * 10);
		// Pulses scale between 0.45 and 0.55 at 10 rad/s.
		float scale = 0.5f + 0.05f * sc;
		transform.localScale = new Vector3(scale, scale, scale);
		renderer.material.color = new Color(0.5f, 0.5f, 1.0f, 0.7f);
	}
}
