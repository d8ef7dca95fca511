using UnityEngine;

/// <summary>
/// Data for one level-select button; LevelID and Used are hidden from the Inspector.
/// </summary>
public class InfinitLevelButton : MonoBehaviour
{
    public RageSpline BorderSpline;
    public TextMesh Text;
    public GameObject DoneTick;

    [HideInInspector]
    public int LevelID;

    [HideInInspector]
    public bool Used;
  
    // Use this for initialization
    void Start()
    {
       
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }
}
