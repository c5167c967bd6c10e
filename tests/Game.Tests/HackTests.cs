/*
 * Plays the numbers and bits hacking puzzles through their on-screen buttons while a theme is
 * playing, so each test can check that the music is swapped and later restored. Open sets the grid
 * and clear-block fields the other helpers read, so it comes first. SolveNumbers derives column
 * presses, then row presses, from the grid's expected row sums. ClearsAndRestoresTheMusic then
 * checks the clear block, the volumes and the log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HackTests : PuzzleTest
{
    readonly AudioClip theme = new AudioClip { name = "Theme" }, hackMusic = new AudioClip { name = "Hack" };
    HackNumbersGrid grid;
    Fungus.Block clear;

    void Open<T>() where T : Fungus.Command
    {
        // The theme starts at volume 0.8, the exact value its restoration is compared with.
        DryAudio.Instance.PlayMusic(theme, 0, 0.8f, true);
        grid = HackNumbersGrid.Instance;
        clear = Marked("Clear");
        Play<T>(("music", hackMusic), ("clearBlock", clear));
        WaitShown(grid);
        Assert.Equal(0f, Volume(theme));
        Assert.NotEqual(-1f, Volume(hackMusic));
    }

    /// <summary>
    /// Volume of the first playing entry for the clip, or -1 when it is not playing.
    /// </summary>
    static float Volume(AudioClip clip) =>
        DryAudio.Instance.PlayingAudioList.Where(a => a.Clip == clip).Select(a => a.Source.volume).DefaultIfEmpty(-1).First();

    HackNumbersCell[,] Cells => Screens.Get<HackNumbersCell[,]>(grid, "grid");
    T Field<T>(string name) => Screens.Get<T>(grid, name);
    List<HackNumbersHandle> Handles(string name) => Field<List<HackNumbersHandle>>(name);
    /// <summary>
    /// Cast on a two-dimensional array yields the cells row by row.
    /// </summary>
    int[] Numbers => Cells.Cast<HackNumbersCell>().Select(c => c.Number).ToArray();

    /// <summary>
    /// Clicking the handle selects it; the sign of times picks Plus or Minus, and zero only
    /// selects.
    /// </summary>
    void Apply(HackNumbersHandle handle, int times)
    {
        handle.Button.onClick.Invoke();
        for (int i = 0; i < System.Math.Abs(times); i++) Click(times > 0 ? "Hack Plus" : "Hack Minus");
    }

    /// <summary>
    /// With music started as the puzzle ends, which keeps its own volume.
    /// </summary>
    void ClearsAndRestoresTheMusic()
    {
        // Rain starts before the puzzle ends and must keep its 0.3 volume, while the hack music
        // stops and the theme returns to 0.8.
        var rain = new AudioClip { name = "Rain" };
        DryAudio.Instance.PlayMusic(rain, 0, 0.3f, true);
        RunUntil(() => Done);
        Assert.Equal(1, Runs(clear));
        RunUntil(() => Volume(theme) == 0.8f);
        Assert.Equal((-1f, 0.3f), (Volume(hackMusic), Volume(rain)));
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    /// <summary>
    /// Column presses (0-2 each) that leave every row's difference a multiple of three, then row
    /// presses, the last row first; leaving it one press short (returned) of its target.
    /// </summary>
    int SolveNumbers(bool leaveLastRow)
    {
        HackNumbersCell[,] cells = Cells;
        var expected = Field<HackNumbersCell[]>("expected");
        // diff[r] is how far row r's sum falls short of its expected number.
        int[] diff = Enumerable.Range(0, 4).Select(r => expected[r].Number - Enumerable.Range(0, 4).Sum(c => cells[r, c].Number)).ToArray();
        // What row r still lacks after column presses y, counting presses only where the row's
        // cell is unlocked.
        int Rest(int[] y, int r) => diff[r] - Enumerable.Range(0, 4).Where(c => !cells[r, c].Locked).Sum(c => y[c]);
        // The 81 choices of 0 to 2 presses per column, read as base-3 digits: n = 7 gives (1, 2,
        // 0, 0). The first choice that leaves every row's rest divisible by three is kept, since
        // each row press is counted as three.
        int[] columns = Enumerable.Range(0, 81).Select(n => new[] { n % 3, n / 3 % 3, n / 9 % 3, n / 27 })
            .First(y => Enumerable.Range(0, 4).All(r => Rest(y, r) % 3 == 0));
        for (int c = 0; c < 4; c++) Apply(Handles("vHandles")[c], columns[c]);
        // left is 0 unless the last row is to stay short. In that case it is 1 for a positive rest
        // and -1 otherwise. For last = 4 the row gets 3 presses and 1 is returned. For last = 0 it
        // gets 1 press and -1 is returned, which undoes that press later.
        int last = Rest(columns, 3) / 3, left = !leaveLastRow ? 0 : last > 0 ? 1 : -1;
        foreach (int r in new[] { 3, 0, 1, 2 })
            Apply(Handles("hHandles")[r], r == 3 ? last - left : Rest(columns, r) / 3);
        return left;
    }

    [Fact]
    public void NumbersSolvedByTheButtonsRunTheClearBlockAndLockedCellsStay()
    {
        Open<HackNumbersPuzzle>();
        Assert.Null(Build.Button("Hack Switch"));
        int[] start = Numbers;
        // With no handle selected, Plus changes nothing.
        Click("Hack Plus");
        Assert.Equal(start, Numbers);

        HackNumbersCell[] locked = Cells.Cast<HackNumbersCell>().Where(c => c.Locked).ToArray();
        int[] lockedValues = locked.Select(c => c.Number).ToArray();
        SolveNumbers(false);
        Assert.Equal(lockedValues, locked.Select(c => c.Number));
        ClearsAndRestoresTheMusic();
    }

    [Fact]
    public void ResetRestoresTheStartAndTheLastRowCountsToo()
    {
        Open<HackNumbersPuzzle>();
        int[] start = Numbers;
        Apply(Handles("vHandles")[0], 2);
        Click("Hack Reset");
        Assert.Equal(start, Numbers);
        var current = Field<HackNumbersCell[]>("current");
        // Each current cell shows its row's present sum.
        Assert.Equal(Enumerable.Range(0, 4).Select(r => Enumerable.Range(0, 4).Sum(c => Cells[r, c].Number)), current.Select(c => c.Number));

        int left = SolveNumbers(true);
        // With the last row short, six seconds pass without the clear block running.
        Host.Run(6f);
        Assert.Equal(0, Runs(clear));
        Apply(Handles("hHandles")[3], left);
        ClearsAndRestoresTheMusic();
    }

    [Fact]
    public void BitsSwitchBlocksUntilEveryRowLockOpens()
    {
        Open<HackBitsPuzzle>();
        Assert.Null(Build.Button("Hack Plus"));
        HackNumbersCell[,] cells = Cells, target = Field<HackNumbersCell[,]>("sequences");
        var locks = Field<List<HackNumbersLock>>("locks");
        var handles = Handles("handles");
        Assert.Contains(locks, l => !l.Unlocked);
        // Only the first three rows and columns are compared and switched, each cell through
        // handle r * 3 + c. After every switch, a row's lock is open exactly when all four of its
        // cells match the target.
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 3; c++)
            {
                if (cells[r, c].Number == target[r, c].Number) continue;
                handles[r * 3 + c].Button.onClick.Invoke();
                Click("Hack Switch");
                for (int row = 0; row < 4; row++)
                    Assert.Equal(Enumerable.Range(0, 4).All(col => cells[row, col].Number == target[row, col].Number), locks[row].Unlocked);
            }
        Assert.All(locks, l => Assert.True(l.Unlocked));
        ClearsAndRestoresTheMusic();
    }
}
