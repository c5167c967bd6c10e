/*
 * Runs a tile-linking puzzle on a fading canvas panel. Two interleaved arrays of cells are laid
 * out and wired as neighbors. A randomized depth-first walk from a source cell then links them,
 * and random rotations scramble the result. Whenever a cell raises OnSelected, activity is cleared
 * and re-flooded from the source along linked neighbors, and the puzzle counts as solved once
 * every cell is active. GameLoop and StartReconstruction build a grid, poll the shared gameEvent
 * field (set by OnCellRotated and OnExitPressed), then run a finishing sequence; GameLoop starts
 * itself again for the next level until the player exits.
 */
using DG.Tweening;
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BeAGoodCitizen : MonoBehaviour, ILocalizable
{
	/// <summary>
	/// Value of gameEvent: None while a puzzle awaits input, Completed once every cell is active,
	/// Exited after OnExitPressed. Both coroutines poll each frame until it leaves None.
	/// </summary>
	public enum BeAGoodAction
	{
		None,
		Completed,
		Exited
	}

	[SerializeField]
	private GameObject cellPrefab;
	[SerializeField]
	private RectTransform cellsContainer;
	[SerializeField]
	private HackNumbersSim sim;
	[SerializeField]
	private RectTransform levelContainer;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private CanvasGroup exitButton;
	[SerializeField]
	private Spine.Unity.SkeletonAnimation background;
	[SerializeField]
	private AudioClip correctSound;
	/// <summary>
	/// Compared with the level just completed in GameLoop, so completing this level or any later
	/// one calls the unlock again.
	/// </summary>
	[SerializeField]
	private int unlockMiraiCompletedLevels = 10;
	[SerializeField]
	private int bestCitizenCompletedLevels = 30;
	[SerializeField, DropDownBlock]
	private Block gameLoopBlock;
	/// <summary>
	/// Format string for the level label; string.Format receives the level number as its only
	/// argument. Read and replaced through the ILocalizable methods.
	/// </summary>
	[SerializeField]
	private string levelString;
	/// <summary>
	/// Checkbox i is ticked when i is below the count passed to UpdateLevelCheckboxes.
	/// </summary>
	[SerializeField]
	private List<BeAGoodLevelCheckbox> levelCheckboxes;

	/// <summary>
	/// Built once in Awake with auto-kill off, so Restart can replay them for every session.
	/// </summary>
	private Sequence show;
	private Sequence hide;
	private CanvasGroup canvasGroup;
	/// <summary>
	/// Written by OnCellRotated (only to Completed) and OnExitPressed, and reset to None by the
	/// coroutines after a grid is built.
	/// </summary>
	private BeAGoodAction gameEvent;
	/// <summary>
	/// For a size (x, y): downCells is x columns by y-1 rows and upCells is x-1 columns by y rows,
	/// so up columns sit between down columns.
	/// </summary>
	private BeGoodCell[,] downCells;
	private BeGoodCell[,] upCells;
	/// <summary>
	/// The cell the flood fill starts from; chosen by BuildDepthGraph and marked AlwaysActive.
	/// </summary>
	private BeGoodCell sourceCell;

	private void Awake()
	{
		// Duration in seconds of both panel fades and the matching background alpha tweens.
		var fade = 1f;
		this.canvasGroup = GetComponent<CanvasGroup>();
		this.canvasGroup.interactable = false;
		this.canvasGroup.blocksRaycasts = false;
		this.canvasGroup.alpha = 0f;
		// The background is switched on while its alpha is zeroed and the tweens are built, then
		// switched off at the end of Awake; show re-enables it at its start.
		this.background.gameObject.SetActive(true);
		this.background.skeleton.A = 0f;

		this.show = DOTween.Sequence()
			.SetAutoKill(false)
			.AppendCallback(() => background.gameObject.SetActive(true))
			.Append(this.canvasGroup.DOFade(1f, fade))
			.Insert(0f, DOTween.To(() => this.background.skeleton.A, x => this.background.skeleton.A = x, 1f, fade))
			.AppendCallback(() =>
			{
				// Input is enabled only after the fade-in ends, and hide disables it before fading
				// out.
				this.canvasGroup.interactable = true;
				this.canvasGroup.blocksRaycasts = true;
			});

		this.hide = DOTween.Sequence()
			.SetAutoKill(false)
			.AppendCallback(() =>
			{
				this.canvasGroup.interactable = false;
				this.canvasGroup.blocksRaycasts = false;
			})
			.Append(this.canvasGroup.DOFade(0, fade))
			.Insert(0f, DOTween.To(() => this.background.skeleton.A, x => this.background.skeleton.A = x, 0f, fade))
			.AppendCallback(() => background.gameObject.SetActive(false));
		this.background.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts active cells in both arrays and compares with their total size; for a 3x4 grid all 9
	/// down cells plus 8 up cells, 17 in all, must be active.
	/// </summary>
	private bool CheckCompleteConditions()
	{
		var activeCells = 0;

		for (var i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (var j = 0; j < this.downCells.GetLength(1); j++)
			{
				if (this.downCells[i, j].IsActive())
				{
					activeCells++;
				}
			}
		}

		for (var i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (var j = 0; j < this.upCells.GetLength(1); j++)
			{
				if (this.upCells[i, j].IsActive())
				{
					activeCells++;
				}
			}
		}

		return activeCells == this.upCells.GetLength(0) * this.upCells.GetLength(1)
			+ this.downCells.GetLength(0) * this.downCells.GetLength(1);
	}

	/// <summary>
	/// Subscribed to every cell's OnSelected by CreateCell. Clears every Active flag first, so
	/// cells cut off from the source go dark, then floods from sourceCell. A result that is not
	/// complete keeps the previous gameEvent, so an Exited value is not overwritten.
	/// </summary>
	private void OnCellRotated()
	{
		for (var i = 0; i < downCells.GetLength(0); i++)
		{
			for (var j = 0; j < downCells.GetLength(1); j++)
			{
				downCells[i, j].Active = false;
			}
		}

		for (var i = 0; i < upCells.GetLength(0); i++)
		{
			for (var j = 0; j < upCells.GetLength(1); j++)
			{
				upCells[i, j].Active = false;
			}
		}

		// Recursive check whether we have conneciton
		var closedCells = new List<BeGoodCell>();
		ActivateCell(sourceCell, closedCells);

		// Complete?
		this.gameEvent = CheckCompleteConditions() ? BeAGoodAction.Completed : this.gameEvent;
	}

	/// <summary>
	/// Depth-first flood: marks the cell visited and active, then recurses into each linked
	/// neighbor not yet visited. Recursion depth is bounded by the cell count, at most 40 on a 5x5
	/// grid.
	/// </summary>
	private void ActivateCell(BeGoodCell cell, List<BeGoodCell> closedCells)
	{
		closedCells.Add(cell);
		cell.Active = true;
		var connectedNeighbors = cell.GetConnectedNeighbors();
		while (connectedNeighbors.Count > 0)
		{
			var neighbor = connectedNeighbors[0];
			connectedNeighbors.RemoveAt(0);
			// Null entries and visited cells are skipped, so cycles in the links cannot loop
			// forever.
			if (neighbor == null || closedCells.Contains(neighbor))
			{
				continue;
			}

			ActivateCell(neighbor, closedCells);
		}
	}

	/// <summary>
	/// Each new cell is parented to cellsContainer, which is how the coroutines later find and
	/// destroy them.
	/// </summary>
	private BeGoodCell CreateCell()
	{
		var cell = Instantiate(this.cellPrefab, this.cellsContainer).GetComponent<BeGoodCell>();
		cell.OnSelected += OnCellRotated;
		return cell;
	}

	/// <summary>
	/// Called with level - 1: on level 4, checkboxes 0 to 2 are ticked; a count at or above the
	/// list size ticks all, and zero or less ticks none.
	/// </summary>
	private void UpdateLevelCheckboxes(int levelsCompleted)
	{
		for (int i = 0; i < this.levelCheckboxes.Count; i++)
		{
			if(i < levelsCompleted)
			{
				this.levelCheckboxes[i].SetChecked(true);
			}
			else
			{
				this.levelCheckboxes[i].SetChecked(false);
			}
		}
	}

	/// <summary>
	/// Single fixed-size puzzle with a hidden exit button. It rebuilds the grid inline the same way
	/// BuildGrid does, waits until gameEvent leaves None, then plays the success sound, fades out,
	/// stops sim, destroys the cells and calls onComplete.
	/// </summary>
	public IEnumerator StartReconstruction(int level, int seed, Action onComplete = null)
	{
		this.exitButton.interactable = false;
		this.exitButton.alpha = 0;
		// An exited game loop leaves the grid locked.
		this.cellsContainer.GetComponent<CanvasGroup>().interactable = true;

		// Calculate size
		var size = new Vector2Int(3, 4);

		this.levelText.text = string.Format(this.levelString, level);
		UpdateLevelCheckboxes(level - 1);

		// With size (3, 4): downCells is 3x3 and upCells is 2x4.
		this.downCells = new BeGoodCell[size.x, size.y - 1];
		this.upCells = new BeGoodCell[size.x - 1, size.y];

		var cellSize = new Vector2(150, 128);
		// For size (3, 4) this gives x = -(450 + 120) / 2 + 75 = -210 and y = 256 - 128 = 128;
		// down columns step 150 * 1.4 = 210, landing at -210, 0 and 210, with rows at 128, 0 and
		// -128.
		var startingPosition = new Vector3(
			-((cellSize.x * size.x) + ((cellSize.x * 0.4f) * (size.x - 1))) / 2f + (cellSize.x / 2f),
			((cellSize.y / 2f) * size.y) - cellSize.y,
			0);

		this.sourceCell = null;
		for (var i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (var j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = CreateCell();
				cell.transform.localPosition = startingPosition + new Vector3(i * cellSize.x * 1.4f, -j * cellSize.y, 0);
				this.downCells[i, j] = cell;
			}
		}

		// Shifted right by 0.7 of a cell width and up by half a cell: up columns at -105 and 105,
		// rows at 192, 64, -64 and -192, interleaving with the down cells.
		startingPosition = new Vector3(
			(cellSize.x * 0.7f) - ((cellSize.x * size.x) + ((cellSize.x * 0.4f) * (size.x - 1))) / 2f + (cellSize.x / 2f),
			((cellSize.y / 2f) * size.y) - (cellSize.y / 2f),
			0);

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = CreateCell();
				cell.transform.localPosition = startingPosition + new Vector3(i * cellSize.x * 1.4f, -j * cellSize.y, 0);
				this.upCells[i, j] = cell;
			}
		}

		// Set interconnetions
		for (int i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = this.downCells[i, j];
				var neighbors = new BeGoodCell[6];
				// A down cell sees its vertical neighbors in its own column and up cells in the
				// columns on either side; up row j and j + 1 flank down row j.
				neighbors[(int)BeGoodCell.HexaDir.LeftTop] = j <= 0 ? null : this.downCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.LeftBottom] = j >= this.downCells.GetLength(1) - 1 ? null : this.downCells[i, j + 1];
				// The last down column has no up column to its right, so both right-side slots
				// stay null there.
				neighbors[(int)BeGoodCell.HexaDir.RightTop] = i >= this.upCells.GetLength(0) ? null : this.upCells[i, j];
				neighbors[(int)BeGoodCell.HexaDir.RightBottom] = i >= this.upCells.GetLength(0) ? null : this.upCells[i, j + 1];
				neighbors[(int)BeGoodCell.HexaDir.Middle] = i <= 0 ? null : this.upCells[i - 1, j];
				neighbors[(int)BeGoodCell.HexaDir.RightMiddle] = i <= 0 ? null : this.upCells[i - 1, j + 1];
				cell.SetNeighbors(neighbors);
			}
		}

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = this.upCells[i, j];
				var neighbors = new BeGoodCell[6];
				// Up columns always have a down column on each side, so i + 1 stays in range; only
				// the top and bottom rows lose the down-cell slots that would reach row -1 or row
				// y-1.
				neighbors[(int)BeGoodCell.HexaDir.LeftTop] = j <= 0 ? null : this.upCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.LeftBottom] = j >= this.upCells.GetLength(1) - 1 ? null : this.upCells[i, j + 1];
				neighbors[(int)BeGoodCell.HexaDir.RightTop] = j <= 0 ? null : this.downCells[i + 1, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.RightBottom] = j >= this.upCells.GetLength(1) - 1 ? null : this.downCells[i + 1, j];
				neighbors[(int)BeGoodCell.HexaDir.Middle] = j <= 0 ? null : this.downCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.RightMiddle] = j >= this.upCells.GetLength(1) - 1 ? null : this.downCells[i, j];
				cell.SetNeighbors(neighbors);
			}
		}

		// randomize
		var rnd = new System.Random(seed * level);
		// Links are built before the rotations, so the unscrambled layout is the solution; the
		// same seed and level give the same layout and rotations.
		BuildDepthGraph(rnd, out this.sourceCell, this.upCells, this.downCells);

		for (int i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (var j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = this.downCells[i, j];
				// Zero to five single-step rotations per cell.
				var rotateTimes = rnd.Next() % 6;
				for (int k = 0; k < rotateTimes; k++)
				{
					cell.Rotate(true);
				}
			}
		}

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = this.upCells[i, j];
				var rotateTimes = rnd.Next() % 6;
				for (int k = 0; k < rotateTimes; k++)
				{
					cell.Rotate(true);
				}
			}
		}

		// Sets Active flags for the scrambled state. The event is reset afterwards, so a puzzle
		// that starts solved is caught by the check after the fade-in instead.
		OnCellRotated();
		this.gameEvent = BeAGoodAction.None;

		this.sim.Move();

		this.show.Restart();
		yield return this.show.WaitForCompletion();

		// Complete condition check
		this.gameEvent = CheckCompleteConditions() ? BeAGoodAction.Completed : this.gameEvent;
		// Polled once per frame; any value other than None ends the wait.
		while (this.gameEvent == BeAGoodAction.None)
		{
			yield return null;
		}

		this.canvasGroup.interactable = false;
		yield return new WaitForSeconds(0.5f);

		DryAudio.Instance.PlaySound(this.correctSound, 1.0f);

		yield return new WaitForSeconds(2.0f);

		this.hide.Restart();
		yield return this.hide.WaitForCompletion();
		this.sim.Stop();

		// Destroying every child of cellsContainer removes all cells from this round.
		foreach (Transform cell in cellsContainer)
		{
			Destroy(cell.gameObject);
		}

		onComplete?.Invoke();
	}

	/// <summary>
	/// Runs the configured Fungus block from its first command, passing onComplete on to the
	/// flowchart.
	/// </summary>
	public void StartGameCommand(Action onComplete = null)
	{
		this.gameLoopBlock.GetFlowchart().ExecuteBlock(this.gameLoopBlock, 0, onComplete);
	}

	/// <summary>
	/// Shows the panel with an empty grid, then hands off to GameLoop in a separate coroutine, so
	/// waiting on StartGame covers only the panel fade-in.
	/// </summary>
	public IEnumerator StartGame(int level, int seed, Func<int, IEnumerator> onLevelComplete = null, Action onComplete = null)
	{
		this.levelText.text = string.Empty;
		UpdateLevelCheckboxes(level - 1);

		// Disable grid at start
		var cellsGroup = this.cellsContainer.GetComponent<CanvasGroup>();
		cellsGroup.alpha = 0;
		cellsGroup.interactable = false;
		this.exitButton.interactable = false;
		// The exit button is visible but stays disabled until GameLoop has faded the grid in.
		this.exitButton.alpha = 1f;

		this.sim.Move();

		this.show.Restart();
		yield return this.show.WaitForCompletion();
		StartCoroutine(GameLoop(level, seed, onLevelComplete, onComplete));
	}

	/// <summary>
	/// One level per run: it picks a grid size from the level, builds it, fades it in and waits for
	/// gameEvent. Exiting fades out, cleans up and calls onComplete. Completing plays the success
	/// sound, checks achievements and awaits onLevelComplete, then starts a fresh GameLoop for
	/// level + 1 and ends.
	/// </summary>
	public IEnumerator GameLoop(int level, int seed, Func<int, IEnumerator> onLevelComplete = null, Action onComplete = null)
	{
		this.levelText.text = string.Format(this.levelString, level);
		UpdateLevelCheckboxes(level - 1);

		Vector2Int size;
		// Levels 1-3 use 17 cells, 4-8 use 24, 9-20 use 31, and later levels 40.
		if (level <= 3)
		{
			size = new Vector2Int(3, 4);
		}
		else if (level <= 8)
		{
			size = new Vector2Int(4, 4);
		}
		else if (level <= 20)
		{
			size = new Vector2Int(4, 5);
		}
		else
		{
			size = new Vector2Int(5, 5);
		}

		// Clears the previous level's cells. Unity destroys them at the end of the frame, so they
		// remain children briefly while the new ones are added.
		foreach (Transform cell in this.cellsContainer)
		{
			Destroy(cell.gameObject);
		}

		BuildGrid(size, seed, level);
		// Clears a Completed value left by BuildGrid's initial flood or by the previous level.
		this.gameEvent = BeAGoodAction.None;

		var gridGroup = this.cellsContainer.GetComponent<CanvasGroup>();
		var showGrid = DOTween.Sequence()
			.Append(gridGroup.DOFade(1f, 1f))
			.AppendCallback(() => this.cellsContainer.GetComponent<CanvasGroup>().interactable = true)
			.AppendCallback(() => this.exitButton.interactable = true);
		showGrid.Restart();
		yield return showGrid.WaitForCompletion();

		// Complete condition check
		this.gameEvent = CheckCompleteConditions() ? BeAGoodAction.Completed : this.gameEvent;
		while (this.gameEvent == BeAGoodAction.None)
		{
			yield return null;
		}

		gridGroup.interactable = false;
		this.exitButton.interactable = false;

		// onComplete runs only on this path, so a chain of completed levels continues until the
		// player exits.
		if (this.gameEvent == BeAGoodAction.Exited)
		{
			this.hide.Restart();
			yield return this.hide.WaitForCompletion();

			// Cleaning
			this.sim.Stop();
			foreach (Transform cell in this.cellsContainer)
			{
				Destroy(cell.gameObject);
			}

			onComplete?.Invoke();
		}
		else if (this.gameEvent == BeAGoodAction.Completed)
		{
			yield return new WaitForSeconds(0.5f);

			DryAudio.Instance.PlaySound(this.correctSound, 1.0f);

			yield return new WaitForSeconds(2.0f);

			if (level >= unlockMiraiCompletedLevels)
			{
				DryStatic.Instance.Achievements.UnlockAchievement(DryAchievements.Achievement.UnlockedSomething);
			}

			if (level >= bestCitizenCompletedLevels)
			{
				DryStatic.Instance.Achievements.UnlockAchievement(DryAchievements.Achievement.NovaPolemos);
			}

			if (onLevelComplete != null)
			{
				// Awaited before the grid fades, so the callback's own coroutine runs with the
				// solved grid still visible.
				yield return StartCoroutine(onLevelComplete.Invoke(level));
			}

			var hideGrid = DOTween.Sequence()
				.Append(gridGroup.DOFade(0f, 1f));
			hideGrid.Restart();
			yield return hideGrid.WaitForCompletion();

			// The next level gets its own coroutine; this one ends right after.
			StartCoroutine(GameLoop(level + 1, seed, onLevelComplete, onComplete));
		}
	}

	/// <summary>
	/// Creates and positions the cells, wires neighbors, links them from a random source and
	/// scrambles rotations. The order matters because linking reads the neighbor slots and the
	/// final flood reads the links.
	/// </summary>
	private void BuildGrid(Vector2Int size, int seed, int level)
	{
		this.downCells = new BeGoodCell[size.x, size.y - 1];
		this.upCells = new BeGoodCell[size.x - 1, size.y];

		// Create grid
		var cellSize = new Vector2(150, 128);
		var startingPosition = new Vector3(
			-((cellSize.x * size.x) + ((cellSize.x * 0.4f) * (size.x - 1))) / 2f + (cellSize.x / 2f),
			((cellSize.y / 2f) * size.y) - cellSize.y,
			0);

		this.sourceCell = null;
		for (int i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = CreateCell();
				cell.transform.localPosition = startingPosition + new Vector3(i * cellSize.x * 1.4f, -j * cellSize.y, 0);
				this.downCells[i, j] = cell;
			}
		}

		startingPosition = new Vector3(
			(cellSize.x * 0.7f) - ((cellSize.x * size.x) + ((cellSize.x * 0.4f) * (size.x - 1))) / 2f + (cellSize.x / 2f),
			((cellSize.y / 2f) * size.y) - (cellSize.y / 2f),
			0);

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = CreateCell();
				cell.transform.localPosition = startingPosition + new Vector3(i * cellSize.x * 1.4f, -j * cellSize.y, 0);
				this.upCells[i, j] = cell;
			}
		}

		// Set interconnetions
		for (int i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = this.downCells[i, j];
				var neighbors = new BeGoodCell[6];
				neighbors[(int)BeGoodCell.HexaDir.LeftTop] = j <= 0 ? null : this.downCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.LeftBottom] = j >= this.downCells.GetLength(1) - 1 ? null : this.downCells[i, j + 1];
				neighbors[(int)BeGoodCell.HexaDir.RightTop] = i >= this.upCells.GetLength(0) ? null : this.upCells[i, j];
				neighbors[(int)BeGoodCell.HexaDir.RightBottom] = i >= this.upCells.GetLength(0) ? null : this.upCells[i, j + 1];
				neighbors[(int)BeGoodCell.HexaDir.Middle] = i <= 0 ? null : this.upCells[i - 1, j];
				neighbors[(int)BeGoodCell.HexaDir.RightMiddle] = i <= 0 ? null : this.upCells[i - 1, j + 1];
				cell.SetNeighbors(neighbors);
			}
		}

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = this.upCells[i, j];
				var neighbors = new BeGoodCell[6];
				neighbors[(int)BeGoodCell.HexaDir.LeftTop] = j <= 0 ? null : this.upCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.LeftBottom] = j >= this.upCells.GetLength(1) - 1 ? null : this.upCells[i, j + 1];
				neighbors[(int)BeGoodCell.HexaDir.RightTop] = j <= 0 ? null : this.downCells[i + 1, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.RightBottom] = j >= this.upCells.GetLength(1) - 1 ? null : this.downCells[i + 1, j];
				neighbors[(int)BeGoodCell.HexaDir.Middle] = j <= 0 ? null : this.downCells[i, j - 1];
				neighbors[(int)BeGoodCell.HexaDir.RightMiddle] = j >= this.upCells.GetLength(1) - 1 ? null : this.downCells[i, j];
				cell.SetNeighbors(neighbors);
			}
		}

		// randomize
		var rnd = new System.Random(seed * level);
		// Seeded with seed * level, so each level of a run gets its own deterministic layout.
		BuildDepthGraph(rnd, out this.sourceCell, this.upCells, this.downCells);

		for (int i = 0; i < this.downCells.GetLength(0); i++)
		{
			for (var j = 0; j < this.downCells.GetLength(1); j++)
			{
				var cell = this.downCells[i, j];
				var rotateTimes = rnd.Next() % 6;
				for (int k = 0; k < rotateTimes; k++)
				{
					cell.Rotate(true);
				}
			}
		}

		for (int i = 0; i < this.upCells.GetLength(0); i++)
		{
			for (int j = 0; j < this.upCells.GetLength(1); j++)
			{
				var cell = this.upCells[i, j];
				var rotateTimes = rnd.Next() % 6;
				for (int k = 0; k < rotateTimes; k++)
				{
					cell.Rotate(true);
				}
			}
		}

		// Establishes Active flags for the scrambled state; the caller resets gameEvent
		// afterwards.
		OnCellRotated();
	}

	/// <summary>
	/// Breadth-style random growth: starting from the source's first link, it repeatedly takes a
	/// random frontier cell and links each free, unvisited neighbor with a one-in-three chance,
	/// adding that neighbor to the frontier.
	/// </summary>
	private void BuildSpreadGraph(System.Random rnd, BeGoodCell sourceCell, BeGoodCell[,] upCells, BeGoodCell[,] downCells)
	{
		var sourceGrid = rnd.Next() % 2 != 0 ? upCells : downCells;
		sourceCell = sourceGrid[rnd.Next() % sourceGrid.GetLength(0), rnd.Next() % sourceGrid.GetLength(1)];
		sourceCell.AlwaysActive = true;
		var inspectingCells = new List<BeGoodCell>();
		var closedCells = new List<BeGoodCell>();
		sourceCell.ConnectEachOther(sourceCell.GetFirstNeighborFrom(rnd.Next()));
		foreach(var neighbor in sourceCell.GetConnectedNeighbors())
		{
			inspectingCells.Add(neighbor);
		}

		closedCells.Add(sourceCell);
		while (inspectingCells.Count > 0)
		{
			var index = rnd.Next() % inspectingCells.Count;
			var cell = inspectingCells[index];
			closedCells.Add(cell);
			inspectingCells.RemoveAt(index);
			for (int k = 0; k < 6; k++)
			{
				if (rnd.Next() % 3 == 0 && cell.GetNeighbor((BeGoodCell.HexaDir)k) != null
					&& !cell.HasLink((BeGoodCell.HexaDir)k) && !closedCells.Contains(cell.GetNeighbor((BeGoodCell.HexaDir)k)))
				{
					cell.ConnectEachOther((BeGoodCell.HexaDir)k);
					inspectingCells.Add(cell.GetNeighbor((BeGoodCell.HexaDir)k));
				}
			}
		}
	}

	private void BuildDepthGraph(System.Random rnd, out BeGoodCell sourceCell, BeGoodCell[,] upCells, BeGoodCell[,] downCells)
	{
		var sourceGrid = rnd.Next() % 2 != 0 ? upCells : downCells;
		sourceCell = sourceGrid[rnd.Next() % sourceGrid.GetLength(0), rnd.Next() % sourceGrid.GetLength(1)];
		
		// Tints the source cell's Image so it stands apart from the other cells.
		ColorUtility.TryParseHtmlString("#FF8E8EFF", out var sourceColor);
		sourceCell.GetComponent<Image>().color = sourceColor;
		
		sourceCell.AlwaysActive = true;

		var inspectingCells = new List<BeGoodCell>();
		var closedCells = new List<BeGoodCell>();
		// The source gets one random link first; the depth-first walk then starts from the cell at
		// the other end of that link.
		sourceCell.ConnectEachOther(sourceCell.GetFirstNeighborFrom(rnd.Next()));

		inspectingCells.AddRange(sourceCell.GetConnectedNeighbors());

		closedCells.Add(sourceCell);

		// Only the first connected neighbor seeds the walk, and the source is already in
		// closedCells, so the walk never links back to it.
		ProcessCell(inspectingCells[0], 1, rnd, inspectingCells, closedCells);
	}

	/// <summary>
	/// Randomized depth-first walk: each unvisited neighbor is linked to the cell it was reached
	/// from before recursing into it. Cells reached earlier in the walk are skipped, so a cell is
	/// never linked into the walk twice.
	/// </summary>
	private void ProcessCell(BeGoodCell cell, int depth, System.Random rnd, List<BeGoodCell> inspectingCells, List<BeGoodCell> closedCells)
	{
		closedCells.Add(cell);
		// Sorting by random keys shuffles the neighbor order and consumes one rnd value per slot,
		// nulls included, which keeps the draw sequence fixed for a given grid.
		var neighbors = cell.GetNeighbors().OrderBy(x => rnd.Next()).ToList();
		while (neighbors.Count > 0)
		{
			var neighbor = neighbors[0];
			neighbors.RemoveAt(0);
			if (neighbor == null || closedCells.Contains(neighbor))
			{
				continue;
			}

			cell.ConnectEachOtherIfNeighbors(neighbor);

			ProcessCell(neighbor, depth + 1, rnd, inspectingCells, closedCells);
		}
	}

	/// <summary>
	/// Picked up by the polling loop of a running coroutine on the next frame.
	/// </summary>
	public void OnExitPressed()
	{
		this.gameEvent = BeAGoodAction.Exited;
	}

	public string GetStandardText()
	{
		return this.levelString;
	}

	public void SetStandardText(string standardText)
	{
		this.levelString = standardText;
	}

	public string GetDescription()
	{
		return string.Empty;
	}

	public string GetStringId()
	{
		// Fixed localization key for the level label text.
		return "BE.A.GOOD.CITIZEN.LEVEL";
	}
}
