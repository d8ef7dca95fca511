using UnityEngine;

public class TargetCubeAnimation : MonoBehaviour
{
	const float MaxRot = 5;
	Vector3 rotSpeed = new Vector3();
	
	// Use this for initialization
	void Start ()
	{
	}
	
	/// <summary>
	/// Uniform random value centred on zero, in [-0.5, 0.5).
	/// </summary>
	static float CenRand ()
	{
		return -0.5f + UnityEngine.Random.value;
	}
	
	void FixedUpdate ()
	{
		// Random-walk spin: small random kicks each physics step, with the speed vector capped at
		// MaxRot.
		rotSpeed += new Vector3(CenRand(), CenRand(), CenRand()) * Time.deltaTime * 10;
		if (rotSpeed.magnitude > MaxRot)
		{
			rotSpeed = rotSpeed.normalized * MaxRot;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		float sc = Mathf.Cos(Time.time * 7);
		float scale = 0.6f + 0.05f * sc;
		transform.localScale = new Vector3(scale, scale, scale);
		// Uses the vector's length as the speed in degrees a second and its direction as the axis,
		// so the spin follows time and not the frame rate.
		Quaternion q = Quaternion.AngleAxis(rotSpeed.magnitude * Time.deltaTime, rotSpeed);
		transform.rotation = transform.rotation * q;
	}
}
