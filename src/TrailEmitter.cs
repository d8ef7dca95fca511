/*
 * Animates a pulsing figure that leaves a trail and gives off ghost particles. When the object
 * also has a MovingGameObject, it drops trail pieces at fixed spacing along the path it moved.
 * Each piece gets a random spin about z. Separately it spawns ghost particles at a fixed interval
 * as children. Both kinds get a TrailScript lifetime and a random height.
 */
using UnityEngine;

public class TrailEmitter : MonoBehaviour
{
	public GameObject TrailObject;
	public GameObject GhostParticle;
	public float ScaleGhost;
	public float Rate;
	
	Vector3 LastObjectPos;
	
	float Distance;
	float GenTime;
	float LastGenTime;
	
	// Use this for initialization
	void Start ()
	{
		LastObjectPos = transform.position;
		Distance = 0.3f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float sc = Mathf.Cos(Time.time * 7) + Mathf.Sin(Time.time * 7);
		float scale = ScaleGhost * (1.0f + 0.07f * sc);
		transform.localScale = new Vector3(scale, scale, scale);
		MovingGameObject mgo = GetComponent<MovingGameObject>();
		if (mgo != null)
		{
			if (TrailObject != null)
			{
				Vector3 n = transform.position - LastObjectPos;
				float length = n.magnitude;
				float speed = length / (Time.time - LastGenTime);
				
				
				// One piece is dropped for every 0.3 units moved. LastObjectPos only advances to
				// the last drop, so leftover distance carries over. A move of 0.7 drops pieces at
				// 0.3 and 0.6 and keeps 0.1.
				for (; Distance < length; length-= Distance)
				{
					
					
					Vector3 position = LastObjectPos + n.normalized * Distance;
					
					
					GameObject newTrail = (GameObject) Instantiate(TrailObject, position, Quaternion.AngleAxis(UnityEngine.Random.value * 360, new Vector3(0,0,1)));
					TrailScript script = newTrail.GetComponent<TrailScript>();
					
					script.YSize = 1.0f + UnityEngine.Random.value * 0.5f;
					script.InitTime = 1.2f;
					LastObjectPos = position;
					LastGenTime = Time.time;
					
				}
			}
		}
		
		if (this.GhostParticle != null)
		{
			GenTime += Time.deltaTime;
			
			
			// Rate is the time between ghosts; with Rate 0.1 and 0.25 s built up, two spawn and
			// 0.05 s carries over.
			while (Rate < GenTime)
			{
				Vector3 position = transform.position;
				Vector3 dir = new Vector3(0,0,1);
				dir.Normalize();
				Quaternion q = Quaternion.AngleAxis(UnityEngine.Random.value * 360, dir);
				GameObject newGhost = (GameObject) Instantiate(this.GhostParticle, position, q);
				TrailScript script = newGhost.GetComponent<TrailScript>();
				script.YSize = 1.0f + UnityEngine.Random.value;
				script.InitTime = 0.5f;
				
				
				// Parenting makes the ghosts follow the emitter as it moves.
				newGhost.transform.parent = transform;
				GenTime -= Rate;
			}
		}
		
	}
}
