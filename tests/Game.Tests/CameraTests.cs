/*
 * Drives the game camera's effects through Camera Options commands and checks their timing against
 * simulated time. Camera builds and runs a one-command block, and Swing measures how far the
 * camera drifts frame by frame. Each test first calls Start, which opens the game scene and
 * returns the single DryCamera.
 */
using Fungus;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : CommandTest
{
    DryCamera Start()
    {
        StartGame();
        return DryCamera.Instance;
    }

    /// <summary>
    /// Runs a block with a Camera Options command, waiting for its effect; onEnd when the block ends.
    /// </summary>
    void Camera(CameraOptions.Mode mode, DryCamera.Type type = default, float seconds = 0, System.Action onEnd = null)
    {
        Block block = GameScene.Block(Chart, "Camera");
        Command<CameraOptions>(block, ("mode", mode), ("type", type), ("duration", seconds));
        Chart.ExecuteBlock(block, 0, onEnd);
    }

    /// <summary>
    /// Returns the largest x or y offset of t from `from` over the given time. It samples once per
    /// Host.Frame and counts each frame as 1/60 second, so 0.3 seconds gives about 18 samples.
    /// </summary>
    static float Swing(Transform t, Vector3 from, float seconds)
    {
        float most = 0;
        for (float s = 0; s < seconds; s += 1 / 60f)
        {
            Host.Frame();
            Vector3 d = t.localPosition - from;
            most = Mathf.Max(most, Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)));
        }
        return most;
    }

    [Fact]
    public void TimedEffectsPlayAndEndOnTheirOwnAfterTheirDuration()
    {
        DryCamera camera = Start();
        Camera view = camera.GetComponent<Camera>();
        GlitchEffect glitch = camera.GetComponent<GlitchEffect>();
        Vector3 home = camera.transform.localPosition;
        int done = 0;
        // All five effects start together, each in its own block. Each block's end increments
        // done, so done counts the effects that have finished.
        foreach (var (type, seconds) in new[] { (DryCamera.Type.UpDown, 3f), (DryCamera.Type.Shake, 0.5f),
            (DryCamera.Type.HeartBeat, 1f), (DryCamera.Type.Glitch, 2.5f), (DryCamera.Type.BlackAndWhite, 1f) })
            Camera(CameraOptions.Mode.Execute, type, seconds, () => done++);

        // Checks fall at cumulative times of 0.25, 0.7, 2.6, 5.4 and 5.7 seconds. The count is
        // still 4 at 5.4 and reaches 5 by 5.7, after which the camera must be back at home.
        Host.Run(0.25f);
        Assert.True(view.orthographicSize < 520 && glitch.enabled && camera.transform.localPosition.x > home.x + 20);
        Host.Run(0.45f);
        Assert.Equal(home.y + 26, camera.transform.localPosition.y, 0);
        Assert.True(camera.transform.localPosition.x == home.x && view.orthographicSize == 540 && done == 2);
        Host.Run(1.9f);
        Assert.Equal((false, 4), (glitch.enabled, done));
        Host.Run(2.8f);
        Assert.Equal(4, done);
        Host.Run(0.3f);
        Assert.Equal(5, done);
        Assert.True(home == camera.transform.localPosition);
    }

    [Fact]
    public void ContinuousEffectsRunUntilStopWhichWaitsForTheirCycleToEnd()
    {
        DryCamera camera = Start();
        BlackWhiteEffect blackWhite = camera.GetComponent<BlackWhiteEffect>();
        Vector3 home = camera.transform.localPosition;
        float begun = Host.Time;
        foreach (DryCamera.Type type in System.Enum.GetValues(typeof(DryCamera.Type)))
            Camera(CameraOptions.Mode.Begin, type);

        Assert.True(Swing(camera.transform, home, 4f) > 20);
        Assert.True(blackWhite.enabled && blackWhite.intensity == 1);
        bool stopped = false;
        // Stop does not end at once: its block ends about 5.6 to 5.7 seconds after the first
        // Begin, even though black and white turns off within two frames.
        Camera(CameraOptions.Mode.Stop, onEnd: () => stopped = true);
        Host.Frame();
        Host.Frame();
        Assert.False(blackWhite.enabled);
        Host.Run(0.3f);
        // A Shake begun while the first Stop is waiting still swings after that Stop has ended, so
        // a second Stop is needed to bring the camera home.
        Camera(CameraOptions.Mode.Begin, DryCamera.Type.Shake);
        RunUntil(() => stopped);
        Assert.InRange(Host.Time - begun, 5.59f, 5.7f);
        Assert.True(Swing(camera.transform, camera.transform.localPosition, 0.3f) > 10);

        stopped = false;
        Camera(CameraOptions.Mode.Stop, onEnd: () => stopped = true);
        Host.Run(0.25f);
        Assert.True(stopped && home == camera.transform.localPosition);
    }

    [Fact]
    public void CanvasesRenderWithTheFirstCameraAndASecondOneDestroysItself()
    {
        DryCamera camera = Start();
        Assert.Same(camera.GetComponent<Camera>(), Screens.Get<Canvas>(Find<DryCameraSetter>(), "canvas").worldCamera);

        // One frame after being copied, the duplicate camera is gone and Instance still points to
        // the first.
        GameObject copy = Object.Instantiate(camera.gameObject);
        Host.Frame();
        Assert.True(copy == null);
        Assert.Same(camera, DryCamera.Instance);
    }
}
