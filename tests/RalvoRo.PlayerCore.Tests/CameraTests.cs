/*
 * Drives the player's free camera with simulated mouse and touch input and checks its pose and
 * field of view after whole frames. Each test sets Input state, advances the engine with
 * TestLab.Frames and reads the free-mode camera's Transform. Input set by Hold or directly stays
 * in force for every later frame until it is changed or cleared by ReleaseInput. Time.deltaTime,
 * Input, the scene and the message channel are shared by all tests, so the constructor fixes
 * deltaTime and Dispose undoes watch mode, the message handler, held input and touch support after
 * each test.
 */
using System;
using PlayerHost;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// The free camera: the player's controlled camera driven frame by frame by the engine's input.
    /// Default strengths are 0.5 and deltaTime 1/60, so the expected values below are the operators' maths.
    /// </summary>
    public class CameraTests : IMsgReceiver, IDisposable
    {
        /// <summary>
        /// Slack for the InRange checks on pitch, so a value that lands a hair past the 80 or 8
        /// degree stop by float rounding still passes.
        /// </summary>
        private const float Eps = 1e-3f;
        /// <summary>
        /// A height 0.02 above the default table centre; the pitch-up loop fails if the camera ever
        /// reaches it.
        /// </summary>
        private static readonly float FloorY = PlayerScene.DefaultTableCenter.y + 0.02f;

        /// <summary>
        /// Counts CameraViewChanged messages in the course test; xUnit builds a new instance for
        /// every test, so it starts at 0 each time.
        /// </summary>
        private int viewChangedCount;

        /// <summary>
        /// Fixing deltaTime at 1/60 before each test makes every traced per-frame step exact, e.g.
        /// 17.5 x 5 / 60 = 1.4583 degrees.
        /// </summary>
        public CameraTests()
        {
            Time.deltaTime = 1f / 60f;
        }

        /// <summary>
        /// Runs after every test; switching watch mode off keeps a left drag panning in the next
        /// test, and ReleaseInput also advances one frame so the camera sees the buttons up.
        /// </summary>
        public void Dispose()
        {
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Main, "CameraViewState", new LabObjectBoolData { isTrue = false });
            this.UnRegisterMsgLabAction("CameraViewChanged");
            ReleaseInput();
            Input.touchSupported = false;
        }

        /// <summary>
        /// Read anew on each use, so every assertion sees the pose after the latest frame.
        /// </summary>
        private static Transform Cam
        {
            get { return TestLab.Scene.FreeModeCamera.transform; }
        }

        /// <summary>
        /// Opens the sample without EnterPlayer, so the starting pitch is 35 rather than 30; the
        /// radius to the watch point is measured once and checked again after the orbit, the
        /// coasting and both pitch stops.
        /// </summary>
        [Fact]
        public void RightMouseDragOrbitsAroundWatchPointWithinPitchAboveTableAndCoastsToRest()
        {
            TestLab.OpenSample();
            TestLab.Frames(2);
            var pivot = LabOperaterDefine.camera1DefaultWatchTrans.position;
            float radius = Vector3.Distance(Cam.position, pivot);

            // 17.5 (35 x 0.5) x thetaSpeed 5 x dt = 1.4583 degrees of yaw a frame around the pivot
            Hold(1, 1f, 0f, 10);
            // Ten frames of 1.4583 give 14.583 degrees from a starting yaw of 0; Mouse Y is 0, so
            // the pitch stays at 35.
            Assert.Equal(14.583f, Cam.eulerAngles.y, 2);
            Assert.Equal(35f, Cam.eulerAngles.x, 2);
            Assert.Equal(radius, Vector3.Distance(Cam.position, pivot), 4);
            // The orbit moves the camera, never the watch point it turns around.
            Assert.Equal(0f, Vector3.Distance(pivot, LabOperaterDefine.camera1DefaultWatchTrans.position), 4);

            float releasedYaw = Cam.eulerAngles.y;
            ReleaseInput();
            // The release frame carries no input, yet yaw still grows by more than 0.3 degrees, so
            // the turn coasts.
            Assert.True(Cam.eulerAngles.y > releasedYaw + 0.3f, "no inertia after release");
            TestLab.Frames(150);
            var rest = Cam.position;
            TestLab.Frames(5);
            // Vector3 == allows a squared distance under about 1e-10, so this checks that 150
            // frames were enough for the coast to stop.
            Assert.Equal(rest, Cam.position);
            // The whole coast after release adds 3.5 to 4 degrees of yaw on top of the 14.583.
            Assert.InRange(Cam.eulerAngles.y - releasedYaw, 3.5f, 4.0f);

            // pitch down to the 80 degree stop, held through the coasting
            Input.SetMouseButton(1, true);
            // A negative Mouse Y raises eulerAngles.x from 35 toward the 80 degree stop; Mouse X
            // is still 0 from the release.
            Input.SetAxis("Mouse Y", -2f);
            for (int i = 0; i < 60; i++)
            {
                TestLab.Frames(1);
                Assert.InRange(Cam.eulerAngles.x, 35f, 80f + Eps);
                // Releasing on the 40th frame leaves 20 frames that check coasting also respects
                // the stop.
                if (i == 39)
                {
                    ReleaseInput();
                }
            }
            Assert.Equal(80f, Cam.eulerAngles.x, 2);

            // pitch up: the table floor stops the camera before the 8 degree stop
            Input.SetMouseButton(1, true);
            // A positive Mouse Y lowers the pitch; every frame the height must stay above FloorY
            // and the pitch at or above 8.
            Input.SetAxis("Mouse Y", 2f);
            for (int i = 0; i < 80; i++)
            {
                TestLab.Frames(1);
                Assert.True(Cam.position.y > FloorY, "camera went down to the table");
                Assert.InRange(Cam.eulerAngles.x, 8f - Eps, 80f + Eps);
            }
            // Neither stop changed the distance to the pivot, so pitch changes keep the camera on
            // its orbit.
            Assert.Equal(radius, Vector3.Distance(Cam.position, pivot), 4);
        }

        [Fact]
        public void OneFingerDragOrbitsAroundWatchPoint()
        {
            // Touch support is switched on before EnterPlayer; Dispose switches it off again.
            Input.touchSupported = true;
            TestLab.EnterPlayer();
            var pivot = LabOperaterDefine.camera1DefaultWatchTrans.position;
            float radius = Vector3.Distance(Cam.position, pivot);
            float height = Cam.position.y;

            // Began turns nothing; then 10 px x 2.1 x 0.5 x thetaSpeed 5 x dt = 0.875 degrees a frame
            Input.SetTouches(new Touch(new Vector2(400, 300), Vector2.zero, TouchPhase.Began));
            TestLab.Frames(1);
            // The Began touch carries no delta, so the yaw is still 0 after its frame.
            Assert.Equal(0f, Cam.eulerAngles.y, 4);
            Input.SetTouches(new Touch(new Vector2(410, 300), new Vector2(10, 0), TouchPhase.Moved));
            // The Moved touch stays in force for all ten frames: 10 x 0.875 = 8.75 degrees.
            TestLab.Frames(10);

            Assert.Equal(8.75f, Cam.eulerAngles.y, 2);
            Assert.Equal(30f, Cam.eulerAngles.x, 2);
            // A one-finger drag only yaws; the pitch of 30, the height and the radius stay as they
            // were.
            Assert.Equal(height, Cam.position.y, 4);
            Assert.Equal(radius, Vector3.Distance(Cam.position, pivot), 4);
        }

        [Fact]
        public void LeftMouseDragOnEmptySpacePansOnHorizontalPlane()
        {
            TestLab.EnterPlayer();
            var start = Cam.position;
            var rotation = Cam.rotation;

            // per frame: -(0.1 x 0.5) x moveSpeed 5 x dt = -0.0041667, turned by the 30 degree pitch, y dropped
            Hold(0, 1f, 1f, 10);

            // Ten frames of -0.0041667 give -0.041667 on x; Mouse Y 1 moves along the view turned
            // by the 30 degree pitch with y dropped, so z gets -0.041667 x cos 30 = -0.036084 and
            // y nothing.
            var moved = Cam.position - start;
            Assert.Equal(-0.041667f, moved.x, 4);
            Assert.Equal(0f, moved.y, 5);
            Assert.Equal(-0.036084f, moved.z, 4);
            // A pan moves the camera without turning it.
            Assert.Equal(rotation, Cam.rotation);
        }

        [Fact]
        public void TwoFingersUnder100PxPanAndFartherApartPinchZoomsBothCameras()
        {
            Input.touchSupported = true;
            TestLab.EnterPlayer();
            var start = Cam.position;

            // 50 px apart: pan by touch 0, 20 px x 0.01 x 0.5 x moveSpeed 5 x dt = -0.0083333 a frame
            Input.SetTouches(new Touch(new Vector2(400, 300), new Vector2(20, 0), TouchPhase.Moved),
                new Touch(new Vector2(450, 300), new Vector2(20, 0), TouchPhase.Moved));
            // Fingers 50 px apart count as a pan by touch 0: ten frames of -0.0083333 give
            // -0.083333 on x only.
            TestLab.Frames(10);
            var moved = Cam.position - start;
            Assert.Equal(-0.083333f, moved.x, 4);
            Assert.Equal(0f, moved.y, 5);
            Assert.Equal(0f, moved.z, 5);
            // The pan leaves the field of view at its starting 60.
            Assert.Equal(60f, TestLab.Scene.FreeModeCamera.fieldOfView, 4);
            ReleaseInput();

            // 200 px apart: pinch; +20 px a frame x 1.4 x 0.5 x zoomSpeed 4 x dt = 0.9333 degrees a frame
            var before = Cam.position;
            Input.SetTouches(new Touch(new Vector2(300, 300), Vector2.zero, TouchPhase.Stationary),
                new Touch(new Vector2(500, 300), Vector2.zero, TouchPhase.Began));
            // The Began frame only sets the 200 px spread; each of the next five frames widens it
            // by 20 px.
            TestLab.Frames(1);
            for (int i = 1; i <= 5; i++)
            {
                Input.SetTouches(new Touch(new Vector2(300 - 10 * i, 300), new Vector2(-10, 0), TouchPhase.Moved),
                    new Touch(new Vector2(500 + 10 * i, 300), new Vector2(10, 0), TouchPhase.Moved));
                TestLab.Frames(1);
            }
            // Five frames of 0.9333 degrees narrow 60 to 55.333, and both cameras get the same
            // value.
            Assert.Equal(55.333f, TestLab.Scene.LModeCamera.fieldOfView, 2);
            Assert.Equal(55.333f, TestLab.Scene.FreeModeCamera.fieldOfView, 2);
            // A pinch zooms without moving the camera.
            Assert.Equal(before, Cam.position);
        }

        [Fact]
        public void MouseWheelZoomsBothCamerasWithin25And90()
        {
            TestLab.EnterPlayer();
            var free = TestLab.Scene.FreeModeCamera;
            var lMode = TestLab.Scene.LModeCamera;

            // 0.1 x 420 x 0.5 x zoomSpeed 4 x dt = 1.4 degrees
            Input.SetAxis("Mouse ScrollWheel", 0.1f);
            TestLab.Frames(1);
            // 60 - 1.4 = 58.6 after one frame, on both cameras.
            Assert.Equal(58.6f, free.fieldOfView, 3);
            Assert.Equal(58.6f, lMode.fieldOfView, 3);

            Input.SetAxis("Mouse ScrollWheel", 1f);
            // A scroll of 1 takes 14 degrees a frame, so 58.6 reaches the 25 floor in three frames
            // and stays there exactly.
            TestLab.Frames(10);
            Assert.Equal(25f, free.fieldOfView);
            Assert.Equal(25f, lMode.fieldOfView);

            // A scroll of -1 adds 14 a frame: 25 + 5 x 14 = 95 would pass 90, so the value clamps
            // at 90, and the five frames after release leave it there.
            Input.SetAxis("Mouse ScrollWheel", -1f);
            TestLab.Frames(10);
            ReleaseInput();
            TestLab.Frames(5);
            Assert.Equal(90f, free.fieldOfView);
            Assert.Equal(90f, lMode.fieldOfView);
        }

        [Fact]
        public void MouseMoveStrengthScalesThePan()
        {
            TestLab.EnterPlayer();
            var assist = TestLab.Scene.FreeModeCamera.GetComponent<LabFreeCameraAssist>();

            // Five frames at the default 0.5 pan by 5 x -0.0041667 = -0.020833; at strength 1 the
            // same drag gives -0.041667, twice as far.
            float half = PanX(5);
            assist.mouseMoveStrength = 1f;
            float full = PanX(5);

            Assert.True(half < 0);
            Assert.Equal(2 * half, full, 5);
        }

        [Fact]
        public void CourseCameraIsSetOnOpenUserMovesAreReportedAndResetCameraAngleReturns()
        {
            TestLab.EnterPlayer();
            // Registered before the course opens, so a message sent while the course camera is
            // being set would be counted; Dispose unregisters it.
            this.RegisterMsgLabAction("CameraViewChanged", (name, content) => viewChangedCount++);
            TestLab.Open(TestLab.PackSample());
            TestLab.Frames(2);
            ICameraControl control = LabCameraOperater.GetInstance();

            // Opening the course sets this pose without any CameraViewChanged message and without
            // raising IsCameraChange.
            AssertCoursePose();
            Assert.Equal(0, viewChangedCount);
            Assert.False(control.IsCameraChange);

            // A right drag with Mouse Y -1 for five frames moves the pitch off 35 and marks the
            // camera as moved by the user.
            Hold(1, 1f, -1f, 5);
            ReleaseInput();
            Assert.True(viewChangedCount > 0);
            Assert.True(control.IsCameraChange);
            // Compared at one decimal place, so the pitch must differ from 35 by more than
            // rounding at that precision.
            Assert.NotEqual(35f, Cam.eulerAngles.x, 1);

            // Three frames after ResetCameraAngle the course pose is back and the flag is cleared.
            control.ResetCameraAngle();
            TestLab.Frames(3);
            AssertCoursePose();
            Assert.False(control.IsCameraChange);
        }

        [Fact]
        public void LookAtObjectViewsItAndWatchModeOrbitsItUntilResetVisualAngle()
        {
            TestLab.OpenSample();
            TestLab.Frames(2);
            ICameraControl control = LabCameraOperater.GetInstance();
            // Searched under EquipRoot by its full name, the (Clone) suffix included.
            var beaker = FindChild(TestLab.Scene.EquipRoot, "Beaker(Clone)");
            var homePosition = Cam.position;
            var homeRotation = Cam.rotation;

            // LookAtObject aims the camera at the beaker to within one degree and sets the L-mode
            // camera's field of view to 45.
            control.LookAtObject(beaker, beaker, 1f);
            TestLab.Frames(2);
            Assert.InRange(AngleOffAxis(beaker.position), 0f, 1f);
            Assert.Equal(45f, TestLab.Scene.LModeCamera.fieldOfView);

            // watch mode: a left drag orbits around the looked-at object
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Main, "CameraViewState", new LabObjectBoolData { isTrue = true });
            // With watch mode on, the left drag that pans elsewhere orbits the beaker: 14.583
            // degrees of yaw in ten frames, as with the right drag, at a fixed distance and still
            // aimed at it.
            float radius = Vector3.Distance(Cam.position, beaker.position);
            float yaw = Cam.eulerAngles.y;
            Hold(0, 1f, 0f, 10);
            Assert.Equal(yaw + 14.583f, Cam.eulerAngles.y, 2);
            Assert.Equal(radius, Vector3.Distance(Cam.position, beaker.position), 4);
            Assert.InRange(AngleOffAxis(beaker.position), 0f, 1f);
            ReleaseInput();

            // watch mode off: a left drag pans again
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Main, "CameraViewState", new LabObjectBoolData { isTrue = false });
            // Watch mode off: five frames of left drag keep rotation and height, so the drag pans
            // on the horizontal plane.
            var rotation = Cam.rotation;
            float height = Cam.position.y;
            Hold(0, 1f, 0f, 5);
            Assert.Equal(rotation, Cam.rotation);
            Assert.Equal(height, Cam.position.y, 5);
            ReleaseInput();

            // ResetVisualAngle returns to the pose saved before LookAtObject and sets the free
            // camera's field of view to 45.
            control.ResetVisualAngle();
            TestLab.Frames(2);
            Assert.Equal(0f, Vector3.Distance(homePosition, Cam.position), 4);
            // q and -q are the same rotation, and Quaternion == compares by the signed dot, so the
            // absolute dot is tested instead.
            Assert.Equal(1f, Math.Abs(Quaternion.Dot(homeRotation, Cam.rotation)), 5);
            Assert.Equal(45f, TestLab.Scene.FreeModeCamera.fieldOfView);

            // MoveToElement stands 1.3 back from the element along the same fixed view
            control.MoveToElement(beaker);
            TestLab.Frames(2);
            Assert.InRange(AngleOffAxis(beaker.position), 0f, 1f);
            // The camera ends 1.3 from the beaker and is still aimed at it within a degree.
            Assert.Equal(1.3f, Vector3.Distance(Cam.position, beaker.position), 3);
        }

        [Fact]
        public void CameraRelayCallsItsRotateAndMoveListeners()
        {
            TestLab.EnterPlayer();
            int rotated = 0;
            int moved = 0;
            // Each listener is added through its own Resolve call and fired through a later one,
            // so all of them must reach the same relay.
            TestLab.Resolve<IVLabCameraAction>().AddListenerOnRotateCamera(() => rotated++);
            TestLab.Resolve<IVLabCameraAction>().AddListenerOnMoveCamera(() => moved++);
            // The null listener must be accepted without an exception and must not break the later
            // MoveCamera calls.
            TestLab.Resolve<IVLabCameraAction>().AddListenerOnMoveCamera(null);

            var relay = TestLab.Resolve<IVLabCameraAction>();
            relay.RotateCamera();
            Assert.Equal(1, rotated);
            Assert.Equal(0, moved);
            relay.MoveCamera();
            relay.MoveCamera();
            // Rotate and move listeners are kept apart: each call fires only its own kind, once
            // per call.
            Assert.Equal(1, rotated);
            Assert.Equal(2, moved);
        }

        /// <summary> Holds a mouse button with the given axes for some frames (the first frame is the press). </summary>
        private static void Hold(int button, float mouseX, float mouseY, int frames)
        {
            // Sets the button first, then the axes; they stay set after the frames run, so the
            // caller or ReleaseInput has to clear them.
            Input.SetMouseButton(button, true);
            Input.SetAxis("Mouse X", mouseX);
            Input.SetAxis("Mouse Y", mouseY);
            TestLab.Frames(frames);
        }

        /// <summary> Buttons up, axes 0, no touches, and one frame for the release. </summary>
        private static void ReleaseInput()
        {
            // Clears both buttons, all three axes and, with no arguments, every touch; the frame
            // it runs can still move the camera by coasting, as the first test checks.
            Input.SetMouseButton(0, false);
            Input.SetMouseButton(1, false);
            Input.SetAxis("Mouse X", 0f);
            Input.SetAxis("Mouse Y", 0f);
            Input.SetAxis("Mouse ScrollWheel", 0f);
            Input.SetTouches();
            TestLab.Frames(1);
        }

        /// <summary> The x the camera pans while a left drag to the right is held for some frames. </summary>
        private static float PanX(int frames)
        {
            // x is read before ReleaseInput, so the release frame's movement is not counted.
            float x = Cam.position.x;
            Hold(0, 1f, 0f, frames);
            x = Cam.position.x - x;
            ReleaseInput();
            return x;
        }

        private static void AssertCoursePose()
        {
            Assert.Equal(0f, Vector3.Distance(new Vector3(0f, 1.6f, -1.1f), Cam.position), 4);
            // The absolute dot again, since a rotation's quaternion sign is not fixed.
            Assert.Equal(1f, Math.Abs(Quaternion.Dot(Quaternion.Euler(35f, 0f, 0f), Cam.rotation)), 5);
            Assert.Equal(45f, TestLab.Scene.FreeModeCamera.fieldOfView);
            Assert.Equal(45f, TestLab.Scene.LModeCamera.fieldOfView);
        }

        /// <summary> Degrees between the camera's forward and the direction to a point. </summary>
        private static float AngleOffAxis(Vector3 point)
        {
            // Min keeps a dot rounded just above 1 from making Acos return NaN; 0 degrees means
            // the camera is aimed straight at the point.
            var to = (point - Cam.position).normalized;
            var forward = Cam.forward;
            float dot = to.x * forward.x + to.y * forward.y + to.z * forward.z;
            return (float)(Math.Acos(Math.Min(1.0, dot)) * 180.0 / Math.PI);
        }

        private static Transform FindChild(Transform parent, string name)
        {
            // Only direct children are searched and the first match wins; a missing name throws,
            // so the test fails naming it.
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).name == name)
                {
                    return parent.GetChild(i);
                }
            }
            throw new InvalidOperationException(name + " is not in the scene");
        }
    }
}
