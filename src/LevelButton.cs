using UnityEngine;

/// <summary>
/// Holds a level button's border spline and its tick mark object.
/// </summary>
public class LevelButton : MonoBehaviour {
    public RageSpline BorderSpline;
    public GameObject TickMark;

    // Use this for initialization
    void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	
	}
}
