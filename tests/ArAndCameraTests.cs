// AR placement, EasyAR's start, pause, resume and quit, the device camera, the blit.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArAndCameraTests
{
    /// <summary>
    /// Compares by the distance between the two vectors rather than per component, so a tolerance
    /// of 1e-3 bounds the total error.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", was " + actual);
    }

    // As a scene holds them: markers (under one root) around a puzzle object, and the positioner.
    static ARObjectPositioner Positioner(Transform markers, GameObject puzzle, params Vector3[] places)
    {
        // The object stays inactive while the positioner's target and constraints are filled in,
        // and is switched on only once they are all set.
        var go = new GameObject("ARObjectPositioner");
        go.SetActive(false);
        var positioner = go.AddComponent<ARObjectPositioner>();
        positioner.objectToPosition = puzzle.transform;
        foreach (var place in places)
        {
            var marker = new GameObject("Marker");
            // With false the marker keeps its local values, so each place is a position relative
            // to the marker root.
            marker.transform.SetParent(markers, false);
            marker.transform.localPosition = place;
            positioner.constraints.Add(marker.AddComponent<PositionerConstraint>());
        }
        go.SetActive(true);
        return positioner;
    }

    [Fact]
    public void PositionerPlacesTurnsAndScalesTheObjectWithItsMarkers()
    {
        // Host.Reset clears static state left by earlier tests, and the networking stubs hook it
        // to drop their singleton, connections and handlers.
        Host.Reset();
        var markers = new GameObject("Markers").transform;
        // In the markers' plane (y = 0), facing down its normal, its forward in the plane.
        var puzzle = new GameObject("Puzzle");
        puzzle.transform.position = new Vector3(1f, 0f, 1f);
        // The four markers lie in the y = 0 plane at (0,0,0), (2,0,0), (0,0,2) and (3,0,3), and no
        // three of them share a line.
        var positioner = Positioner(markers, puzzle, new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 2), new Vector3(3, 0, 3));
        // Bake runs while the marker root is still at the origin, unrotated and unscaled, so the
        // assertions below expect the puzzle to keep that pose relative to the markers.
        positioner.Bake();

        markers.position = new Vector3(5f, 1f, -2f);
        markers.rotation = Quaternion.Euler(30f, 45f, 10f);
        markers.localScale = Vector3.one * 2f;
        Host.Frame(0.02f);

        var placed = puzzle.transform;
        Assert.True(puzzle.activeSelf);
        // Expected position: (1,0,1) scaled by 2, turned by the root's rotation and moved by
        // (5,1,-2), even though the puzzle is not parented to the markers.
        Near(markers.TransformPoint(new Vector3(1f, 0f, 1f)), placed.position);
        Near(markers.rotation * Vector3.down, placed.forward);
        Near(markers.rotation * Vector3.forward, placed.up);
        // The root's scale of 2 is expected to carry over into the puzzle's own localScale.
        Near(Vector3.one * 2f, placed.localScale);
    }

    [Fact]
    public void PositionerHidesTheObjectWithoutThreeActiveMarkersOffALine()
    {
        Host.Reset();
        var puzzle = new GameObject("Puzzle");
        puzzle.transform.position = new Vector3(1f, 0f, 1f);
        // Three markers sit on the x axis at x = 0, 1 and 3, and only (0,0,2) lies off that line.
        var positioner = Positioner(new GameObject("Markers").transform, puzzle,
            new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(3, 0, 0), new Vector3(0, 0, 2));
        positioner.Bake();
        Host.Frame(0.02f);
        Assert.True(puzzle.activeSelf);

        // The only marker with z not equal to 0 is the one at (0,0,2).
        var offTheLine = positioner.constraints.Find(c => c.transform.position.z != 0f).gameObject;
        offTheLine.SetActive(false); // three left, all on one line: no constraint has a basis
        Host.Frame(0.02f);
        Assert.False(puzzle.activeSelf);

        offTheLine.SetActive(true);
        // With the x = 3 marker off, the active ones are (0,0,0), (1,0,0) and (0,0,2), which are
        // not on one line, so the puzzle shows again.
        positioner.constraints.Find(c => c.transform.position.x == 3f).gameObject.SetActive(false);
        Host.Frame(0.02f);
        Assert.True(puzzle.activeSelf);
        positioner.constraints.Find(c => c.transform.position.x == 1f).gameObject.SetActive(false);
        Host.Frame(0.02f); // two active
        Assert.False(puzzle.activeSelf);
    }

    [Fact]
    public void AveragedPositioningFollowsItsActiveTransformsAndParksWithNone()
    {
        Host.Reset();
        var go = new GameObject("AveragedPositioning");
        go.SetActive(false);
        var averaged = go.AddComponent<AveragedPositioning>();
        var targets = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            var target = new GameObject("ImageTarget" + i);
            var anchor = new GameObject("Anchor");
            anchor.transform.SetParent(target.transform, false);
            averaged.transforms.Add(anchor.transform);
            targets.Add(target);
        }
        // UpdateVectors runs after both anchors are added and before the component is enabled.
        averaged.UpdateVectors();
        go.SetActive(true);

        targets[0].transform.position = new Vector3(2f, 0f, 0f);
        targets[1].transform.position = new Vector3(0f, 4f, 0f);
        targets[1].transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Host.Frame(0.02f);
        // The average of (2,0,0) and (0,4,0) is (1,2,0), and the forwards (0,0,1) and (1,0,0), the
        // second turned 90 degrees about y, average to the direction of (1,0,1).
        Near(new Vector3(1f, 2f, 0f), go.transform.position);
        Near(new Vector3(1f, 0f, 1f).normalized, go.transform.forward);
        Near(Vector3.up, go.transform.up);

        targets[1].SetActive(false);
        Host.Frame(0.02f);
        // With the second target inactive, only the first target's position and forward are used.
        Near(new Vector3(2f, 0f, 0f), go.transform.position);
        Near(Vector3.forward, go.transform.forward);

        targets[0].SetActive(false);
        Host.Frame(0.02f);
        // Once no target is active, the object is parked at -1000 on every axis.
        Assert.Equal(new Vector3(-1000f, -1000f, -1000f), go.transform.position);
    }

    [Fact]
    public void ClientRoleStartsEasyAROnceAndItHearsPauseResumeAndQuit()
    {
        Host.Reset();
        var logs = new List<string>();
        // The threaded log event can fire off the test thread, so the list is locked on every
        // access.
        Application.LogCallback log = (condition, stack, type) => { lock (logs) logs.Add(condition); };
        Application.logMessageReceivedThreaded += log;
        try
        {
            // A fresh temporary data folder for each run keeps stored state apart between runs.
            var data = Path.Combine(Path.GetTempPath(), "ar-camera-" + System.Guid.NewGuid().ToString("N"));
            Scenes.Build(Settings.Parse(new[] { "client", "--port", "17850", "--discovery-port", "47850", "--data", data }));
            Host.Frame(0.02f);
            // Initialize is called a second time after the scene has started it, and the single
            // "fail to build AR" log expected below shows that this second call builds nothing
            // more.
            Scenes.Find("EasyARBehaviour").GetComponent<EasyARBehaviour>().Initialize();
            Host.ApplicationPause(true);
            Host.ApplicationPause(false);
            Application.Quit();

            lock (logs)
            {
                Assert.Single(logs, "fail to build AR"); // the licence holds: no AR engine is built
                // Pause, resume and quit must each log once, in the order they were raised.
                Assert.Equal(new[] { "EasyAR engine: pause", "EasyAR engine: resume", "EasyAR engine: quit" },
                    logs.FindAll(l => l.StartsWith("EasyAR engine")));
            }
        }
        finally
        {
            // Unhooking the log handler and resetting the host keep later tests from collecting
            // these logs or inheriting this scene.
            Application.logMessageReceivedThreaded -= log;
            Host.Reset();
        }
    }

    [Fact]
    public void DeviceCameraShowsTheWebcamSizedToItsHeightAndPadding()
    {
        Host.Reset();
        // The RectTransform is added at creation, so the cast to RectTransform below succeeds.
        var go = new GameObject("DeviceCamera", typeof(RectTransform));
        go.SetActive(false);
        var camera = go.AddComponent<DeviceCamera>();
        camera.rawImage = go.AddComponent<RawImage>();
        camera.webcamTransform = (RectTransform)go.transform;
        camera.height = 100;
        camera.padding = 20;
        go.SetActive(true);
        Host.Frame(0.02f);
        Host.Frame(0.02f); // the webcam's first frame: its real size

        var webcam = Assert.IsType<WebCamTexture>(camera.rawImage.texture);
        Assert.True(webcam.isPlaying);
        Assert.Equal(Color.white, camera.rawImage.color);
        // Height 100 plus padding 20 gives 120, and the 640x480 webcam kept at its 4:3 ratio gives
        // 120 × 640 / 480 = 160 wide.
        Assert.Equal(new Vector2(160f, 120f), camera.webcamTransform.sizeDelta); // 640x480 to 120 high
    }

    [Fact]
    public void RetroScreenBlitsEachFrameThroughItsMaterial()
    {
        Host.Reset();
        var go = new GameObject("RetroScreen");
        var screen = go.AddComponent<RetroScreen>();
        screen.mat = new Material(Shader.Find("Retro"));
        var picture = new Texture2D(2, 2);
        picture.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
        var src = new RenderTexture(2, 2, 0);
        var dest = new RenderTexture(2, 2, 0);
        Graphics.Blit(picture, src);

        // The camera calls it once it has rendered a frame.
        typeof(RetroScreen).GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new object[] { src, dest });

        Assert.Same(screen.mat, Graphics.LastBlitMaterial);
        RenderTexture.active = dest;
        var shown = new Texture2D(2, 2);
        // ReadPixels reads from RenderTexture.active, so dest is made active first, and the four
        // pixels must come through the material unchanged.
        shown.ReadPixels(new Rect(0, 0, 2, 2), 0, 0);
        Assert.Equal(picture.GetPixels(), shown.GetPixels());
    }
}
