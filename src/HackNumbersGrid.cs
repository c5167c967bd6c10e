/*
 * Runs two grid puzzles on a fading UI panel, each as a coroutine that builds cells and handles
 * under one container, scrambles them, fades in, waits until the puzzle is solved, then fades out,
 * destroys what it built and passes the given Fungus block to a callback. In the numbers puzzle
 * the player picks a row or column handle and adds or subtracts one from its unlocked cells until
 * each row's sum equals a target sum. In the bits puzzle the player picks a 2x2 handle and flips
 * its cells until each row matches a hidden copy of the starting pattern, which opens that row's
 * lock. Both modes share the grid, handle and selectedHandle fields and a completed flag that
 * button listeners set and the coroutine polls every frame. Starting a puzzle replaces that shared
 * state and all button listeners, so two puzzles running at once would mix their state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The CanvasGroup is required because Awake fades it and toggles its input flags to show and hide
/// the whole puzzle.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class HackNumbersGrid : MonoBehaviour
{
    [SerializeField] RectTransform gridContainer = null;
    /// <summary>
    /// Parent of every cell, handle and lock a puzzle creates; cleanup destroys all of its
    /// children.
    /// </summary>
    [SerializeField] RectTransform gridCellsContainer = null;
    /// <summary>
    /// Used for grid cells and also for the sum and sequence cells, so it needs HackNumbersCell and
    /// RectTransform components.
    /// </summary>
    [SerializeField] GameObject cellPrefab = null;
    /// <summary>
    /// Needs a HackNumbersHandle; its RectTransform size offsets where numbers-puzzle handles are
    /// placed.
    /// </summary>
    [SerializeField] GameObject handlePrefab = null;
    [SerializeField] GameObject lockPrefab = null;

    // Buttons
    [SerializeField] HackNumbersPlusMinus buttons = null;
    /// <summary>
    /// Each puzzle replaces this button's listener with one that restores that puzzle's scrambled
    /// start.
    /// </summary>
    [SerializeField] Button reset = null;

    // Sim
    [SerializeField] HackNumbersSim sim = null;

    // Audio
    [SerializeField] AudioClip tapSound = null;
    [SerializeField] AudioClip completeSound = null;

    // Internal vars
    HackNumbersCell[,] grid = null;
    /// <summary>
    /// One cell per row showing the live sum of that row (numbers puzzle).
    /// </summary>
    HackNumbersCell[] current = null;
    /// <summary>
    /// One cell per row holding that row's target sum (numbers puzzle).
    /// </summary>
    HackNumbersCell[] expected = null;
    /// <summary>
    /// Hidden target pattern for the bits puzzle, same shape as grid.
    /// </summary>
    HackNumbersCell[,] sequences = null;
    /// <summary>
    /// One lock per row in the bits puzzle; a lock opens when its row matches the target.
    /// </summary>
    List<HackNumbersLock> locks = null;
    /// <summary>
    /// Last handle the player clicked; the plus, minus and switch buttons act on its Selection.
    /// </summary>
    HackNumbersHandle selectedHandle = null;
    /// <summary>
    /// Every handle of the current puzzle, the pool RandomSelection draws from when scrambling.
    /// </summary>
    List<HackNumbersHandle> handles = null;
    /// <summary>
    /// Row handles in the numbers puzzle; the bits puzzle adds its 2x2 handles to vHandles instead.
    /// </summary>
    List<HackNumbersHandle> hHandles = null;
    List<HackNumbersHandle> vHandles = null;

    // Tweens
    private Sequence show;
    /// <summary>
    /// Both sequences are kept alive with autokill off so Restart can replay them for each puzzle.
    /// </summary>
    private Sequence hide;

    // Active flag
    bool completed = false;

    // Components
    CanvasGroup canvasGroup;

    // Singleton
    static HackNumbersGrid instance;
    /// <summary>
    /// Only the first instance to wake is stored; any later one runs but is not reachable here.
    /// </summary>
    public static HackNumbersGrid Instance { get { return instance; } }

    void Awake()
    {
        if (Instance == null)
        {
            instance = this;
        }

        // Fade duration in seconds, shared by show and hide.
        var time = 1f;
        canvasGroup = GetComponent<CanvasGroup>();
        // The panel starts invisible and ignores clicks until a puzzle calls show.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
        show = DOTween.Sequence();
        show.SetAutoKill(false);
        show.Append(canvasGroup.DOFade(1.0f, time));
        // Input turns on only after the fade-in ends, so clicks during the fade are ignored.
        show.AppendCallback(() => { canvasGroup.interactable = true; canvasGroup.blocksRaycasts = true; });
        hide = DOTween.Sequence();
        hide.SetAutoKill(false);
        // Input turns off before the fade-out starts.
        hide.AppendCallback(() => { canvasGroup.interactable = false; canvasGroup.blocksRaycasts = false; });
        hide.Append(canvasGroup.DOFade(0.0f, time));
    }

    /// <summary>
    /// Builds a gridHeight-by-gridWidth sums puzzle and only finishes after the solved panel has
    /// hidden and been cleared, then calls onComplete with clear.
    /// </summary>
    public IEnumerator StartNumbersPuzzle(int gridWidth, int gridHeight, Block clear, System.Action<Block> onComplete = null)
    {
        completed = false;

        sim.Move();
        sim.GetComponent<CanvasGroup>().alpha = 1;

        // Reset values
        var resetValues = new int[gridHeight, gridWidth];

        // Reset buttons events
        buttons.PlusButton.onClick.RemoveAllListeners();
        buttons.PlusButton.transform.parent.gameObject.SetActive(true);
        buttons.MinusButton.onClick.RemoveAllListeners();
        buttons.MinusButton.transform.parent.gameObject.SetActive(true);
        buttons.SwitchButton.onClick.RemoveAllListeners();
        buttons.SwitchButton.transform.parent.gameObject.SetActive(false);
        // Listeners from an earlier puzzle hold that puzzle's resetValues, so they are removed
        // before new ones are added.
        reset.onClick.RemoveAllListeners();
        buttons.PlusButton.onClick.AddListener(() => {
            if (selectedHandle != null) {
                PlusOneToSelection(selectedHandle.Selection);
                // The solved check runs only after plus and minus presses; reset does not call it.
                NumbersCompleteCheck();
                DryAudio.Instance.PlaySound(tapSound, 1);
            }
        });
        buttons.MinusButton.onClick.AddListener(() => {
            if (selectedHandle != null) {
                MinusOneToSelection(selectedHandle.Selection);
                NumbersCompleteCheck();
                DryAudio.Instance.PlaySound(tapSound, 1);
            }
        });
        // Restores the scrambled start, locked cells included, and recomputes sums; grid is read
        // at click time, after the assignment below.
        reset.onClick.AddListener(() => {
            DryAudio.Instance.PlaySound(tapSound, 1);
            for (int row = 0; row < grid.GetLength(0); row++) {
                for (int col = 0; col < grid.GetLength(1); col++) {
                    grid[row, col].Number = resetValues[row, col];
                }
            }
            UpdateCurrentSums();
        });

        grid = new HackNumbersCell[gridHeight, gridWidth];
        current = new HackNumbersCell[gridHeight];
        expected = new HackNumbersCell[gridHeight];
        handles = new List<HackNumbersHandle>();
        hHandles = new List<HackNumbersHandle>();
        vHandles = new List<HackNumbersHandle>();
        // Counts locked cells per column so no column gets more than two.
        var lockedCellsInCols = new int[gridWidth];

        // Create game objects
        for (int row = 0; row < grid.GetLength(0); row++) {

            // Select locked col
            int lockedCol = 0;
            // Random.Range with ints excludes the maximum, so any column index can be picked;
            // columns already holding two locked cells are retried, leaving exactly one locked
            // cell per row.
            do {
                lockedCol = Random.Range(0, grid.GetLength(1));
            } while (lockedCellsInCols[lockedCol] > 1);
            lockedCellsInCols[lockedCol]++;

            for (int col = 0; col < grid.GetLength(1); col++) {
                var cell = Instantiate(cellPrefab, gridCellsContainer, false).GetComponent<HackNumbersCell>();

                // Set position of cell according to width
                var cellRT = cell.GetComponent<RectTransform>();
                // For a 100x80 cell and gridWidth 4, cell (row 1, col 2) lands at x = 160 - 200 +
                // 43 = 3, y = 80 + 80 = 160; each column rises half a cell, slanting the grid.
                cell.transform.localPosition = new Vector3((col * cellRT.sizeDelta.x * 0.8f) - (gridWidth * cellRT.sizeDelta.x / 2f) + 43f, row * cellRT.sizeDelta.y + (col * cellRT.sizeDelta.y / 2f));

                // Is locked col?
                if (col == lockedCol) {
                    // Plus and minus skip locked cells, so their value never changes during
                    // scramble or play.
                    cell.Locked = true;
                }

                grid[row, col] = cell;
            }

            // Create current total cells
            var c = Instantiate(cellPrefab, gridCellsContainer, false);
            var crt = c.GetComponent<RectTransform>();
            // The current-sum cell sits two cell widths right of the row's last cell, at the same
            // height.
            c.transform.localPosition = new Vector3(grid[row, grid.GetLength(1) - 1].transform.localPosition.x + crt.sizeDelta.x * 2, grid[row, grid.GetLength(1) - 1].transform.localPosition.y);
            current[row] = c.GetComponent<HackNumbersCell>();

            // Create expected total cells
            c = Instantiate(cellPrefab, gridCellsContainer, false);
            crt = c.GetComponent<RectTransform>();
            // The target cell sits a further 0.8 width right and half a cell lower, following the
            // slant.
            c.transform.localPosition = new Vector3(current[row].transform.localPosition.x + crt.sizeDelta.x * 0.8f, grid[row, grid.GetLength(1) - 1].transform.localPosition.y - (crt.sizeDelta.y / 2));
            expected[row] = c.GetComponent<HackNumbersCell>();
        }

        // Setup buttons
        buttons.transform.localPosition = new Vector3(267, 0);

        // Create vertical handles
        for (int col = 0; col < grid.GetLength(1); col++) {
            var rt = handlePrefab.GetComponent<RectTransform>();
            // The highest row index has the largest y, so each column handle sits above the
            // column's top cell and selects the whole column.
            var handle = CreateHandle(gridCellsContainer, new Vector3(grid[grid.GetLength(0) - 1, col].transform.localPosition.x, grid[grid.GetLength(0) - 1, col].transform.localPosition.y + rt.sizeDelta.y + 20), Quaternion.Euler(0, 0, 0), col, false);
            handles.Add(handle);
            vHandles.Add(handle);
        }

        // Create horizontal handles
        for (int row = 0; row < grid.GetLength(0); row++) {
            var rt = handlePrefab.GetComponent<RectTransform>();
            // Each row handle sits left of column 0, rotated 120 degrees and mirrored below, and
            // selects the whole row.
            var handle = CreateHandle(gridCellsContainer, new Vector3(grid[row, 0].transform.localPosition.x - rt.sizeDelta.x - 4, grid[row, 0].transform.localPosition.y - 48), Quaternion.Euler(0, 0, 120), row, true);
            handle.transform.localScale = new Vector3(-1, 1, 1);
            handles.Add(handle);
            hHandles.Add(handle);
        }

        // Randomise grid
        for (int row = 0; row < grid.GetLength(0); row++) {
            var sum = 0;
            for (int col = 0; col < grid.GetLength(1); col++) {
                // Values run from -5 to 4 because the int maximum is excluded.
                var value = Random.Range(-5, 5);
                sum += value;
                grid[row, col].Number = value;
            }
            // The targets are the pre-scramble sums, so a solution always exists: each scramble
            // step can be undone by the opposite button on the same handle.
            expected[row].Number = sum;
        }

        // Random plus or minus
        var plus = Random.Range(12, 30);
        var minus = Random.Range(12, 30);
        for (int rnd = 0; rnd < plus; rnd++) {
            var selection = RandomSelection();
            PlusOneToSelection(selection);
        }
        for (int rnd = 0; rnd < minus; rnd++) {
            var selection = RandomSelection();
            MinusOneToSelection(selection);
        }

        // Copy values
        for (int row = 0; row < grid.GetLength(0); row++) {
            for (int col = 0; col < grid.GetLength(1); col++) {
                // Snapshot of the scrambled grid that the reset listener restores.
                resetValues[row, col] = grid[row, col].Number;
            }
        }

        // Show
        show.Restart(true);
        // Polling starts only once the fade-in has finished.
        yield return show.WaitForCompletion();

        // Wait
        while (!completed) {
            yield return null;
        }

        // Input disabled
        canvasGroup.interactable = false;

        // Wait before play sound
        yield return new WaitForSeconds(0.5f);

        // Sound
        DryAudio.Instance.PlaySound(completeSound, 1);

        // Wait to hide
        yield return new WaitForSeconds(3);

        // Hide
        hide.Restart(true);
        yield return hide.WaitForCompletion();

        // Stop sim
        sim.Stop();

        // Destroy all puzzle elements
        foreach (var childTransform in gridCellsContainer.GetComponentsInChildren<RectTransform>()) {
            if (gridCellsContainer != childTransform) {
                Destroy(childTransform.gameObject);
            }
        }

        // Check update block to run
        if (onComplete != null) {
            onComplete(clear);
        }
    }

    /// <summary>
    /// Compares each row's live sum with its target and stops at the first mismatch; it sets
    /// completed only when all rows match and never clears it.
    /// </summary>
    void NumbersCompleteCheck()
    {
        for (int i = 0; i < grid.GetLength(0); i++) {
            if (current[i].Number != expected[i].Number) {
                return;
            }
        }

        completed = true;
    }

    /// <summary>
    /// Builds a gridHeight-by-gridWidth bit-flipping puzzle with the same show, wait, hide and
    /// callback flow as the numbers puzzle.
    /// </summary>
    public IEnumerator StartBitsPuzzle(int gridWidth, int gridHeight, Block clear, System.Action<Block> onComplete = null)
    {
        // The sim is only hidden here; this mode neither moves nor stops it.
        sim.GetComponent<CanvasGroup>().alpha = 0;

        // Reset values
        var resetValues = new int[gridHeight, gridWidth];

        // Reset buttons events
        buttons.PlusButton.onClick.RemoveAllListeners();
        buttons.PlusButton.transform.parent.gameObject.SetActive(false);
        buttons.MinusButton.onClick.RemoveAllListeners();
        buttons.MinusButton.transform.parent.gameObject.SetActive(false);
        buttons.SwitchButton.onClick.RemoveAllListeners();
        buttons.SwitchButton.transform.parent.gameObject.SetActive(true);
        reset.onClick.RemoveAllListeners();
        buttons.SwitchButton.onClick.AddListener(() => {
            if (selectedHandle != null) {
                SwitchSelection(selectedHandle.Selection);
                DryAudio.Instance.PlaySound(tapSound, 1);
            }
        });
        // UpdateLockStates also runs the solved check, so a reset that restores a matching grid
        // completes the puzzle.
        reset.onClick.AddListener(() => {
            DryAudio.Instance.PlaySound(tapSound, 1);
            for (int row = 0; row < grid.GetLength(0); row++) {
                for (int col = 0; col < grid.GetLength(1); col++) {
                    grid[row, col].Number = resetValues[row, col];
                }
            }
            UpdateLockStates();
        });

        grid = new HackNumbersCell[gridHeight, gridWidth];
        sequences = new HackNumbersCell[gridHeight, gridWidth];
        locks = new List<HackNumbersLock>();
        handles = new List<HackNumbersHandle>();
        hHandles = new List<HackNumbersHandle>();
        vHandles = new List<HackNumbersHandle>();

        // Create game objects
        for (int row = 0; row < grid.GetLength(0); row++) {
            for (int col = 0; col < grid.GetLength(1); col++) {
                var cell = Instantiate(cellPrefab, gridCellsContainer, false).GetComponent<HackNumbersCell>();

                // Set position of cell according to width
                var cellRT = cell.GetComponent<RectTransform>();
                // Unlike the numbers grid there is no slant; rows start 200 units up.
                cell.transform.localPosition = new Vector3((col * cellRT.sizeDelta.x * 1f) - (gridWidth * cellRT.sizeDelta.x / 2f) + 43f, row * cellRT.sizeDelta.y + 200);

                grid[row, col] = cell;

                // Create sequence version of grid
                cell = Instantiate(cellPrefab, gridCellsContainer, false).GetComponent<HackNumbersCell>();
                // Target cells are laid out on a fixed 88 by 80 spacing to the right and disabled
                // below, so they are only compared, never shown.
                cell.transform.localPosition = new Vector3(((grid.GetLength(1) + 1) * 88) + 64 + 24 - (gridWidth * 88 / 2f) + (col * 88), (row * 80));
                sequences[row, col] = cell;

                cell.gameObject.SetActive(false);
            }

            // Create locks
            var l = Instantiate(lockPrefab, gridCellsContainer, false);
            var rt = grid[row, grid.GetLength(1) - 1].GetComponent<RectTransform>();
            // Each row's lock sits 20 units past the right edge of the row's last cell.
            l.transform.localPosition = new Vector3(rt.localPosition.x + rt.sizeDelta.x + 20, rt.localPosition.y + 4);
            locks.Add(l.GetComponent<HackNumbersLock>());
        }

        // Setup buttons
        buttons.transform.localPosition = new Vector3(0, 0);

        // Create handles
        for (int row = 0; row < grid.GetLength(0) - 1; row++) {
            for (int col = 0; col < grid.GetLength(1) - 1; col++) {
                var handle = CreateRectHandle(gridCellsContainer, new Vector3(grid[row, col].transform.localPosition.x + grid[row, col].GetComponent<RectTransform>().sizeDelta.x / 2f, grid[row, col].transform.localPosition.y + 64), Quaternion.Euler(0, 0, 0), row, col);
                handles.Add(handle);
                vHandles.Add(handle);
            }
        }

        // Randomise grid
        for (int row = 0; row < grid.GetLength(0); row++) {
            for (int col = 0; col < grid.GetLength(1); col++) {
                var value = Random.Range(0, 2);
                grid[row, col].Number = value;
                // The target is the starting pattern, so undoing the flips solves the puzzle.
                sequences[row, col].Number = value;
            }
        }

        // Performs at least 40 to 59 random flips and keeps flipping while any row's lock is open,
        // so no row starts solved.
        for (int rnd = Random.Range(40, 60); HasUnlockedLocks() || rnd > 0; rnd--) {
            var selection = RandomSelection();
            SwitchSelection(selection);
        }

        // Copy values
        for (int row = 0; row < grid.GetLength(0); row++) {
            for (int col = 0; col < grid.GetLength(1); col++) {
                resetValues[row, col] = grid[row, col].GetComponent<HackNumbersCell>().Number;
            }
        }

        // Show
        completed = false;
        show.Restart(true);
        yield return show.WaitForCompletion();

        // Wait
        while (!completed) {
            yield return null;
        }
        // Clears the highlight from the cells of the last handle the player chose.
        foreach (var c in selectedHandle.Selection) {
            c.OnDeselect();
        }

        // Input disabled
        canvasGroup.interactable = false;

        // Wait before play sound
        yield return new WaitForSeconds(0.5f);

        // Sound
        DryAudio.Instance.PlaySound(completeSound, 1);

        // Wait to hide
        yield return new WaitForSeconds(3);

        // Hide
        hide.Restart(true);
        yield return hide.WaitForCompletion();

        // Destroy all puzzle elements
        // Inactive ones too: the hidden sequence cells are puzzle elements.
        foreach (var childTransform in gridCellsContainer.GetComponentsInChildren<RectTransform>(true)) {
            if (gridCellsContainer != childTransform) {
                Destroy(childTransform.gameObject);
            }
        }

        // Check update block to run
        if (onComplete != null) {
            onComplete(clear);
        }
    }

    /// <summary>
    /// Toggles each unlocked cell, then refreshes every lock and the solved check; the scramble
    /// uses this path too.
    /// </summary>
    public void SwitchSelection(HackNumbersCell[] selection)
    {
        foreach (var c in selection) {
            if (!c.Locked) c.Switch();
        }

        UpdateLockStates();
    }

    /// <summary>
    /// Adds one to each unlocked cell and recomputes all row sums.
    /// </summary>
    public void PlusOneToSelection(HackNumbersCell[] selection)
    {
        foreach (var c in selection) {
            if (!c.Locked) c.PlusOne();
        }

        UpdateCurrentSums();
    }

    /// <summary>
    /// Subtracts one from each unlocked cell and recomputes all row sums.
    /// </summary>
    public void MinusOneToSelection(HackNumbersCell[] selection)
    {
        foreach (var c in selection) {
            if (!c.Locked) c.MinusOne();
        }

        UpdateCurrentSums();
    }

    /// <summary>
    /// Recomputes every row, not just the rows the last selection touched.
    /// </summary>
    void UpdateCurrentSums()
    {
        for (int row = 0; row < grid.GetLength(0); row++) {
            var sum = 0;
            for (int col = 0; col < grid.GetLength(1); col++) {
                sum += grid[row, col].Number;
            }

            current[row].Number = sum;
        }
    }

    /// <summary>
    /// A row's lock opens only if every cell equals its target: a row 1,0,1 against 1,1,1 has 2 of
    /// 3 matches, so its lock closes.
    /// </summary>
    void UpdateLockStates()
    {
        for (int row = 0; row < grid.GetLength(0); row++) {
            var sum = 0;
            for (int col = 0; col < grid.GetLength(1); col++) {
                if (grid[row, col].Number == sequences[row, col].Number) {
                    sum += 1;
                }
            }

            if (sum == sequences.GetLength(1)) {
                locks[row].Open();
            } else {
                locks[row].Close();
            }
        }

        BitsCompleteCheck();
    }

    /// <summary>
    /// Sets completed only when every lock reports Unlocked; it never sets the flag back to false.
    /// </summary>
    void BitsCompleteCheck()
    {
        var complete = true;
        foreach (var _lock in locks) {
            if (!_lock.Unlocked) {
                complete = false;
                break;
            }
        }

        if (complete) {
            completed = true;
        }
    }

    /// <summary>
    /// True if at least one lock is open; this keeps the bits scramble running.
    /// </summary>
    bool HasUnlockedLocks()
    {
        foreach (var _lock in locks) {
            if (_lock.Unlocked) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks uniformly among all handles of the current puzzle and returns that handle's Selection.
    /// </summary>
    public HackNumbersCell[] RandomSelection()
    {
        return handles[Random.Range(0, handles.Count)].Selection;
    }

    /// <summary>
    /// Draws only from row handles, which exist in the numbers puzzle.
    /// </summary>
    public HackNumbersCell[] RandomHorizontalSelection()
    {
        return hHandles[Random.Range(0, hHandles.Count)].Selection;
    }

    public HackNumbersCell[] RandomVerticalSelection()
    {
        return vHandles[Random.Range(0, vHandles.Count)].Selection;
    }

    /// <summary>
    /// Walks diagonally from the start cell until it leaves the grid: in a 3x3 grid, (2,0) upwards
    /// and rightwards gives (2,0), (1,1), (0,2).
    /// </summary>
    HackNumbersCell[] CreateDiagonalSelection(int row, int col, bool upwards, bool rightwards)
    {
        var selection = new List<HackNumbersCell>();

        while (row < grid.GetLength(0) && col < grid.GetLength(1) && row >= 0 && col >= 0) {
            selection.Add(grid[row, col]);
            if (upwards) row--;
            else row++;
            if (rightwards) col++;
            else col--;
        }

        return selection.ToArray();
    }

    /// <summary>
    /// A horizontal selection is the whole row index, left to right; otherwise it is the whole
    /// column index, bottom row first.
    /// </summary>
    HackNumbersCell[] CreateSelection(int index, bool horizontal)
    {
        var selection = new List<HackNumbersCell>();

        int row = (!horizontal) ? 0 : index;
        int col = (!horizontal) ? index : 0;

        while (row < grid.GetLength(0) && col < grid.GetLength(1) && row >= 0 && col >= 0) {
            selection.Add(grid[row, col]);
            if (horizontal) col++;
            else row++;
        }

        return selection.ToArray();
    }

    /// <summary>
    /// Returns the block whose lowest-index corner is (row, col), so the caller must keep row+1 and
    /// col+1 inside the grid.
    /// </summary>
    HackNumbersCell[] CreateRectSelection(int row, int col)
    {
        var selection = new List<HackNumbersCell>();

        selection.Add(grid[row, col]);
        selection.Add(grid[row + 1, col]);
        selection.Add(grid[row, col + 1]);
        selection.Add(grid[row + 1, col + 1]);

        return selection.ToArray();
    }

    HackNumbersHandle CreateHandle(RectTransform parent, Vector3 position, Quaternion rotation, int index, bool horizontal)
    {
        // Instantiate places the object in world space, so the local position is set again below.
        var g = Instantiate(handlePrefab, position, rotation, parent);
        g.transform.localPosition = position;
        var handle = g.GetComponent<HackNumbersHandle>();

        handle.Init(CreateSelection(index, horizontal));

        // Add button event
        handle.Button.onClick.AddListener(() => {
            if (selectedHandle != null) {
                foreach (var c in selectedHandle.Selection) {
                    c.OnDeselect();
                }
            }
            foreach (var c in handle.Selection) {
                if (!c.Locked) c.OnSelect();
            }
            selectedHandle = handle;
        });

        return handle;
    }

    HackNumbersHandle CreateRectHandle(RectTransform parent, Vector3 position, Quaternion rotation, int row, int col)
    {
        // As in CreateHandle, the position passed to Instantiate is world space and is replaced by
        // the local one.
        var g = Instantiate(handlePrefab, position, rotation, parent);
        g.transform.localPosition = position;
        var handle = g.GetComponent<HackNumbersHandle>();

        handle.Init(CreateRectSelection(row, col));

        // Add button event
        handle.Button.onClick.AddListener(() => {
            if (selectedHandle != null) {
                foreach (var c in selectedHandle.Selection) {
                    c.OnDeselect();
                }
            }
            foreach (var c in handle.Selection) {
                if (!c.Locked) c.OnSelect();
            }
            selectedHandle = handle;
        });

        return handle;
    }

    HackNumbersHandle CreateDiagonalHandle(int row, int col, bool upwards, bool rightwards)
    {
        // Parented to this component's own transform rather than the cell container, and placed on
        // the start cell's local position.
        var g = Instantiate(handlePrefab, transform, false);
        g.transform.localPosition = grid[row, col].transform.localPosition;
        var handle = g.GetComponent<HackNumbersHandle>();

        handle.Init(CreateDiagonalSelection(row, col, upwards, rightwards));

        // Add button event
        handle.Button.onClick.AddListener(() => {
            if (selectedHandle != null) {
                foreach (var c in selectedHandle.Selection) {
                    c.OnDeselect();
                }
            }
            // Unlike the row, column and 2x2 handles, this highlights locked cells too.
            foreach (var c in handle.Selection) {
                c.OnSelect();
            }
            selectedHandle = handle;
        });

        return handle;
    }
}
