/*
 * Shows the current package's levels as numbered buttons, four by four per page, with the pages
 * laid side by side and a camera dragged between them by touch. Start clones a template button for
 * every level, captions each page with its size and puts the camera on the page of the last level
 * played. Each frame Update reads touches, lays the grid out again for the current screen size,
 * then drags the camera or snaps it to the nearest page while easing it down to y zero. A short
 * tap on a button loads the game at that level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelChooseSceneControl : MonoBehaviour
{
    /// <summary>
    /// Both are 4, so a page holds the 16 buttons that the loops below index by i/16.
    /// </summary>
    private const int Rows = 4;
    private const int Columns = 4;

    /// <summary>
    /// Spacing factor: neighbouring buttons sit 1.15 button widths or heights apart.
    /// </summary>
    private const float SizeMul = 1.15f;

    public LevelButton LevelButtonPrefab;
    public TextMesh SizeInfoText;
    public TextMesh PackTitle;

    /// <summary>
    /// Finger id of the followed touch, set to -1 on release; Update drags the camera while it is
    /// not -1 and snaps to a page otherwise.
    /// </summary>
    private int currentControlFinger;

    private PackageDesc currentPackage;
    /// <summary>
    /// World-space positions of the followed finger when it went down and most recently; their x
    /// difference drives the camera drag.
    /// </summary>
    private Vector2 startFingerPos;
    private Vector2 currentFingerPos;
    /// <summary>
    /// Start position and farthest travel, measured in screen pixels divided by Screen.width, so
    /// the tap test does not depend on resolution.
    /// </summary>
    private Vector2 normstartPos;
    private float maxNormDist;

    /// <summary>
    /// Template cloned for every level button; after cloning it is hidden, but its collider still
    /// supplies the sizes used for layout and hit testing.
    /// </summary>
    private LevelButton myButton;

    private List<LevelButton> levelButtons;
    private List<TextMesh> pageTitles;
    // Use this for initialization
    void Start () {
       // Activated before cloning so the copies start active; it is hidden again once all the
       // clones exist.
       myButton = (LevelButton)Instantiate(LevelButtonPrefab);
        myButton.gameObject.SetActive(true);
	levelButtons = new List<LevelButton>();
	pageTitles = new List<TextMesh>();


	currentPackage = PrettyMazeGlobal.Packages[PrettyMazeGlobal.CurrentPackage];

	ASGlobal.Instance.TrackScreen(PrettyMazeGlobal.GetCurrentLevelTrackingString());

	// One width-by-height caption per page, e.g. a 10 by 15 page shows "10x15".
	for(int i=0;i<currentPackage.pages.Count;i++)
	{
	    TextMesh m = (TextMesh)Instantiate(SizeInfoText);
	    int pw = currentPackage.pages[i].width;
	    int h=currentPackage.pages[i].height;
	    m.text = "" + pw + "x"+ h;
	    pageTitles.Add(m);
	    m.gameObject.SetActive(true);
	}

	// Button indices run across pages: i=21 is on page 1 and is labelled 22, and this index i
	// becomes CurrentLevel when the button is tapped.
	for(int i=0;i<16*currentPackage.pages.Count;i++)
	{
	    LevelButton m = (LevelButton)Instantiate(myButton);

	    int page = i/16;

	    Color PageColor = currentPackage.pages[page].color;
	    // The outline takes its page's colour, and the spline mesh is rebuilt so the new colour
	    // shows.
	    m.BorderSpline.outlineColor1 = PageColor;
	    m.BorderSpline.RefreshMesh();
	    TextMesh tmes =  m.GetComponentInChildren<TextMesh>();
	    tmes.text = "" + (i+1);

	    
	    levelButtons.Add(m);
	}

	
	
	PackTitle.text = currentPackage.name;


	myButton.gameObject.SetActive(false);


	UpdateButtonPositions();

	// The last level played for the current size is a global index, and -1 means none, so page 0
	// is used. Dividing by 16 gives its page, clamped to the last page: level 40 in a two-page
	// package gives page 2, clamped to 1.
	int cspage = PrettyMazeGlobal.GetLastLevelPlayedForSize(PrettyMazeGlobal.CurrentSizeID);
	if(cspage == -1)
	    cspage = 0;

	int newPage = cspage/16;
	if(newPage >= currentPackage.pages.Count)
	    newPage = currentPackage.pages.Count -1;

	
	// The screen has been setup. Move screen to current level
	
	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);
	
	// Button width, and a page height of four spaced buttons passed as GetPageDistance's page
	// width; UpdateButtonPositions and Update compute the same values, so all three agree on page
	// spacing.
	BoxCollider bc = myButton.GetComponent<BoxCollider>();
	float w = bc.size.x * bc.transform.lossyScale.x;
	float bh = w * SizeMul * Rows;

	float pageW= GetPageDistance(scrwidth, bh, w);

	Vector3 p = camera.transform.position;
	p.x = pageW*newPage;
	// The camera starts one screen height below zero, and Update eases it back up to y 0.
	p.y = -Mathf.Abs(Up.y - Bottom.y) * 1.0f;
	
	camera.transform.position = p;

	
    }

    /// <summary>
    /// Distance between page origins: the mean of page and screen width, minus 0.35 of a button
    /// width. Example: screen 10, page 4.6, button 1 gives (4.6+10)*0.5-0.35 = 6.95.
    /// </summary>
    public float GetPageDistance(float screenwidth, float pagewidth, float buttonwidth)
    {
	return (pagewidth + screenwidth)*0.5f-buttonwidth*0.35f;
    }

    // Update button positions. This is determind by screen size
    public void UpdateButtonPositions()
    {

	


	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);
	
	BoxCollider bc = myButton.GetComponent<BoxCollider>();
	float w = bc.size.x * bc.transform.lossyScale.x;
	float buttonh = bc.size.y * bc.transform.lossyScale.y;
	// bw and th are three spaced steps, the distance from the first to the last column or row
	// centre of a four-wide grid; halving them centres the grid on each page origin.
	float bw = w * SizeMul * 3;
	float bh = w * SizeMul * Rows;
	float th = buttonh * SizeMul * 3;

	// Size of a page
	float pageW= GetPageDistance(scrwidth, bh, w);


	for(int i=0;i<currentPackage.pages.Count;i++)
	{
	    TextMesh info = pageTitles[i];
	    Vector3 infopos = info.transform.position;

	    // Each caption sits 0.7 button widths left of its page's grid and 0.6 button heights above
	    // its top row, moved by pageW for each page.
	    infopos.x = -bw*0.5f - w * 0.7f + i*pageW;
	    infopos.y = th*0.5f + buttonh * 0.6f;
	    info.transform.position=infopos;
	}
	
	for(int i=0;i<16*currentPackage.pages.Count;i++)
	{
	    int page = i/16;
	    // id is the slot within the page: i=21 gives page 1, id 5, row 1, column 1, one spaced
	    // step right of and below the page's top-left slot.
	    int id = i - page*Columns*Rows;

	    int row = id/Rows;
	    int column = id%Rows;


	    

	    LevelButton m = levelButtons[i];

	    
	    
	    // Columns run rightward from -bw/2 plus the page offset, and rows run downward from th/2.
	    float scrollw = -bw*0.5f;
	    scrollw += page*pageW;
	    
	    m.transform.position = new Vector3(scrollw + w*SizeMul*column,th*0.5f-buttonh*SizeMul*row,0);
	    
	}
	
    }

    public void UpdateTouch()
    {
	// Only one finger is followed at a time: any new touch replaces it, and only that finger's
	// moves and release count.
	MyTouchState.MyTouch []ts = MyTouchState.touches;

		
	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);
	
	BoxCollider bc = myButton.GetComponent<BoxCollider>();
	// Button width as a fraction of screen width, so it can be compared with the normalised travel
	// in maxNormDist.
	float w = bc.size.x * bc.transform.lossyScale.x / scrwidth;

	foreach(MyTouchState.MyTouch t in ts)
	{
	    if(t.phase==TouchPhase.Began)
	    {
		currentControlFinger = t.fingerId;
		startFingerPos = Camera.main.ScreenToWorldPoint(t.position);
		currentFingerPos = startFingerPos;
				

		// Both axes are divided by Screen.width, so travel is counted in screen widths.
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
		// Any phase other than Began, Moved or Stationary ends the drag. It counts as a tap only
		// if the finger never strayed more than half a button width: a 1-unit button on a 10-unit
		// screen allows 5% of the screen width.
		currentControlFinger = -1;
		// Finger has released.
		if(w*0.5f > maxNormDist)
		{
		    // Check if in list
		    

		    if(Mathf.Abs(transform.position.y) < 10)
		    {
			// The hit test uses where the finger went down, not where it lifted, and runs only
			// while this object's y is within 10 units of zero.
			int ID = GetButtonID(startFingerPos);
			if(ID!=-1)
			{ // we now that the button has been clicked
			    // The button's global index becomes the current level before the game scene loads.
			    PrettyMazeGlobal.CurrentLevel = ID;
			    Application.LoadLevel("PureMazeGame");

			}
		    }
		    
		    
		}
		
		    
		}
		
	}

    }

    /// <summary>
    /// Returns the index of the first button whose collider-sized box, centred on the button,
    /// contains p in x and y; z is dropped by the Vector2 subtraction. Returns -1 when no button is
    /// hit.
    /// </summary>
    private int GetButtonID(Vector3 p)
    {
	
	BoxCollider bc = myButton.GetComponent<BoxCollider>();
	float w = bc.size.x * bc.transform.lossyScale.x;
	float h = bc.size.y * bc.transform.lossyScale.y;

	for(int i=0;i<16*currentPackage.pages.Count;i++)
	{
	    LevelButton m = levelButtons[i];

	    Vector2 dist = m.transform.position - p;

	    if(Mathf.Abs(dist.x) < w*0.5f && Mathf.Abs(dist.y) < h*0.5f)
	    {
		return i;
	    }

	}
	return -1;

    }

    // Update is called once per frame
    void Update () {
		// Touch runs before the layout pass, and the layout is recomputed every frame, so it
		// follows any change in screen size.
		UpdateTouch();
		UpdateButtonPositions();

	if(Input.GetKeyUp(KeyCode.Escape))
	    {
		// Escape goes back to the package chooser scene.
		Application.LoadLevel("ChoosePackage");
	    }

		
	
	Vector2 Bottom = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
	Vector2 Up = Camera.main.ViewportToWorldPoint(new Vector2(1,1));
	float scrwidth = Mathf.Abs(Bottom.x - Up.x);
	
		BoxCollider bc = myButton.GetComponent<BoxCollider>();
		float w = bc.size.x * bc.transform.lossyScale.x;
		float bh = w * SizeMul * Rows;

	// Size of a page
	float pageW= GetPageDistance(scrwidth, bh, w);

		
		
		Vector3 p = camera.transform.position;


	
	// While a finger is followed, each frame adds the gap between its start and latest world x,
	// moving the camera against the finger so the pages follow it.
	if(currentControlFinger != -1)
	    {
		p.x += startFingerPos.x - currentFingerPos.x;
	    }
	else
	    {
		// Otherwise the camera eases toward the nearest page, clamped to the first and last: with
		// pageW 6.95 and x 8, round(1.15) is 1, so the target is 6.95, and each frame closes
		// 4*deltaTime of the gap.
		float fx = Mathf.Round(p.x/pageW);
		fx = Mathf.Clamp(fx,0,currentPackage.pages.Count-1);

		float destX = fx*pageW;

		float d = (destX - p.x)*4*Time.deltaTime;

		p.x += d;

	    }
	// y fall


	float dt = Time.deltaTime;
	// Capping frame time at 0.1 s means the vertical ease closes at most 60% of the remaining y in
	// one frame, so a long frame cannot overshoot.
	if(dt > 0.1f)
	    dt = 0.1f;

	
	float dy =-p.y*6*dt;
	p.y += dy;

	camera.transform.position = p;
    }
}
