/*
 * Drives the hexagon-link puzzle from the hub menu through its buttons, as a player would. Open
 * runs a block that unlocks the puzzle, writes the starting level into the loop and waits for the
 * grid. SolveHexes searches for a turn count for every cell and presses each cell that many times,
 * so tests can advance levels and read the checkboxes, achievements and cell count. Open sets the
 * game and loop fields that WaitLevel, Cells and Exit read, so it comes first in each test.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GoodCitizenTests : PuzzleTest
{
    /// <summary>
    /// Turns every cell of the shown grid (clicking it, as the player) into an orientation where
    /// all links meet and every cell is linked to the source.
    /// </summary>
    internal static void SolveHexes(BeAGoodCitizen game)
    {
        List<BeGoodCell> cells = Screens.Get<BeGoodCell[,]>(game, "downCells").Cast<BeGoodCell>()
            .Concat(Screens.Get<BeGoodCell[,]>(game, "upCells").Cast<BeGoodCell>()).ToList();
        // Breadth-first order from the source cell: each queued cell adds its non-null neighbours
        // not yet queued. Each reachable cell appears once, after a neighbour placed before it,
        // and the assert checks that this reaches both grids.
        var order = new List<BeGoodCell> { Screens.Get<BeGoodCell>(game, "sourceCell") };
        for (int i = 0; i < order.Count; i++)
            order.AddRange(order[i].GetNeighbors().Where(n => n != null && !order.Contains(n)).Distinct());
        Assert.Equal(cells.Count, order.Count);
        // Maps a cell to its press count, 0 to 5; a cell missing from it is still undecided.
        var turns = new Dictionary<BeGoodCell, int>();
        // Whether cell c links in direction d after its turns. Each press counts as one step of
        // the six directions, so the original link looked up is d minus the turns, wrapped into 0
        // to 5. For d = 1 and two turns, (1 - 2) % 6 is -1 in C#, and (-1 + 6) % 6 gives 5.
        bool Link(BeGoodCell c, int d) => c.HasLink(((d - turns[c]) % 6 + 6) % 6);
        // Follows links depth-first from the source and succeeds only if every queued cell is
        // reached.
        bool Connected()
        {
            var seen = new HashSet<BeGoodCell> { order[0] };
            var open = new Stack<BeGoodCell>(seen);
            while (open.Count > 0)
            {
                BeGoodCell c = open.Pop();
                for (int d = 0; d < 6; d++)
                    if (Link(c, d) && seen.Add(c.GetNeighbor((BeGoodCell.HexaDir)d))) open.Push(c.GetNeighbor((BeGoodCell.HexaDir)d));
            }
            return seen.Count == order.Count;
        }
        // A cell fits when no link points off the grid and, toward each neighbour that already has
        // a turn count, its link matches that neighbour's link in the opposite direction (d + 3) %
        // 6. Undecided neighbours are checked when their own turn comes.
        bool Fits(BeGoodCell c) => Enumerable.Range(0, 6).All(d =>
        {
            BeGoodCell n = c.GetNeighbor((BeGoodCell.HexaDir)d);
            return n == null ? !Link(c, d) : !turns.ContainsKey(n) || Link(c, d) == Link(n, (d + 3) % 6);
        });
        // Backtracking in breadth-first order: tries the six turn counts for cell k and goes
        // deeper while it fits. Connection is checked only once every cell is set. On failure the
        // entry is removed, so Fits again treats the cell as undecided.
        bool Try(int k)
        {
            if (k == order.Count) return Connected();
            for (int t = 0; t < 6; t++)
            {
                turns[order[k]] = t;
                if (Fits(order[k]) && Try(k + 1)) return true;
            }
            turns.Remove(order[k]);
            return false;
        }
        Assert.True(Try(0));
        // Cells given zero turns are not pressed.
        foreach (var (cell, times) in turns)
            for (int i = 0; i < times; i++) Press(cell);
    }

    BeAGoodCitizen game;
    BeAGoodCitizenPuzzle loop;

    void Open(int level)
    {
        Block unlock = GameScene.Block(Chart, "Unlock");
        Command<InventoryControl>(unlock, ("changeBeAGoodCitizenAvailability", true), ("beAGoodCitizenAvailability", true));
        Command<Playground>(unlock);
        Execute(unlock);
        RunUntil(() => Done);

        game = Find<DryMenu>().BeAGoodCitizenGame;
        loop = Screens.Get<Block>(game, "gameLoopBlock").GetComponent<BeAGoodCitizenPuzzle>();
        // The level is written into the loop before the button is clicked, so the puzzle opens at
        // that level.
        Host.Set(loop, "level", level);
        Click("beAGoodCitizienButton");
        WaitLevel(level);
        Assert.False(Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
    }

    void WaitLevel(int level)
    {
        RunUntil(() => Screens.Get<Text>(game, "levelText").text == "Level " + level
            && Screens.Get<RectTransform>(game, "cellsContainer").GetComponent<CanvasGroup>().interactable);
    }

    int Cells => Screens.Get<RectTransform>(game, "cellsContainer").childCount;

    static string[] Achievements => Find<SteamManager>().UnlockedAchievements.ToArray();

    /// <summary>
    /// Waits until the menu takes input and the loop block has stopped; the game is then fully
    /// transparent.
    /// </summary>
    void Exit()
    {
        Press(Screens.Get<CanvasGroup>(game, "exitButton"));
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable && !Screens.Get<Block>(game, "gameLoopBlock").IsExecuting());
        Assert.Equal(0f, game.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void FromTheHubMenuLevelsAdvanceAndAreCheckedUntilExit()
    {
        Open(1);
        // Level 1 has 17 cells; solving it checks the first box and leaves the second unchecked.
        Assert.Equal(17, Cells);
        SolveHexes(game);
        WaitLevel(2);
        var boxes = Screens.Get<List<BeAGoodLevelCheckbox>>(game, "levelCheckboxes");
        Assert.Equal(new[] { "checkedImage", "uncheckedImage" }, boxes.Take(2).Select(b => b.GetComponent<Image>().sprite.name));
        Assert.Empty(Achievements);
        Exit();
        Host.Run(1f);
        Assert.Equal(0, Cells);
    }

    [Fact]
    public void AchievementsUnlockFromTheLevelsTheCodeNames()
    {
        // Level 9 unlocks nothing; solving level 10 unlocks the first achievement.
        Open(9);
        Assert.Equal(31, Cells);
        SolveHexes(game);
        WaitLevel(10);
        Assert.Empty(Achievements);
        SolveHexes(game);
        WaitLevel(11);
        Assert.Equal(new[] { "ACH_UNLOCKED_SOMETHING" }, Achievements);
        Exit();

        // Reopened at level 30, the grid has 40 cells, and solving it adds the second achievement.
        Host.Set(loop, "level", 30);
        Click("beAGoodCitizienButton");
        WaitLevel(30);
        Assert.Equal(40, Cells);
        SolveHexes(game);
        WaitLevel(31);
        Assert.Contains("ACH_NOVA_POLEMOS", Achievements);
    }

    [Fact]
    public void AReconstructionAfterAnExitedLoopHasItsGridOpen()
    {
        Open(1);
        Exit();
        bool done = false;
        game.StartCoroutine(game.StartReconstruction(2, 7, () => done = true));
        WaitShown(game);
        Assert.True(Screens.Get<RectTransform>(game, "cellsContainer").GetComponent<CanvasGroup>().interactable);
        SolveHexes(game);
        RunUntil(() => done);
    }

    [Fact]
    public void LinksRebuiltAfterATurnPointTheirOwnWay()
    {
        Open(1);
        BeGoodCell cell = Screens.Get<BeGoodCell[,]>(game, "downCells")[0, 0];
        Transform links = Screens.Get<RectTransform>(cell, "linksContainer");
        // Presses at least once, and again while the links container still reads a whole-turn
        // angle, so the cell is left rotated.
        do Press(cell); while (Mathf.RoundToInt(links.eulerAngles.z) % 360 == 0);
        cell.SetLink(BeGoodCell.HexaDir.Down, true);
        Host.Frame();
        // World angles for directions 0 to 5, with negative ones wrapped, so -60 is compared as
        // 300. Each rebuilt link must sit at its own direction's angle, whatever rotation the
        // container has.
        int[] angles = { 120, 60, 0, -60, -120, 180 };
        var expected = Enumerable.Range(0, 6).Where(d => cell.HasLink(d)).Select(d => (angles[d] + 360) % 360).OrderBy(a => a);
        var shown = Enumerable.Range(0, links.childCount).Select(i => (Mathf.RoundToInt(links.GetChild(i).eulerAngles.z) + 360) % 360).OrderBy(a => a);
        Assert.Equal(expected, shown);
    }
}
