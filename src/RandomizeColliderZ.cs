/*
 * Makes each object's z scale up to 1% larger at random and locks any attached rigidbody to moving
 * in the xy plane and rotating about z.
 */
using System;
using UnityEngine;

[AddComponentMenu("calnevio/RandomizeColliderZ")]
public class RandomizeColliderZ : MonoBehaviour
{
    void Awake()
	{
		Vector3 scale = transform.localScale;
		scale.z *= UnityEngine.Random.value * 0.01f + 1f;
		transform.localScale = scale;
		
		if (rigidbody!=null)
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	}
	
	void Start () 
	{
	}
	
	void Update () {
	
	}
}
