using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones each listed prefab during Awake; the clones get no parent.
/// </summary>
public class AwakeInstantiator : MonoBehaviour {

	public List<GameObject> ToBeInstantiated;

	// Use this for initialization
	void Awake () {
		foreach (GameObject g in ToBeInstantiated) {
			GameObject.Instantiate(g);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
