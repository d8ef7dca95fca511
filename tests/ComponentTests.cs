/*
 * Tests game components in small scenes built on StandIn.Engine. Each test resets what it relies
 * on, builds objects and sets their fields inside a scene builder, then advances time with Frames
 * at 1/30 s and asserts on transforms, camera values, touches and printed output. Printed captures
 * Console output, which is where sounds, clock readings and platform calls show up, and All lists
 * live components. The engine, MyTouchState.touches, ApeTimer's clocks and ASGlobal's instance are
 * static, and xUnit runs the tests of one class one after another, which this shared state needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A piece on the maze grid whose speed a test sets.</summary>
public class Runner : MovingGameObject
{
    /// <summary>
    /// Gives the piece a speed directly, so the maze-camera test can watch the camera follow it for
    /// 150 frames.
    /// </summary>
    public void Move(float speed)
    {
        mSpeed = speed;
    }
}

/// <summary>Jobs 8-12: components on the engine stand-in, attached as a scene attaches them.</summary>
public class ComponentTests
{
    /// <summary>
    /// Time per frame for Frames: 30 frames are one second, so 150 frames are 5 s, and the coasting
    /// test divides a one-frame move by this to get a speed.
    /// </summary>
    const float Dt = 1f / 30f;

    /// <summary>Builds a scene: its objects get their Awake calls after the builder set their fields.</summary>
    static void Scene(Action build)
    {
        // The engine is static, so objects left by an earlier test are cleared first; "test" is
        // also the name Application.LoadLevel reloads in the helpers test.
        Engine.Reset();
        Engine.RegisterScene("test", build);
        Engine.LoadScene("test");
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame(Dt);
    }

    /// <summary>What the action printed to standard output.</summary>
    internal static string Printed(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(output);
        // Output is restored in finally, so an exception inside the action cannot leave Console
        // redirected for later tests; the helpers test runs Assert.Throws inside it.
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return output.ToString();
    }

    static T[] All<T>() where T : Object
    {
        // The cast to T[] holds because FindObjectsOfType creates its array with the requested
        // element type. Only components on objects active in the hierarchy are found, so templates
        // under an inactive holder and inactive pooled objects are left out.
        return (T[])Object.FindObjectsOfType(typeof(T));
    }

    static Camera MainCamera(bool orthographic)
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        cam.orthographic = orthographic;
        // The MainCamera tag is what Camera.main finds; the maze test reads the camera back
        // through it.
        cam.gameObject.tag = "MainCamera";
        // Ten units in front of the z = 0 game plane; World2Viewport reports that distance as z =
        // 10.
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static ColliderButton Button(ColliderButton.HorizontalAlignType h, ColliderButton.VerticalAlignType v, Vector2 offset)
    {
        GameObject go = new GameObject("Button");
        // The collider is 120 x 40 in GUI units and is added before the button; at a scale of
        // 0.025 it becomes 3 x 1 world units.
        go.AddComponent<BoxCollider>().size = new Vector3(120, 40, 1);
        ColliderButton b = go.AddComponent<ColliderButton>();
        b.HorizontalAlign = h;
        b.VerticalAlign = v;
        // The extra offset is in GUI units too: (20, -40) moves the centre button by (0.5, -1)
        // world units at a scale of 0.025.
        b.mExtraOffset = offset;
        return b;
    }

    static void Drag(Vector3 from, Vector3 to)
    {
        // Press at from and hold for two frames (began, then moved), move to the target for one
        // frame, then release there for one. A tap is a drag to the same point, four frames in
        // all.
        Engine.SetMouse(from, true);
        Frames(2);
        Engine.SetMouse(to, true);
        Frames(1);
        Engine.SetMouse(to, false);
        Frames(1);
    }

    [Fact]
    public void ButtonAnchorsToItsEdgeAndCountsOneClickForATapOnIt()
    {
        ColliderButton corner = null, centre = null, topLeft = null;
        Scene(() =>
        {
            new GameObject("Touch").AddComponent<MyTouchState>();
            MainCamera(true).gameObject.AddComponent<ApeRageCamera>();
            corner = Button(ColliderButton.HorizontalAlignType.Right, ColliderButton.VerticalAlignType.Bottom, Vector2.zero);
            centre = Button(ColliderButton.HorizontalAlignType.Center, ColliderButton.VerticalAlignType.Center, new Vector2(20, -40));
            topLeft = Button(ColliderButton.HorizontalAlignType.Left, ColliderButton.VerticalAlignType.Top, Vector2.zero);
            topLeft.StartOnly = true;
        });
        Frames(1);
        // 10 world units of view height over 400 gives a scale of 0.025: the 120 x 40 box is 3 x 1.
        Assert.Equal(0.025f, corner.transform.localScale.x, 5);
        // The view is 6 x 10 on a 480 x 800 screen, as the conversions in the sigmoid test show,
        // so x runs from -3 to 3 and y from -5 to 5. The corner button sits at 3 - 1.5 = 1.5 and
        // -5 + 0.5 = -4.5, the top-left one at -1.5 and 4.5, and the centre one at its offset, 0.5
        // and -1.
        Assert.Equal(1.5f, corner.transform.position.x, 4);
        Assert.Equal(-4.5f, corner.transform.position.y, 4);
        Assert.Equal(0.5f, centre.transform.position.x, 4);
        Assert.Equal(-1.0f, centre.transform.position.y, 4);
        Assert.Equal(-1.5f, topLeft.transform.position.x, 4);
        Assert.Equal(4.5f, topLeft.transform.position.y, 4);
        Assert.Equal(LayerMask.NameToLayer("ApeRageGUI"), corner.gameObject.layer);

        // Screen (360, 40) is world (-3 + 360 / 480 × 6, -5 + 40 / 800 × 10) = (1.5, -4.5), the
        // centre of the corner button.
        Vector3 onCorner = new Vector3(360, 40, 0);
        Drag(onCorner, onCorner);
        // Reading a click clears it, so a second read of the same tap gives false.
        Assert.True(corner.GetClicked());
        Assert.False(corner.GetClicked());
        Assert.False(centre.GetClicked());
        // Both the press and the release must be on the button: (100, 700) is world (-1.75, 3.75),
        // outside every button, so dragging off the button or onto it counts nothing.
        Drag(onCorner, new Vector3(100, 700, 0));
        Assert.False(corner.GetClicked());
        Drag(new Vector3(100, 700, 0), onCorner);
        Assert.False(corner.GetClicked());
        // (250, 330) and (230, 325) are world (0.125, -0.875) and (-0.125, -0.9375), both inside
        // the centre button's box from -1 to 2 in x and -1.5 to -0.5 in y. A short slide within
        // the button still counts as a click on one of the list.
        Drag(new Vector3(250, 330, 0), new Vector3(230, 325, 0));
        Assert.True(ColliderButton.GetClicked(new List<ColliderButton> { corner, centre, topLeft }));
        // A button that aligns only at its start still counts its clicks.
        Drag(new Vector3(120, 760, 0), new Vector3(120, 760, 0));
        Assert.True(topLeft.GetClicked());
    }

    [Fact]
    public void TouchStateReadsTheMouseOnDesktopAndTouchesOnPhones()
    {
        Scene(() => new GameObject("Touch").AddComponent<MyTouchState>());
        // Holding the mouse reports Began in the first frame and Moved in the next, even without
        // motion.
        Engine.SetMouse(new Vector3(5, 6, 0), true);
        Frames(1);
        MyTouchState.MyTouch began = MyTouchState.touches.Single();
        Assert.Equal(TouchPhase.Began, began.phase);
        Frames(1);
        Assert.Equal(TouchPhase.Moved, MyTouchState.touches.Single().phase);
        // On release the touch is reported once more as Ended, at the release position and with
        // the same finger id, and it is gone the frame after.
        Engine.SetMouse(new Vector3(7, 8, 0), false);
        Frames(1);
        MyTouchState.MyTouch ended = MyTouchState.touches.Single();
        Assert.Equal(TouchPhase.Ended, ended.phase);
        Assert.Equal(began.fingerId, ended.fingerId);
        Assert.Equal(7, ended.position.x);
        Frames(1);
        Assert.Empty(MyTouchState.touches);
        // Each new press takes the next finger id.
        Engine.SetMouse(new Vector3(5, 6, 0), true);
        Frames(1);
        Assert.Equal(began.fingerId + 1, MyTouchState.touches.Single().fingerId);

        // On Android the touches come from the engine's touch list as given, in order and with
        // their own ids and phases.
        Engine.Platform = RuntimePlatform.Android;
        Engine.SetTouches(new Touch { fingerId = 4, position = new Vector2(1, 2), phase = TouchPhase.Stationary },
            new Touch { fingerId = 9, position = new Vector2(3, 4), phase = TouchPhase.Began });
        Frames(1);
        Assert.Equal(new[] { 4, 9 }, MyTouchState.touches.Select(t => t.fingerId));
        Assert.Equal(TouchPhase.Began, MyTouchState.touches[1].phase);
    }

    [Fact]
    public void OrthoCameraEasesToItsTargetInsideBoundsClampsZoomAndCoasts()
    {
        OrthoCameraControl control = null;
        Scene(() =>
        {
            Camera cam = MainCamera(true);
            cam.orthographicSize = 100;
            control = cam.gameObject.AddComponent<OrthoCameraControl>();
            control.LowerBounds = new Vector3(-50, -50, -100);
            control.UpperBounds = new Vector3(50, 50, 100);
        });
        Assert.Same(control, OrthoCameraControl.Instance);
        Camera camera = control.camera;
        // The target is clamped to the bounds when it is set: x 200 becomes 50 before any frame
        // runs.
        control.SetTarget(new Vector3(200, 10, -10), true, 100, 0.1f, 2, true);
        Assert.Equal(new Vector3(50, 10, -10), control.GetTargetPos());
        Frames(2);
        // After two frames the camera has moved only part of the way from 0 towards 50; after 32
        // frames it sits exactly on the target.
        Assert.InRange(camera.transform.position.x, 0.1f, 25f);
        Frames(30);
        Assert.Equal(new Vector3(50, 10, -10), camera.transform.position);

        // A size above the limit is clamped to MaxOrthoSize, which the later check shows is 260,
        // and the size eases over several frames.
        control.SetOrthoSize(1000, 100);
        Assert.Equal(OrthoCameraControl.MaxOrthoSize, control.GetTargetOrthoSize());
        Frames(3);
        Assert.InRange(camera.orthographicSize, 100.1f, 259.9f);
        Frames(30);
        Assert.Equal(260, camera.orthographicSize);
        // A size of 1 is raised to 85, and a time of 0 applies it within one frame.
        control.SetOrthoSize(1, 0);
        Frames(1);
        Assert.Equal(85, camera.orthographicSize);

        // Coasting: a fling at speed v stops after v/1000 seconds, having gone v*T/2.
        control.SetTarget(new Vector3(-50, 10, -10), true, 100, 0.1f, 2, true);
        Frames(2);
        float x0 = camera.transform.position.x;
        Frames(1);
        // Speed is the x change over one frame divided by 1/30 s. For example, v = -300 stops
        // after 0.3 s (9 frames) having moved -45, and the 30 frames cover any speed up to 1000.
        float v = (camera.transform.position.x - x0) / Dt;
        control.SetCameraSlowDownMode();
        float start = camera.transform.position.x;
        Frames(30);
        float t = Math.Abs(v) / 1000;
        // Precision 0 compares both values rounded to whole units.
        Assert.Equal(v * t / 2, camera.transform.position.x - start, 0);
        float stopped = camera.transform.position.x;
        // Once the camera has stopped, five more frames leave it where it is.
        Frames(5);
        Assert.Equal(stopped, camera.transform.position.x);
    }

    [Fact]
    public void MazeCameraFollowsWithLookAheadInsideTheMaze()
    {
        Runner runner = null;
        Scene(() =>
        {
            LabyrinthInstance laby = new GameObject().AddComponent<LabyrinthInstance>();
            Material m = new Material();
            laby.CreateMaze(new SimpleLabyrinth(20, 20, 5, true), m, m, m, 0.5f, 1, 1, 0.1f, 1, 1, 1);
            runner = new GameObject("Runner").AddComponent<Runner>();
            Camera cam = MainCamera(false);
            cam.transform.position = new Vector3(10, 10, 20);
            cam.gameObject.AddComponent<MovingMazeCameraControl>().mFollow = runner;
        });
        // Camera.main finds the camera by its MainCamera tag.
        Transform cam = Camera.main.transform;
        runner.SetPos(10, 10, 1, 0);
        Frames(2);
        // With the piece at the maze centre (10, 10), the camera keeps its start position and the
        // field of view is expected to be 70.
        Assert.Equal(new Vector3(10, 10, 20), cam.position);
        Assert.Equal(70, Camera.main.fieldOfView);
        // The maze is shorter than the view, so y stays centred; x is clamped so that the view stays inside.
        runner.SetPos(1, 1, 1, 0);
        Frames(1);
        float lowest = cam.position.x;
        // The camera's x stays above 5 while the piece is at x 1.
        Assert.True(lowest > 5);
        Assert.Equal(10, cam.position.y);
        runner.SetPos(19, 1, 1, 0);
        Frames(1);
        Assert.True(cam.position.x < 15);
        // The right-edge limit mirrors the left one about the maze centre 10, so x = 20 - lowest.
        Assert.Equal(20 - lowest, cam.position.x, 3);
        // After SetPos with -1 and a speed of 4, the camera is expected at x 8, to one decimal,
        // 150 frames (5 s) later.
        runner.SetPos(10, 10, -1, 0);
        runner.Move(4);
        Frames(150);
        Assert.Equal(8, cam.position.x, 1);
    }

    [Fact]
    public void SigmoidEasesBetweenValuesAndHelpersConvertBetweenSpaces()
    {
        SigmoidFunction<float> f = new SigmoidFunction<float>();
        f.Set(0, 10, 2);
        // In these asserts the third argument acts as the length of the ease: halfway through 2
        // units of time the value is halfway, 5; past the end it holds 10 exactly; a length of 0
        // gives the end value at once.
        Assert.Equal(5, f.GetValue(1), 4);
        Assert.Equal(10, f.GetValue(5));
        f.Set(3, 7, 0);
        Assert.Equal(7, f.GetValue(0));
        SigmoidFunction<Vector3> g = new SigmoidFunction<Vector3>();
        g.Set(Vector3.zero, new Vector3(2, 4, 6), 1);
        // The generic version eases each component, so halfway from 0 to (2, 4, 6) is (1, 2, 3).
        Assert.True(Vector3.Distance(new Vector3(1, 2, 3), g.GetValue(0.5f)) < 1e-5f);
        // Sigmoid is 0.5 at 0.5, and it is 0 below 0 and 1 above 1.
        Assert.Equal(0.5f, ASHelper.Sigmoid(0.5f), 5);
        Assert.Equal(0, ASHelper.Sigmoid(-1));
        Assert.Equal(1, ASHelper.Sigmoid(3));

        // A camera at (1, 2) gives a view 6 wide (GetGamePlaneWidth) and 10 high on a 480 x 800
        // screen, which the following conversions rely on.
        Scene(() => MainCamera(true).transform.position = new Vector3(1, 2, -10));
        // Screen centre (240, 400) maps to the camera's x and y on the z = 0 plane. Viewport (1,
        // 1) is the far corner, (1 + 3, 2 + 5) = (4, 7), and WorldToScreenPoint sends it back to
        // (480, 800).
        Assert.Equal(new Vector3(1, 2, 0), ASHelper.Screen2GamePlane(new Vector3(240, 400, 0)));
        Assert.Equal(new Vector3(4, 7, 0), ASHelper.Viewport2GamePlane(new Vector3(1, 1, 0)));
        Assert.Equal(new Vector3(480, 800, 0), ASHelper.WorldToScreenPoint(new Vector3(4, 7, 0)));
        // World2Viewport puts the distance from the camera, 10, in z.
        Assert.Equal(new Vector3(1, 1, 10), ASHelper.World2Viewport(new Vector3(4, 7, 0)));
        // The GUI space is 300 high (SetGUIMatrix scales y by 800 / 300), so its width is 300 ×
        // 480 / 800 = 180, and GUI (180, 300) maps again to (4, 7).
        Assert.Equal(180, ASHelper.GUIWidth());
        Assert.Equal(new Vector3(4, 7, 0), ASHelper.GUI2GamePlane(new Vector3(180, 300, 0)));
        Assert.Equal(6, ASHelper.GetGamePlaneWidth(), 4);
        Assert.Equal(6, ASHelper.OrthoSize2ViewWidth(5));
        Assert.Equal(10, ASHelper.OrthoSize2ViewHeight(5));
        // Ortho size and view size convert both ways, with height = 2 × size and width = height ×
        // 0.6.
        Assert.Equal(5, ASHelper.ViewWidth2OrthoSize(6));
        Assert.Equal(5, ASHelper.ViewHeight2OrthoSize(10));
        // Clamp3 clamps each component on its own.
        Assert.Equal(new Vector3(-1, 5, -1), ASHelper.Clamp3(new Vector3(-3, 9, -1), Vector3.zero - Vector3.one, new Vector3(1, 5, 1)));
        ASHelper.SetGUIMatrix();
        Assert.Equal(800f / 300f, GUI.matrix[1, 1], 5);
        ASHelper.ResetGUIMatrix();
        Assert.Equal(1, GUI.matrix[1, 1]);

        // The angles include a 180° turn, whose matrix has trace -1. Rotations are compared by
        // what they do to a probe vector, because q and -q describe the same rotation.
        foreach (Quaternion q in new[] { Quaternion.AngleAxis(30, new Vector3(1, 2, 3)), Quaternion.AngleAxis(180, new Vector3(0, 1, 0)), Quaternion.AngleAxis(-100, new Vector3(1, 0, 0)) })
        {
            Quaternion back = ASHelper.QuaternionFromMatrix(Matrix4x4.TRS(Vector3.zero, q, Vector3.one));
            Vector3 probe = new Vector3(0.3f, -0.7f, 0.5f);
            Assert.True(Vector3.Distance(q * probe, back * probe) < 1e-4f);
        }
    }

    [Fact]
    public void TrailPiecesAndGhostsShrinkAndVanish()
    {
        TrailEmitter emitter = null;
        Scene(() =>
        {
            // The templates sit under an inactive holder, so they stay out of All's results and
            // their TrailScripts get no Awake.
            GameObject holder = new GameObject("Templates");
            holder.SetActive(false);
            GameObject trail = new GameObject("Trail");
            trail.transform.parent = holder.transform;
            trail.AddComponent<TrailScript>();
            GameObject ghost = new GameObject("Ghost");
            ghost.transform.parent = holder.transform;
            ghost.AddComponent<TrailScript>();
            GameObject mover = new GameObject("Mover");
            mover.AddComponent<Runner>();
            emitter = mover.AddComponent<TrailEmitter>();
            emitter.TrailObject = trail;
            emitter.GhostParticle = ghost;
            emitter.Rate = 0.2f;
            emitter.ScaleGhost = 1;
        });
        // The emitter moves 0.1 a frame for 30 frames, 3 units in all.
        Frames(1);
        for (int i = 1; i <= 30; i++)
        {
            emitter.transform.position = new Vector3(0.1f * i, 0, 0);
            Frames(1);
        }
        TrailScript[] pieces = All<TrailScript>().Where(t => t.transform.parent == null).ToArray();
        TrailScript[] ghosts = All<TrailScript>().Where(t => t.transform.parent == emitter.transform).ToArray();
        // The test expects a piece every 0.3 units of travel, the first at 0.3, so 9 or 10 pieces.
        // Pieces have no parent, and ghosts are children of the emitter.
        Assert.InRange(pieces.Length, 9, 10);
        Assert.Equal(0.3f, pieces[0].transform.position.x, 4);
        Assert.Equal(0.6f, pieces[1].transform.position.x, 4);
        Assert.InRange(ghosts.Length, 1, 3);
        Assert.InRange(emitter.transform.localScale.x, 0.9f, 1.1f);
        // Pieces shrink over time and are all gone 38 frames later, leaving only 1 to 3 ghosts.
        float early = pieces[8].transform.localScale.x;
        Frames(28);
        Assert.True(pieces[8].transform.localScale.x < early);
        Frames(10);
        Assert.DoesNotContain(All<TrailScript>(), t => t.transform.parent == null);
        Assert.InRange(All<TrailScript>().Length, 1, 3);
    }

    [Fact]
    public void AnimationsPulseSpinRunAndRandomise()
    {
        GameObject cube = null, sphere = null, mouse = null, box = null, plain = null;
        Scene(() =>
        {
            cube = new GameObject("Cube");
            cube.AddComponent<TargetCubeAnimation>();
            sphere = new GameObject("Sphere");
            sphere.AddComponent<MeshRenderer>().material = new Material();
            sphere.AddComponent<SphereAnimation>();
            mouse = new GameObject("Mouse");
            mouse.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            GameObject rat = new GameObject("Rat");
            rat.transform.parent = mouse.transform;
            rat.AddComponent<RatAnimationControl>();
            Animation anim = rat.AddComponent<Animation>();
            anim.AddClip(new AnimationClip(), "walk");
            anim.AddClip(new AnimationClip(), "run");
            box = new GameObject("Box");
            box.transform.localScale = new Vector3(1, 1, 2);
            box.AddComponent<Rigidbody>();
            box.AddComponent<RandomizeColliderZ>();
            plain = new GameObject("Plain");
            plain.AddComponent<RandomizeColliderZ>();
        });
        // GetComponentInChildren searches the mouse and its active descendants, depth first, so it
        // finds the rat's Animation.
        Animation animation = mouse.GetComponentInChildren<Animation>();
        // 0.2 units a frame is 6 units a second. The pulsing cube and sphere are expected to stay
        // within 0.55 to 0.65 and 0.45 to 0.55 in every frame.
        for (int i = 1; i <= 20; i++)
        {
            mouse.transform.position = new Vector3(0.2f * i, 0, 0);
            Frames(1);
            Assert.InRange(cube.transform.localScale.x, 0.55f, 0.65f);
            Assert.InRange(sphere.transform.localScale.x, 0.45f, 0.55f);
        }
        Assert.NotEqual(Quaternion.identity, cube.transform.rotation);
        Assert.Equal(new Color(0.5f, 0.5f, 1, 0.7f), sphere.GetComponent<Renderer>().material.color);
        // 6 units a second at scale 0.5 is 12 body lengths: running.
        Assert.True(animation.IsPlaying("run"));
        Assert.Equal(2.4f, animation["run"].speed, 2);
        // 0.1 a frame is 3 units a second, 6 body lengths at scale 0.5, which still counts as
        // running.
        for (int i = 1; i <= 10; i++)
        {
            mouse.transform.position += new Vector3(0.1f, 0, 0);
            Frames(1);
        }
        Assert.True(animation.IsPlaying("run"));
        // 0.02 a frame is 0.6 units a second, 1.2 body lengths, which counts as walking.
        for (int i = 1; i <= 10; i++)
        {
            mouse.transform.position += new Vector3(0.02f, 0, 0);
            Frames(1);
        }
        Assert.True(animation.IsPlaying("walk"));

        // The z scale is expected to grow by at most 1% (2 to 2.02) while x stays the same. A
        // Rigidbody, where present, is frozen in z position and in x and y rotation; without one,
        // the z scale still changes.
        Assert.InRange(box.transform.localScale.z, 2f, 2.02f);
        Assert.Equal(1, box.transform.localScale.x);
        Assert.Equal(RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY, box.GetComponent<Rigidbody>().constraints);
        Assert.InRange(plain.transform.localScale.z, 1f, 1.01f);
    }

    [Fact]
    public void BackgroundCoversTheViewFollowsTheCameraAndScrolls()
    {
        BackgroundQuad quad = null;
        Material material = new Material();
        Scene(() =>
        {
            MainCamera(true).transform.position = new Vector3(2, 3, -10);
            quad = new GameObject("Background").AddComponent<BackgroundQuad>();
            quad.BackGroundMaterial = material;
            quad.OrthoSizeScale = 1;
            quad.MoveFactor = 0.1f;
            quad.transform.position = new Vector3(0, 0, 5);
        });
        Frames(1);
        // The quad takes the camera's x and y and keeps its own z of 5.
        Assert.Equal(new Vector3(2, 3, 5), quad.transform.position);
        // The scale is the diagonal of the 6 x 10 view, √136 ≈ 11.66, so the quad covers the whole
        // view.
        Assert.Equal(Mathf.Sqrt(6 * 6 + 10 * 10), quad.transform.localScale.x, 4);
        Assert.Same(material, quad.GetComponent<MeshRenderer>().material);
        Vector2[] uv = quad.GetComponent<MeshFilter>().mesh.uv;
        // The texture scrolls with the camera position times MoveFactor: x 2 × 0.1 = 0.2 and y 3 ×
        // 0.1 = 0.3, with the corners 2.5 to either side. Moving the camera to x 12 shifts uv x to
        // 1.2 - 2.5.
        Assert.Equal(0.2f - 2.5f, uv[0].x, 4);
        Assert.Equal(0.3f + 2.5f, uv[3].y, 4);
        Assert.Equal(new Vector2(1, 1), BackgroundQuad.SpriteQuad.uv[3]);
        Camera.main.transform.position = new Vector3(12, 3, -10);
        Frames(1);
        Assert.Equal(new Vector3(12, 3, 5), quad.transform.position);
        Assert.Equal(1.2f - 2.5f, quad.GetComponent<MeshFilter>().mesh.uv[0].x, 4);
    }

    [Fact]
    public void PoolHandsOutAndTakesBackInactiveObjects()
    {
        GameObjectCache cache = null;
        Scene(() =>
        {
            GameObject prefab = new GameObject("Piece");
            prefab.AddComponent<TextMesh>().text = "piece";
            GameObject holder = new GameObject("Templates");
            // The prefab sits under an inactive holder, so neither it nor its TextMesh is found by
            // All.
            holder.SetActive(false);
            prefab.transform.parent = holder.transform;
            GameObject go = new GameObject("Cache");
            cache = go.AddComponent<GameObjectCache>();
            cache.Prefab = prefab;
            cache.CreateCount = 3;
            go.AddComponent<AwakeInstantiator>().ToBeInstantiated = new List<GameObject> { prefab, prefab };
        });
        // The two clones of the AwakeInstantiator are live, with no parent; the pooled ones are not.
        Assert.Equal(2, All<TextMesh>().Length);
        Assert.All(All<TextMesh>(), t => Assert.Null(t.transform.parent));
        // CreateCount 3 gives three distinct objects, inactive and unparented, each with the
        // prefab's text; a fourth request throws InvalidOperationException.
        List<GameObject> taken = new List<GameObject> { cache.GetGameObject(), cache.GetGameObject(), cache.GetGameObject() };
        Assert.Equal(3, taken.Distinct().Count());
        Assert.All(taken, go => Assert.False(go.activeSelf));
        Assert.All(taken, go => Assert.Null(go.transform.parent));
        Assert.Equal("piece", taken[0].GetComponent<TextMesh>().text);
        Assert.Throws<InvalidOperationException>(() => cache.GetGameObject());
        // Returning an object deactivates it and parents it under the cache, and the next request
        // hands out that same object again.
        taken[1].SetActive(true);
        cache.ReturnGameObject(taken[1]);
        Assert.False(taken[1].activeSelf);
        Assert.Same(cache.transform, taken[1].transform.parent);
        Assert.Same(taken[1], cache.GetGameObject());
    }

    [Fact]
    public void HelpersTimeSoundsCountSleepersAndDrawShadowedLabels()
    {
        Scene(() =>
        {
            new GameObject("Sound").AddComponent<ClickSoundContainer>().ClickSound = new AudioClip { name = "click" };
            // One awake body and three with no flags: GetSleepingBodies counts 3. The test expects
            // the fourth body found to be a sleeping one, so the count drops to 2 once its object
            // is inactive.
            foreach (FarseerPhysics.Dynamics.BodyFlags flags in new[] { FarseerPhysics.Dynamics.BodyFlags.Awake, FarseerPhysics.Dynamics.BodyFlags.None, FarseerPhysics.Dynamics.BodyFlags.None, FarseerPhysics.Dynamics.BodyFlags.None })
                new GameObject("Body").AddComponent<FSBodyComponent>().PhysicsBody.Flags = flags;
        });
        // PlayClick shows up as a printed line naming the clip.
        Assert.Equal("sound: click" + Environment.NewLine, Printed(() => Singleton<ClickSoundContainer>.Instance.PlayClick()));
        Assert.Equal(3, ASHelper.GetSleepingBodies());
        All<FSBodyComponent>()[3].gameObject.SetActive(false);
        Assert.Equal(2, ASHelper.GetSleepingBodies());

        string timed = Printed(() =>
        {
            // Empties the clock stack, which popping when empty ends.
            Assert.Throws<InvalidOperationException>(() => { for (int i = 0; i < 1000; i++) ApeTimer.StopClock("left over"); });
        });
        // Clocks nest. Each StopClock prints its label and the engine time since the matching
        // StartClock: 0.25 for the inner clock and 0.5 + 0.25 = 0.75 for the outer one.
        timed = Printed(() =>
        {
            ApeTimer.StartClock();
            Engine.Frame(0.5f);
            ApeTimer.StartClock();
            Engine.Frame(0.25f);
            ApeTimer.StopClock("inner");
            ApeTimer.StopClock("outer");
        });
        string[] lines = timed.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("inner", lines[0].Split(':')[0]);
        Assert.Equal(0.25f, float.Parse(lines[0].Split(':')[1]), 3);
        Assert.Equal(0.75f, float.Parse(lines[1].Split(':')[1]), 3);

        GUIStyle style = new GUIStyle();
        style.normal.textColor = new Color(0, 1, 0);
        // With colours, DrawLabel draws the shadow first, offset by -2 in x and y, in the second
        // colour, then the text at the rect in the first colour. The style's own colour is left as
        // it was.
        ASHelper.DrawLabel(new Rect(10, 20, 100, 30), "Hi", style, new Color(1, 0, 0), new Color(0, 0, 0));
        Assert.Equal(new[] { 10f, 8f }, Engine.Labels.Select(l => l.rect.x));
        Assert.Equal(new[] { 20f, 18f }, Engine.Labels.Select(l => l.rect.y));
        Assert.Equal(new[] { new Color(0, 0, 0), new Color(1, 0, 0) }, Engine.Labels.Select(l => l.color));
        Assert.Equal(new Color(0, 1, 0), style.normal.textColor);
        // Without colours, the label uses the style's colour.
        ASHelper.DrawLabel(new Rect(0, 0, 1, 1), "plain", style);
        Assert.Equal(new Color(0, 1, 0), Engine.Labels[2].color);
        // After Application.LoadLevel, neither form of DrawLabel adds a label, so the count stays
        // at 3.
        Application.LoadLevel("test");
        ASHelper.DrawLabel(new Rect(0, 0, 1, 1), "loading", style, new Color(1, 0, 0), new Color(0, 0, 0));
        ASHelper.DrawLabel(new Rect(0, 0, 1, 1), "loading", style);
        Assert.Equal(3, Engine.Labels.Count);
    }

    /// <summary>ASGlobal as a newly started app has it.</summary>
    static ASGlobal FreshASGlobal(RuntimePlatform platform)
    {
        Engine.Reset();
        Engine.Platform = platform;
        // Clears the private static fields so that Instance builds a new bridge and the first
        // interstitial is not held back. GetField returns null for a field that does not exist, so
        // renaming either field in ASGlobal makes this throw NullReferenceException.
        typeof(ASGlobal).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(ASGlobal).GetField("LastAdShownTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -10000f);
        return ASGlobal.Instance;
    }

    [Fact]
    public void PlatformBridgeCallsTheActivityAndLimitsInterstitials()
    {
        ASGlobal bridge = FreshASGlobal(RuntimePlatform.Android);
        string calls = Printed(() =>
        {
            bridge.GetPackageVersionName();
            bridge.TrackScreen("Menu");
            bridge.TrackEvent2("Playtimes2", "WonTime", "Level_Tiny_1", 12);
            bridge.OpenUrl("market://details");
            bridge.RateIt();
            bridge.ExportPreferences();
            // The interstitial is shown at time 0, not at 89 s, and again at 91 s, so the required
            // gap lies above 89 s and at most 91 s.
            bridge.ConsiderShowInterstitial();
            Engine.Frame(89);
            bridge.ConsiderShowInterstitial();
            Engine.Frame(2);
            bridge.ConsiderShowInterstitial();
        });
        Assert.Equal(new[] {
            "android: getVersionNameUnity()",
            "android: trackScreenUnity(Menu)",
            "android: trackEventUnity(Playtimes2, WonTime, Level_Tiny_1, 12)",
            "android: openUrlUnity(market://details)",
            "android: rateItUnity()",
            "android: exportPreferencesUnity()",
            "android: showInterstitialUnity()",
            "android: showInterstitialUnity()" }, calls.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

        // On iPhone and in the editors, the bridge prints nothing and the version name is empty.
        foreach (RuntimePlatform none in new[] { RuntimePlatform.IPhonePlayer, RuntimePlatform.WindowsEditor, RuntimePlatform.OSXEditor })
        {
            ASGlobal quiet = FreshASGlobal(none);
            Assert.Equal("", quiet.GetPackageVersionName());
            Assert.Equal("", Printed(() =>
            {
                quiet.TrackScreen("Menu");
                quiet.ConsiderShowInterstitial();
                quiet.RateIt();
                quiet.OpenUrl("x");
            }));
        }
    }
}
