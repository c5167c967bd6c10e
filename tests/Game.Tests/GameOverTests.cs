/*
 * Covers two flow commands. GameOver lets its block go on at once and shows a window. Both the
 * Continue and Give Up buttons run the preContinue block before the chosen one, and the window's
 * music plays and an achievement is unlocked on Continue. With no window, nothing is run.
 * TimelineControl can store a past chart without switching, toggle the active chart to the past
 * and run its checkpoint, and switch back to the present, either setting a new checkpoint or
 * keeping the old one.
 */
using Fungus;
using UnityEngine;
using Xunit;

public class GameOverTests : CommandTest
{
    [Fact]
    public void GameOverRunsPreContinueThenTheChosenBlockAndUnlocksItsAchievement()
    {
        StartGame();
        Block pre = Marked("Pre", out Mark before);
        Block yes = Marked("Again", out Mark again);
        Block no = Marked("Give Up", out Mark gaveUp);
        Block block = GameScene.Block(Chart, "Death");
        Command<GameOver>(block, ("preContinue", pre), ("doContinue", yes), ("notContinue", no));
        DryGameOver window = DryGameOver.Instance;
        AudioClip music = Screens.Get<AudioClip>(window, "music");

        Execute(block);
        Host.Frame();
        Assert.True(Done);
        // RunUntil keeps trying the tap until it returns true, which waits out the window's
        // appearance.
        RunUntil(() => Tap(Build.Button("Continue")));
        Assert.Equal(1, before.Runs);
        Assert.Contains(DryAudio.Instance.PlayingAudioList, a => a.Clip == music);
        RunUntil(() => again.Runs == 1);
        Assert.Equal(0, gaveUp.Runs);
        Assert.Contains("ACH_GAME_OVER", Find<SteamManager>().UnlockedAchievements);
        // After Continue, the window is no longer shown.
        Assert.False(Shown(window));

        Execute(block);
        RunUntil(() => Tap(Build.Button("Give Up")));
        RunUntil(() => gaveUp.Runs == 1);
        // Give Up also runs preContinue, so its count reaches 2, while Again stays at one run.
        Assert.Equal((2, 1), (before.Runs, again.Runs));

        // No game-over window: the block just goes on.
        Object.DestroyImmediate(window.gameObject);
        Execute(block);
        Host.Frame();
        Assert.True(Done);
        Host.Run(5f);
        // After five seconds preContinue is still at 2, so nothing was run without the window.
        Assert.Equal(2, before.Runs);
    }

    [Fact]
    public void TimelineControlSwitchesBetweenThePastAndThePresentChart()
    {
        StartGame();
        DryChart present = Chart;
        // The past chart is a child of the present one, shares its location, and has a marked
        // checkpoint, so a switch to it can be seen.
        DryChart past = GameScene.Chart("Past", present.transform, present.Location);
        Block pastStart = GameScene.Block(past, "Past Start");
        Mark pastStarted = GameScene.Add<Mark>(pastStart);
        past.Checkpoint = pastStart;
        DryPastPresent timelines = new GameObject("Timelines").AddComponent<DryPastPresent>();
        Host.Set(timelines, "presentChart", present);
        // The present chart and current timeline are set directly, so the toggle below has a known
        // starting point.
        Host.Set(timelines, "currentTimeline", DryPastPresent.Timeline.Present);

        // Stored only: the present goes on.
        Block store = GameScene.Block(Chart, "Store");
        // With toggleImmediately off, the command only records the past chart.
        Command<TimelineControl>(store, ("type", TimelineControl.Type.Manual), ("chart", past), ("toggleImmediately", false));
        Execute(store);
        Host.Run(1f);
        Assert.True(Done);
        Assert.Same(past, timelines.PastChart);
        Assert.Same(present, DryState.ActiveChart);

        Block toggle = GameScene.Block(Chart, "Toggle");
        // A TimelineControl left on its defaults toggles: it makes the past chart active, runs its
        // checkpoint, and moves the current timeline to Past.
        Command<TimelineControl>(toggle);
        Execute(toggle);
        RunUntil(() => pastStarted.Runs == 1);
        Assert.True(Done);
        Assert.Same(past, DryState.ActiveChart);
        Assert.Equal(DryPastPresent.Timeline.Past, timelines.CurrentTimeline);

        // Back to the present at a new checkpoint; then again with no block, which keeps it.
        Block later = Marked("Later", out Mark resumed);
        Block jump = GameScene.Block(past, "Jump");
        Command<TimelineControl>(jump, ("type", TimelineControl.Type.Manual), ("timeline", DryPastPresent.Timeline.Present),
            ("chart", present), ("block", later));
        // The jump is executed on the past chart, since that chart is active at this point.
        past.ExecuteBlock(jump);
        RunUntil(() => resumed.Runs == 1);
        Assert.Same(later, present.Checkpoint);
        Assert.Same(present, DryState.ActiveChart);
        Block stay = GameScene.Block(Chart, "Stay");
        Command<TimelineControl>(stay, ("type", TimelineControl.Type.Manual), ("timeline", DryPastPresent.Timeline.Present), ("chart", present));
        Execute(stay);
        // Resumed reaching two runs shows that the kept checkpoint runs again when the switch
        // gives no block.
        RunUntil(() => resumed.Runs == 2);
        Assert.Same(later, present.Checkpoint);
    }
}
