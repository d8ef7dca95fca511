/*
 * Lists every package as a vertical column of buttons and loads the level chooser for the one
 * tapped. Start clones the button template for each package, fills in its name, description and
 * done-out-of-total text, and stacks the clones downward. Update follows one finger and, when it
 * lifts, hit-tests the lift point against the buttons by height alone. Escape quits, and the rate
 * button calls RateIt.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackageChooserControl : MonoBehaviour {

    private const float SizeMul = 1.2f;

    public GameObject PackageButton;

    public ColliderButton RateButton;

    private int currentControlFinger;

    private Vector2 startFingerPos;
    private Vector2 currentFingerPos;
    private Vector2 normstartPos;
    private float maxNormDist;

    private float ButtonHeight;

    private List<PackageButton> buttons;


    void Start () {

	int i=0;
	BoxCollider bc = PackageButton.GetComponent<BoxCollider>();
	// World height of one button: the stacking step and, halved, the tap tolerance.
	ButtonHeight = bc.size.y * bc.transform.lossyScale.y ;
	float th = ButtonHeight * PrettyMazeGlobal.Packages.Count;

	buttons = new List<PackageButton>();
	int tdone=0;
	foreach(PackageDesc ps in (PrettyMazeGlobal.Packages))
	{
	    GameObject go = (GameObject)Instantiate(PackageButton);
	    PackageButton pb = go.GetComponent<PackageButton>();
	    buttons.Add(pb);
	    

	    

	    

	    
	    go.SetActive(true);

	    pb.Name.text = ps.name;
	    pb.Description.text = ps.desc;

	    int done = 0;
	    
	    pb.Done.text = "" + done + "/"+  ps.GetLevelCount();
	    tdone += done;

	    
	    Vector3 p = go.transform.position;
	    // Buttons go downward from th/2 one height apart: three packages of height 2 sit at y 3, 1
	    // and -1.
	    p.y = th*0.5f - ButtonHeight * (i);
	    go.transform.position=p;

	    i++;
	}

	// The rate button shows only when the summed done count is above 20.
	RateButton.gameObject.SetActive(tdone>20);
	


	
	UpdateButtonPositions();
    }
    // Finds what size was clicked.
    private int GetButtonID(Vector3 p)
    {
	// Compares y only; the first button within half a height of p wins, and -1 means none.
	for(int i=0;i<buttons.Count;i++)
	{
	    PackageButton c = buttons[i];
	    float d = Mathf.Abs(c.transform.position.y - p.y);
	    if(d < ButtonHeight*0.5f)
	    {
		return i;
	    }
	}
	return -1;
    }

public void UpdateButtonPositions()
    {
	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);
	
    }

    

public void UpdateTouch()
    {
	MyTouchState.MyTouch []ts = MyTouchState.touches;

		
	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);

	foreach(MyTouchState.MyTouch t in ts)
	{
	    if(t.phase==TouchPhase.Began)
	    {
		// A new touch becomes the followed finger; its moves are recorded, but only its release
		// selects anything here.
		currentControlFinger = t.fingerId;
		startFingerPos = Camera.main.ScreenToWorldPoint(t.position);
		currentFingerPos = startFingerPos;
				

		normstartPos = t.position/Screen.width;
		maxNormDist = 0;
	    }
	    else if(t.phase==TouchPhase.Moved ||t.phase==TouchPhase.Stationary)
	    {
		if(t.fingerId == currentControlFinger)
		{

		    currentFingerPos = Camera.main.ScreenToWorldPoint(t.position);
		    Vector2 stmp=t.position/Screen.width;
		    
		    float md = Vector2.Distance(stmp,normstartPos);
		    maxNormDist = Mathf.Max(md,maxNormDist);
		}
	    }
	    else 
	    if(t.fingerId == currentControlFinger)
	    {
		// Any release of the followed finger selects the button under the lift point, with no
		// travel limit, so a drag that ends on a button also selects it.
		currentControlFinger = -1;
		// Finger has released.
		
		    // Check if in list
			{
			    int ID = GetButtonID(Camera.main.ScreenToWorldPoint(t.position));
			    if(ID!=-1)
			    { // we now that the button has been clicked
				// The package's list index is stored before the level chooser scene loads.
				PrettyMazeGlobal.CurrentPackage = ID;
				Application.LoadLevel("ChooseInfinitLevel");

			    }
			}

			    
		
		
	    }
	}

    }
    void Update () {
	UpdateTouch();

	if(Input.GetKeyUp(KeyCode.Escape))
	    {
		Application.Quit();
	    }

	if(RateButton.GetClicked())
	    {
		ASGlobal.Instance.RateIt();
	    }
    }
}
