/*
 * Eases the camera's position and orthographic size toward targets using two SigmoidFunction
 * curves that Update advances by Time.deltaTime each frame. Every position is clamped to
 * LowerBounds and UpperBounds. SetTarget and SetOrthoSize restart a curve from the current value.
 * SetCameraSlowDownMode instead starts a decelerating glide that overrides the move curve while
 * timeToStop stays positive. Update also measures the camera speed that the glide later starts
 * from.
 */
using UnityEngine;

public class OrthoCameraControl : Singleton<OrthoCameraControl> {
	
	public const float MinOrthoSize = 85f;
	public const float MaxOrthoSize = 260f;
	public Vector2 ViewportLowerBounds;
	public Vector2 ViewportUpperBounds;
	public Vector3 LowerBounds;
	public Vector3 UpperBounds;

	/// <summary>
	/// Counts down during a glide; initTimeToStop holds the glide's total length.
	/// </summary>
	float timeToStop;
	float initTimeToStop;
	Vector3 initSlowDownPos;
	Vector3 lastCameraSpeed;
	Vector3 cameraInitSpeed;

	SigmoidFunction<Vector3> moveFunction;
	SigmoidFunction<float> orthoSizeFunction;
	bool centerTargetY;
	public bool CenterTargetY {
		get { return centerTargetY;}
		set { centerTargetY=value;}
	}
	bool centerTargetX;
	public bool CenterTargetX {
		get { return centerTargetX;}
		set { centerTargetX=value;}
	}
	float lastOrthoSize;

	float zeroSpeedTime;

	private void Awake() {

		orthoSizeFunction=new SigmoidFunction<float>( );
		moveFunction=new SigmoidFunction<Vector3>( );
		// Start and end are equal, so the camera holds still until a target is set.
		moveFunction.Set( transform.position,transform.position,0);
		orthoSizeFunction.Set( camera.orthographicSize,camera.orthographicSize,0);
	}

	public Vector3 GetTargetPos(){
		return moveFunction.GetEndValue();
	}

	public float GetTargetOrthoSize(){
		return orthoSizeFunction.GetEndValue();
	}

	public void SetOrthoSize(float size,float maxsizevel){
		size=Mathf.Clamp (size,MinOrthoSize,MaxOrthoSize);
		float difference=Mathf.Abs(size-camera.orthographicSize);
		float time=0;
		if (maxsizevel>0){
			// For example, going from size 100 to 200 at maxsizevel 50 takes 0.5*100/50 = 1 s. A
			// non-positive maxsizevel gives 0 s.
			time=0.5f*difference/maxsizevel;
		}
		orthoSizeFunction.Set(camera.orthographicSize,size,time);
	}

	public void SetCameraSlowDownMode(){
		// The glide length is speed/1000, capped at 0.5 s. A speed of 300 gives 0.3 s, and a speed
		// of 800 gives 0.5 s.
		float x=lastCameraSpeed.magnitude/1000;
		if (x>0.5f){
			x=0.5f;
		}
		timeToStop=x;
		initTimeToStop=x;
		initSlowDownPos=transform.position;
		cameraInitSpeed=lastCameraSpeed;
	}

	public Vector3 MoveToTargetBox(Vector3 t){
		Vector3 minCameraPos=ASHelper.Viewport2GamePlane( ViewportLowerBounds );
		Vector3 maxCameraPos=ASHelper.Viewport2GamePlane( ViewportUpperBounds );

		Vector3 p=ASHelper.Clamp3(t,minCameraPos,maxCameraPos);
		p.z=t.z;
		return p;
	}

	Vector3 CalculateTargetNotCentered(Vector3 t){
		Vector3 minCameraPos=ASHelper.Viewport2GamePlane( ViewportLowerBounds );
		Vector3 maxCameraPos=ASHelper.Viewport2GamePlane( ViewportUpperBounds );
		Vector3 currentTarget=Camera.main.transform.position;
		// Shifts the viewport box by the target's offset and clamps the current camera position
		// into it. The camera moves only as far as the box requires, and not at all if it is
		// already inside.
		minCameraPos=minCameraPos-currentTarget+t;
		maxCameraPos=maxCameraPos-currentTarget+t;
		Vector3 p=ASHelper.Clamp3( currentTarget ,minCameraPos,maxCameraPos);
		p.z=currentTarget.z;
		return p;
	}

	public void SetTarget(Vector3 t,bool centertarget, float desiredvelocity,float mintime,float maxtime,bool usercontrolallowed){
		t=RestrictToBounds(t);
		timeToStop=0;
		if (!centertarget){
			t=CalculateTargetNotCentered(t);
		}
		Vector3 separation=t-transform.position;
		t=transform.position+separation;
		float timeneeded=0;
		if (desiredvelocity>0){
			// For example, a distance of 400 at velocity 200 gives 0.5*400/200 = 1 s, which is
			// then clamped to [mintime, maxtime].
			timeneeded=0.5f*separation.magnitude/desiredvelocity;
		}
		timeneeded=Mathf.Clamp(timeneeded,mintime,maxtime);
		moveFunction.Set(transform.position,t,timeneeded);
	}

	private Vector3 RestrictToBounds(Vector3 p){
		for (int i=0;i<3;++i){
			p[i]=Mathf.Clamp(p[i],LowerBounds[i],UpperBounds[i]);
		}
		return p;
	}

	// Update is called once per frame
	private void Update () {
		Vector3 oldpos=transform.position;
		if (timeToStop>0){
			timeToStop-=Time.deltaTime;
			float t=initTimeToStop-timeToStop;
			// Velocity falls linearly from cameraInitSpeed to zero at initTimeToStop, so the glide
			// covers speed*T/2. At 300 units/s for 0.3 s, that is 45 units.
			transform.position=RestrictToBounds(initSlowDownPos+cameraInitSpeed*(t-t*t/(2*initTimeToStop))); 
			moveFunction.Set(transform.position,transform.position,0); //we need this for the values to be continuous
		} else {
			Vector3 newpos=moveFunction.GetValue( Time.deltaTime);
			newpos.z=transform.position.z; //do not change z
			transform.position=RestrictToBounds(newpos);
		}

		// A zero deltaTime, as when paused, skips the speed division and also freezes the size
		// curve.
		if (Time.deltaTime>0){
			Vector3 cameraspeed=(transform.position-oldpos)/Time.deltaTime;
			//a nearly zero speed replaces the last speed only once it has lasted a short while
			if (cameraspeed.magnitude<0.01f){
				zeroSpeedTime+=Time.deltaTime;
				// At 60 fps this is roughly the seventh still frame.
				if (zeroSpeedTime>0.1f){
					lastCameraSpeed=cameraspeed;
				}
			} else {
				zeroSpeedTime=0;
				lastCameraSpeed=cameraspeed;
			}
			camera.orthographicSize=orthoSizeFunction.GetValue(Time.deltaTime);	

		}
	}
}
