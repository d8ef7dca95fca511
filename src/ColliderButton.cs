/*
 * Keeps a box-collider GUI element pinned to a corner, edge or center of the camera view, and
 * records taps that both start and end on it. Awake and Start build the start and update delegates
 * through UpdateActions. Start runs the start delegate once, and Update runs the update delegate
 * each frame unless it is NoAction, then scans touches. Alignment scales the object to the view
 * height and offsets it by the collider's extent. A tap sets wasClicked, which GetClicked returns
 * and clears, so each click is read once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

[RequireComponent( typeof( BoxCollider ) )]
[AddComponentMenu("calnevio/ColliderButton")]
[ExecuteInEditMode]
public class ColliderButton : MonoBehaviour
{
    public bool NoAligning;
    public BoxCollider Boundaries;
    public HorizontalAlignType HorizontalAlign;

    public enum HorizontalAlignType
    {
		Left,
		Right,
		Center
	}

    public VerticalAlignType VerticalAlign;

    public enum VerticalAlignType
    {
		Top,
		Bottom,
		Center
	}

    public Vector2 mExtraOffset = new Vector2( 0, 0 );

    /// <summary>
    /// Finger whose touch began on this collider; -1 means none, so only that finger's release can
    /// count as a click.
    /// </summary>
    int lastHitFingerID = -1;

    [SerializeField]
    bool _startOnly;
    public bool StartOnly
    {
        get { return _startOnly; }
        set
        {
            //if setting is not changed, nothing to do
            if ( _startOnly == value )
                return;
            
            _startOnly = value;
            // Rebuilds the delegates so a change made at runtime takes effect on the next Update.
            UpdateActions();
        }
    }

    /// <summary>
    /// Set by a qualifying release in ClickStateUpdate and cleared only when read by GetClicked.
    /// </summary>
    bool wasClicked = false;

    public void NoAction()
    {
    }

    public void Awake()
    {
        // The delegates are public fields, so ones assigned elsewhere are kept and only missing
        // ones trigger a rebuild.
        if ( UpdateAction == null || StartAction == null )
            UpdateActions();

        gameObject.layer = LayerMask.NameToLayer( "ApeRageGUI" );

        _mainCamera = Singleton<ApeRageCamera>.Instance.camera;

        Boundaries = GetComponent<BoxCollider>();

        if ( Boundaries == null )
            return;

        Boundaries.enabled = true;
        Boundaries.isTrigger = true;
    }

    public void Update()
    {
        if ( UpdateAction == null )
            UpdateActions();

        // Comparing against the NoAction delegate skips the call when StartOnly has disabled
        // per-frame alignment.
        if ( UpdateAction != NoAction )
            UpdateAction();

        ClickStateUpdate();
    }

    public void Start()
    {
        // Clears any click or touch tracking left over from before Start.
        wasClicked = false;
        lastHitFingerID = -1;

        if ( StartAction == null )
            UpdateActions();

        if ( StartAction == NoAction )
            return;

        StartAction();
    }

    public void UpdateActions()
    {
        // Start always aligns once; only the per-frame alignment depends on _startOnly.
        StartAction = DoAlignToCanvas;

        if ( _startOnly )
            UpdateAction = NoAction;
        else
            UpdateAction = DoAlignToCanvas;
    }

    bool GetCamera()
    {
        // A destroyed camera also tests false here, so the reference is fetched again.
        if ( !_mainCamera )
            _mainCamera = Singleton<ApeRageCamera>.Instance.camera;
        return ( _mainCamera != null );
    }

    public void DoAlignToCanvas()
    {
        if ( !GetCamera() )
        {
            return;
        }

        // fix/avoid errors when size reported as 0
        if ( _mainCamera.orthographic )
            if ( Mathfx.Approximately( _mainCamera.orthographicSize, 0 ) )
                return;

        if ( NoAligning )
            return;

        var v = GetGameViewSize();
        var bottomLeft = _mainCamera.ScreenToWorldPoint( new Vector3( 0f, 0f, _mainCamera.nearClipPlane ) );
        // Screen corners mapped to world space give the visible area's edges used by every
        // alignment case below.
        var topRight = _mainCamera.ScreenToWorldPoint( new Vector3( v.x, v.y, _mainCamera.farClipPlane ) );

        // For example, a view 10 world units high gives 0.025, so 400 local units span the full
        // view height.
        float sizeConstant = Mathf.Abs( (bottomLeft - topRight).y ) / 400f;

        transform.localScale = new Vector3( sizeConstant, sizeConstant, transform.localScale.z );

        if ( Boundaries == null )
            return;

        switch ( HorizontalAlign )
        {
            case HorizontalAlignType.Left:
                // Puts the collider's left edge on the view's left edge, e.g. edge -5, scale
                // 0.025, center 0 and width 40 give -5 + 0.025 * 20 = -4.5.
                _offsetX = bottomLeft.x + transform.lossyScale.x * ( -Boundaries.center.x + Boundaries.size.x / 2f );
                break;

            case HorizontalAlignType.Right:
                // Mirrors the left case, putting the collider's right edge on the view's right
                // edge.
                _offsetX = topRight.x + transform.lossyScale.x * ( -Boundaries.center.x - Boundaries.size.x / 2f );
                break;

            case HorizontalAlignType.Center:
                // Centers the collider itself, not the transform, by cancelling the scaled
                // collider center.
                _offsetX = ( topRight.x + bottomLeft.x ) / 2f + transform.lossyScale.x * ( -Boundaries.center.x );
                break;
        }

        switch ( VerticalAlign )
        {
            case VerticalAlignType.Bottom:
                _offsetY = bottomLeft.y + transform.lossyScale.x * ( -Boundaries.center.y + Boundaries.size.y / 2f );
                break;

            case VerticalAlignType.Top:
                _offsetY = topRight.y + transform.lossyScale.x * ( -Boundaries.center.y - Boundaries.size.y / 2f );
                break;

            case VerticalAlignType.Center:
                _offsetY = ( topRight.y + bottomLeft.y ) / 2f + transform.lossyScale.x * ( -Boundaries.center.y );
                break;
        }

        // Scaling the extra offset by sizeConstant keeps it a fixed fraction of the view height at
        // any resolution.
        transform.position = new Vector3( _offsetX + sizeConstant * mExtraOffset.x, _offsetY + sizeConstant * mExtraOffset.y, transform.position.z );
    }

    float _offsetX;
    float _offsetY;

    Camera _mainCamera;
    Type _gameView;

    public Action UpdateAction = null;
    public Action StartAction = null;

    /// <summary>
    /// Gets GameView size from UnityEditor
    /// </summary>
    /// <returns>Vector2 with width and height of GameView</returns>
    public Vector2 GetGameViewSize()
    {
        //if not in UnityEditor, then return Screen size
        if ( !Application.isEditor )
            return new Vector2( Screen.width, Screen.height );

        // The reflected type is cached, so the name lookup happens once.
        if ( _gameView == null )
            _gameView = Type.GetType( "UnityEditor.GameView,UnityEditor" );

        // A zero size makes topRight the same screen point as bottomLeft, so the view height
        // becomes 0 and the object's scale is set to 0.
        if ( _gameView == null )
            return Vector2.zero;

        MethodInfo GetSizeOfMainGameView = _gameView.GetMethod( "GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static );
        object res = GetSizeOfMainGameView.Invoke( null, null );

        if ( res == null )
            return Vector2.zero;

        return (Vector2)res;
    }

    /// <summary>
    /// Returns at the first clicked button, so buttons after it keep their flags for a later read.
    /// </summary>
    public static bool GetClicked( List<ColliderButton> l )
    {
        foreach ( var l1 in l )
        {
            if ( l1.GetClicked() )
                return true;
        }
        return false;
    }

    public bool GetClicked()
    {
        // Read and clear: a second call without a new tap returns false.
        var tmp = wasClicked;
        wasClicked = false;
        return tmp;
    }

    /// <summary>
    /// Tests against Camera.main, not the cached alignment camera, within 1000 units along the ray.
    /// </summary>
    bool Hit( Vector3 mpos )
    {
        //Create a RaycastHit struct to store information about what our raycast hits
        RaycastHit hit = new RaycastHit();

        //Create a ray by converting the mouse position to world space.
        Ray ray = Camera.main.ScreenPointToRay( mpos );

        //Check if our raycast hits the collider attached to this gameobject.
        //If so, run any actions listed within the curly braces.
        if ( !this.collider.Raycast( ray, out hit, 1000f ) )
            return false;
        
        return true;
    }

    void ClickStateUpdate()
    {
        foreach ( var touch in MyTouchState.touches )
        {
            if ( touch.phase == TouchPhase.Began )
            {
                if ( Hit( touch.position ) )
                {
                    lastHitFingerID = touch.fingerId;
                }
            }
            else if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
            {
                // A release counts only for the finger that began on this collider, and only if it
                // is still over it.
                if ( lastHitFingerID == touch.fingerId )
                {
                    if ( Hit( touch.position ) )
                    {
                        if ( !wasClicked )
                            wasClicked = true;
                    }
                    // Cleared whenever that finger lifts, even off the button, so dragging off
                    // cancels the click.
                    lastHitFingerID = -1;
                }
            }
        }
    }
}
