using UnityEngine;

public class MenuControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	    // On the main menu the back key quits the app.
	    if(Input.GetKeyUp(KeyCode.Escape))
	    {
		Application.Quit();
	    }
	}
}
