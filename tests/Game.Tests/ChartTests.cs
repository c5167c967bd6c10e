/*
 * Exercises chart start-up, chart switching and the Animated Portrait command, stepping simulated
 * time with Host. The tests check portrait transforms, Spine skeleton alpha and colour, and the
 * stage's list of characters. Portrait builds a one-command block, sets the command's fields by
 * name and runs it on the active chart. It reports whether the block ended during the call, which
 * lets tests that pass wait: true tell a waiting command from a finished one.
 */
using System.Linq;
using Fungus;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// A command that counts its runs: a block seen to run.
/// </summary>
public class ChartTests : GameTest
{
    /// <summary>
    /// Runs a block with an Animated Portrait command; true when the block has already ended.
    /// </summary>
    static bool Portrait(AnimatedCharacter character, DisplayType display, string position = null, bool wait = false, bool move = false, AnimatedCharacter replaced = null)
    {
        // Each call makes a new block on whichever chart is active at that moment.
        Block block = GameScene.Block(DryState.ActiveChart, "Portrait");
        AnimatedPortrait command = GameScene.Add<AnimatedPortrait>(block);
        // A null position leaves toPosition null instead of looking up a stage position.
        foreach (var (field, value) in new (string, object)[] { ("character", character), ("display", display), ("waitUntilFinished", wait),
            ("move", move), ("replacedCharacter", replaced), ("toPosition", position == null ? null : DryState.Stage.GetPosition(position)) })
            Host.Set(command, field, value);
        bool done = false;
        // The value is returned right after ExecuteBlock, so it is true only if the block ended
        // inside that call.
        DryState.ActiveChart.ExecuteBlock(block, 0, () => done = true);
        return done;
    }

    [Fact]
    public void StartChartPlaysTheMusicShowsTheStageAndRunsTheStartingBlockOnce()
    {
        Scenes.Start(Scenes.Game);
        DryChart chart = DryState.ActiveChart;
        var music = new AudioClip { name = "Theme" };
        chart.PlayingMusic = music;
        chart.MusicVolume = 0.6f;
        AnimatedCharacter julie = GameScene.Character("Julie", "idle");
        julie.State.animation = "wave";
        julie.State.position = DryState.Stage.GetPosition("Right");
        chart.Stage.AnimatedCharactersOnStage.Add(julie);
        // Marked comes from InventoryTests and returns a block whose Mark counts its runs.
        DryState.Instance.StartingBlock = InventoryTests.Marked("Resume", out Mark resume);

        // After start: the music plays at 0.6 volume, and Julie appears under the portrait canvas
        // at Right, playing wave at full alpha. The starting block runs once and becomes the
        // checkpoint, and StartingBlock is cleared.
        DryState.StartChart();
        Host.Run(1.2f);

        DryAudio.PlayingAudio playing = DryAudio.Instance.PlayingAudioList.Single(p => p.Clip == music);
        Assert.Equal(0.6f, playing.Source.volume, 2);
        StageCharacter shown = julie.State.character;
        Assert.Same(chart.Stage.PortraitCanvas.transform, shown.transform.parent);
        Assert.Equal(DryState.Stage.GetPosition("Right").position, shown.transform.position);
        Assert.Equal(("wave", 1f), (shown.AnimationName, shown.Skeleton.skeleton.A));
        Assert.Equal(1, resume.Runs);
        Assert.Equal("Resume", chart.Checkpoint.BlockName);
        Assert.Null(DryState.Instance.StartingBlock);
    }

    [Fact]
    public void SwitchingChartsKeepsEachChartsPortraitsAndRebuildsItsBackground()
    {
        Scenes.Start(Scenes.Game);
        DryChart first = DryState.ActiveChart;
        AnimatedCharacter julie = GameScene.Character("Julie", "idle");
        Portrait(julie, DisplayType.Show, "Left");
        SkeletonAnimation background = first.BackgroundObject;
        DryChart second = GameScene.Chart("Dock", Build.Child("Dock Canvas", null).transform, GameScene.Place("Dock", "Dock"));

        // Julie's state is overwritten while the second chart is active. Switching back restores
        // idle at Left, so each chart brings back its own portraits on return.
        DryState.ActiveChart = second;
        Host.Frame();
        julie.State.animation = "run";
        julie.State.position = null;

        // Leaving a chart destroys its background object, and entering a chart builds one.
        Assert.True(background == null && first.BackgroundObject == null);
        Assert.False(first.Stage.PortraitCanvas.gameObject.activeSelf);
        Assert.NotNull(second.BackgroundObject);

        DryState.ActiveChart = first;

        Assert.Equal(("idle", "Left"), (julie.State.animation, julie.State.position.name));
        Assert.True(first.Stage.PortraitCanvas.gameObject.activeSelf && first.Active && !second.Active);
        SkeletonAnimation rebuilt = first.BackgroundObject;
        Assert.Equal("idle", rebuilt.AnimationName);
        // Assigning the same Background again keeps the rebuilt object instead of making another.
        first.Background = first.Background;
        Assert.Same(rebuilt, first.BackgroundObject);
    }

    [Fact]
    public void PortraitsFadeInMoveFlipAndHideAfterTheirFade()
    {
        Scenes.Start(Scenes.Game);
        AnimatedCharacter julie = GameScene.Character("Julie", "idle");

        // With wait, the show is still fading when the call returns. Alpha is partway at 0.25
        // seconds and full by 1.05 seconds.
        Assert.False(Portrait(julie, DisplayType.Show, "Left", wait: true));
        StageCharacter shown = julie.State.character;
        Host.Run(0.25f);
        Assert.InRange(shown.Skeleton.skeleton.A, 0.1f, 0.95f);
        Host.Run(0.8f);
        Assert.Equal(1f, shown.Skeleton.skeleton.A);

        // Facing Right shows as a localScale.x of -1. Halfway through the move the portrait sits
        // between the two positions, within ±399 on x.
        julie.State.facing = FacingDirection.Right;
        Portrait(julie, DisplayType.Show, "Right", move: true);
        Host.Run(0.5f);
        Assert.InRange(shown.transform.position.x, -399f, 399f);
        Host.Run(0.6f);
        Assert.Equal(DryState.Stage.GetPosition("Right").position, shown.transform.position);
        Assert.Equal(-1f, shown.transform.localScale.x);

        // Hide with wait is still running, yet the character has already left the stage list.
        // After the fade the StageCharacter is destroyed, and hiding a character that is already
        // off screen ends at once.
        Assert.False(Portrait(julie, DisplayType.Hide, wait: true));
        Assert.Empty(DryState.Stage.AnimatedCharactersOnStage);
        Host.Run(0.6f);
        Assert.True(shown == null && !julie.State.onScreen);
        Assert.True(Portrait(julie, DisplayType.Hide, wait: true));
    }

    [Fact]
    public void MoveToFrontReplaceAndDimAct()
    {
        Scenes.Start(Scenes.Game);
        AnimatedCharacter julie = GameScene.Character("Julie", "idle"), ben = GameScene.Character("Ben", "talk"), ada = GameScene.Character("Ada", "idle");
        Portrait(julie, DisplayType.Show, "Left");
        Portrait(ben, DisplayType.Show, "Right");
        Host.Run(0.6f);
        StageCharacter old = julie.State.character;
        Portrait(julie, DisplayType.MoveToFront);
        // MoveToFront makes the portrait the last child of its parent, which draws it above its
        // siblings.
        Assert.Same(old.transform, old.transform.parent.GetChild(old.transform.parent.childCount - 1));
        // Ada takes Julie's Left position, Julie's StageCharacter is destroyed, and the stage list
        // ends as Ben then Ada.
        Portrait(ada, DisplayType.Replace, replaced: julie);
        Host.Run(1.1f);

        Assert.True(old == null && !julie.State.onScreen);
        Assert.Equal("Left", ada.State.position.name);
        Assert.Equal(new[] { ben, ada }, DryState.Stage.AnimatedCharactersOnStage);

        // With dimming on, Ada speaking leaves her Dim at 0, while Ben's Dim reaches 1 and his
        // skeleton's red channel drops to 0.5.
        DryState.Stage.DimPortraits = true;
        Block say = GameScene.Block(DryState.ActiveChart, "Say");
        Host.Set(GameScene.Add<DrySay>(say), "character", ada);
        DryState.ActiveChart.ExecuteBlock(say);
        Host.Run(0.6f);
        Assert.Equal((1f, 0.5f, 0f), (ben.State.character.Dim, ben.State.character.Skeleton.skeleton.R, ada.State.character.Dim));
    }

    [Fact]
    public void AReplacementSharingThePrefabKeepsItsOwnFacing()
    {
        Scenes.Start(Scenes.Game);
        AnimatedCharacter julie = GameScene.Character("Julie", "idle"), ada = GameScene.Character("Ada", "idle");
        // Ada shares Julie's prefab, so the replacement reuses the same StageCharacter. Its scale
        // returns to 1 because Ada keeps her own facing, not Julie's Right.
        Host.Set(ada, "characterPrefab", julie.CharacterPrefab);
        julie.State.facing = FacingDirection.Right;
        Portrait(julie, DisplayType.Show, "Left");
        Host.Run(0.6f);
        StageCharacter shared = julie.State.character;
        Assert.Equal(-1f, shared.transform.localScale.x);

        Portrait(ada, DisplayType.Replace, replaced: julie);
        Host.Run(1.1f);
        Assert.Same(shared, ada.State.character);
        Assert.Equal(1f, shared.transform.localScale.x);
    }
}
