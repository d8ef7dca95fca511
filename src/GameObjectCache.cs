/*
 * Object pool: Awake creates CreateCount inactive copies of Prefab under this object.
 * GetGameObject pops one and detaches it but leaves it inactive, so callers must activate it.
 * ReturnGameObject reparents the object, deactivates it and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("calnevio/GameObjectCache")]
public class GameObjectCache : MonoBehaviour {

	public GameObject Prefab;
	public int CreateCount;

	Stack<GameObject> stack;

	public GameObject GetGameObject() {
		GameObject go = stack.Pop();
		go.transform.parent = null;
		return go;
	}

	public void ReturnGameObject(GameObject go) {
		go.transform.parent = transform;
		go.SetActive(false);
		stack.Push(go);
	}

	void Awake() {
		stack = new Stack<GameObject>();
		for (int i=0;i<CreateCount;i++) {
			GameObject go = (GameObject)GameObject.Instantiate(Prefab);
			go.transform.parent = transform;
			stack.Push(go);
			go.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
