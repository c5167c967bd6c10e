/*
 * Drives the main in-game menu: a canvas fades in and out while its eight buttons slide in from
 * the sides, and each button press is routed to the handler of the currently active chart. Awake
 * builds two reusable DOTween sequences, show and hide, from the buttons' resting positions at
 * that moment. Show and Hide replay those sequences as coroutines that yield until the animation
 * ends, and Show first refreshes each button's enabled look from its submenu. Instances register
 * themselves in a static list while enabled, and the first one to run Awake becomes the static
 * Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

///<summary>
/// Class <c>DryMenu</c> holds vital references
/// and serves as a basis for most of the user's
/// navigation between Dry's different menus.
///</summary>

[ExecuteInEditMode]
public class DryMenu : MonoBehaviour, IShowable, IMenuHandler {

    /// <summary>
    /// In Show, the IsOpenable results of the inventory, investigation, dialog options and city map
    /// decide whether their buttons are drawn as enabled; the citizen minigame is started directly
    /// by OnBeAGoodCitizenButton.
    /// </summary>
    [SerializeField]
    private DryInventory inventory;
    [SerializeField]
    private BeAGoodCitizen beAGoodCitizen;
    [SerializeField]
    private Investigation investigation;
    [SerializeField]
    private DialogOptionsMenu dialogOptions;
    [SerializeField]
    private CityMap cityMap;
    [SerializeField]
    private OptionsMenu optionsMenu;
    [SerializeField]
    private DryLog logMenu;
    [SerializeField]
    private DiaryViewer diaryMenu;

    /// <summary>
    /// Replaced in Awake with this object's own CanvasGroup, whose alpha, interactable and
    /// blocksRaycasts hold the menu's visible and input state.
    /// </summary>
    [SerializeField]
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Left-hand buttons slide in from offset units left of their resting x. Each needs its own
    /// CanvasGroup for fading and a DryMenuButton for SetEnabled.
    /// </summary>
    [SerializeField]
    private RectTransform mapButton, dialogButton, searchButton, inventoryButton, beAGoodCitizienButton;
    /// <summary>
    /// Right-hand buttons slide in from offset units right of their resting x, with the same
    /// component needs.
    /// </summary>
    [SerializeField]
    private RectTransform optionsButton, logButton, diaryButton;

    [SerializeField]
    private AudioClip openSound;
    [SerializeField]
    private AudioClip closeSound;

    /// <summary>
    /// Set by the first instance to run Awake and not replaced when later DryMenu objects wake.
    /// </summary>
    private static DryMenu instance;

    /// <summary>
    /// Shared by every DryMenu and holds only the instances that are currently enabled, maintained
    /// by OnEnable and OnDisable.
    /// </summary>
    private static List<DryMenu> activeDryMenus = new List<DryMenu>();

    public  DryInventory InventoryMenu { get { return inventory; } }

    public BeAGoodCitizen BeAGoodCitizenGame { get { return beAGoodCitizen; } }

    public Investigation Investigation { get { return investigation; } }

    public DialogOptionsMenu DialogOptions { get { return dialogOptions; } }

    public CityMap CityMap { get { return cityMap; } }

    public OptionsMenu OptionsMenu { get { return optionsMenu; } }

    public DryLog LogMenu { get { return logMenu; } }

    public DiaryViewer DiaryMenu { get { return diaryMenu; } }

    public static DryMenu Instance { get { return instance; } }

    /// <summary>
    /// Built once in Awake with auto-kill off, so Show and Hide can Restart them every time.
    /// </summary>
    private Sequence show, hide;

    /// <summary>
    /// Horizontal travel in local units. tweenDuration is each button's move and fade time in
    /// seconds and also spaces out their start times.
    /// </summary>
    private float offset = 300;
    private float tweenDuration = 0.4f;

    #region Active Menu Tracking

    public static List<DryMenu> ActiveDryMenus { get { return activeDryMenus; } }

    /// <summary>
    /// The Contains check keeps each instance in the list at most once.
    /// </summary>
    protected virtual void OnEnable() {
        // Add to the list of active menus if not already present
        if (!activeDryMenus.Contains(this)) {
            activeDryMenus.Add(this);
        }
    }

    protected virtual void OnDisable() {
        // Remove from the list of active menus
        activeDryMenus.Remove(this);
    }

    #endregion

    public void Awake() {
        if (instance == null) {
            instance = this;
        }

        canvasGroup = GetComponent<CanvasGroup>();
        // Start fully transparent and ignoring input; only the end of the show sequence turns
        // input back on.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;

        // Auto-kill off so the sequence survives completion and can be replayed.
        show = DOTween.Sequence();
        show.SetAutoKill(false);

        show.Insert(0, canvasGroup.DOFade(1, tweenDuration));
        // Zero-duration tweens at time 0 snap each button offset units outward and make it
        // transparent, so every replay starts from the same off-screen pose. The x values are read
        // here in Awake, which fixes the resting positions at this point.
        show.Insert(0, inventoryButton.DOLocalMoveX(inventoryButton.localPosition.x - offset, 0f));
        show.Insert(0, inventoryButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, beAGoodCitizienButton.DOLocalMoveX(beAGoodCitizienButton.localPosition.x - offset, 0f));
        show.Insert(0, beAGoodCitizienButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, searchButton.DOLocalMoveX(searchButton.localPosition.x - offset, 0f));
        show.Insert(0, searchButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, dialogButton.DOLocalMoveX(dialogButton.localPosition.x - offset, 0f));
        show.Insert(0, dialogButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, mapButton.DOLocalMoveX(mapButton.localPosition.x - offset, 0f));
        show.Insert(0, mapButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, optionsButton.DOLocalMoveX(optionsButton.localPosition.x + offset, 0f));
        show.Insert(0, optionsButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, logButton.DOLocalMoveX(logButton.localPosition.x + offset, 0f));
        show.Insert(0, logButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));
        show.Insert(0, diaryButton.DOLocalMoveX(diaryButton.localPosition.x + offset, 0f));
        show.Insert(0, diaryButton.GetComponent<CanvasGroup>().DOFade(0f, 0f));

        // Moves back to the resting x captured above. It is inserted at 0.0001 rather than 0 so it
        // begins after the zero-length snap. With tweenDuration 0.4 the left buttons start at
        // about 0, 0.1, 0.133, 0.267 and 0.4 seconds, so the map button finishes last at 0.8.
        show.Insert(0.0001f, inventoryButton.DOLocalMoveX(inventoryButton.localPosition.x, tweenDuration));
        show.Insert(0.0001f, inventoryButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration / 4, beAGoodCitizienButton.DOLocalMoveX(beAGoodCitizienButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration / 4, beAGoodCitizienButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration / 3, searchButton.DOLocalMoveX(searchButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration / 3, searchButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration * 2 / 3, dialogButton.DOLocalMoveX(dialogButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration * 2 / 3, dialogButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration, mapButton.DOLocalMoveX(mapButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration, mapButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));

        // Right-hand buttons use the same stagger but start at tweenDuration / 3, so options
        // enters together with search, log with dialog, and diary with map.
        show.Insert(0 + tweenDuration / 3, optionsButton.DOLocalMoveX(optionsButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration / 3, optionsButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration * 2 / 3, logButton.DOLocalMoveX(logButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration * 2 / 3, logButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));
        show.Insert(0 + tweenDuration, diaryButton.DOLocalMoveX(diaryButton.localPosition.x, tweenDuration));
        show.Insert(0 + tweenDuration, diaryButton.GetComponent<CanvasGroup>().DOFade(1f, tweenDuration));

        // Appended after the last tweens, which end at 2 × tweenDuration, so clicks are accepted
        // only once the menu has fully arrived.
        show.AppendCallback(() => { canvasGroup.interactable = true; canvasGroup.blocksRaycasts = true; });

        // InQuad easing is set on the sequence as a whole, so the entire hide timeline speeds up
        // as it goes.
        hide = DOTween.Sequence().SetEase(Ease.InQuad);
        hide.SetAutoKill(false);

        // Appended while the sequence is still empty, so it sits at time 0 and cuts off input as
        // soon as hiding starts.
        hide.AppendCallback(() => { canvasGroup.interactable = false; canvasGroup.blocksRaycasts = false; });

        // The hide order reverses the show order: map leaves first and inventory last. Each button
        // returns to the off-screen x computed from its resting position in Awake.
        hide.Insert(0f, mapButton.DOLocalMoveX(mapButton.localPosition.x - offset, tweenDuration));
        hide.Insert(0f, mapButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration / 3, dialogButton.DOLocalMoveX(dialogButton.localPosition.x - offset, tweenDuration));
        hide.Insert(0f + tweenDuration / 3, dialogButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration * 2 / 3, searchButton.DOLocalMoveX(searchButton.localPosition.x - offset, tweenDuration));
        hide.Insert(0f + tweenDuration * 2 / 3, searchButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration, beAGoodCitizienButton.DOLocalMoveX(beAGoodCitizienButton.localPosition.x - offset, tweenDuration));
        // The citizen button's fade starts at three quarters of tweenDuration, slightly before its
        // move begins at tweenDuration.
        hide.Insert(0f + tweenDuration * 3 / 4, beAGoodCitizienButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration, inventoryButton.DOLocalMoveX(inventoryButton.localPosition.x - offset, tweenDuration));
        hide.Insert(0f + tweenDuration, inventoryButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));

        // On the right, diary leaves first, then log at half of tweenDuration, then options at
        // tweenDuration.
        hide.Insert(0f, diaryButton.DOLocalMoveX(diaryButton.localPosition.x + offset, tweenDuration));
        hide.Insert(0f, diaryButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration / 2, logButton.DOLocalMoveX(logButton.localPosition.x + offset, tweenDuration));
        hide.Insert(0f + tweenDuration / 2, logButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));
        hide.Insert(0f + tweenDuration, optionsButton.DOLocalMoveX(optionsButton.localPosition.x + offset, tweenDuration));
        hide.Insert(0f + tweenDuration, optionsButton.GetComponent<CanvasGroup>().DOFade(0f, tweenDuration));

        // The whole canvas fades last, from tweenDuration to 2 × tweenDuration, after every button
        // has begun leaving.
        hide.Insert(0f + tweenDuration, canvasGroup.DOFade(0f, tweenDuration));
    }

    #region IShowable implementation

    public IEnumerator Show(Action onComplete = null) {
        // A button whose submenu reports it cannot open shows its disabled label. Options, log,
        // diary and citizen are always set enabled.
        inventoryButton.GetComponent<DryMenuButton>().SetEnabled(inventory.IsOpenable());
        searchButton.GetComponent<DryMenuButton>().SetEnabled(investigation.IsOpenable());
        dialogButton.GetComponent<DryMenuButton>().SetEnabled(dialogOptions.IsOpenable());
        mapButton.GetComponent<DryMenuButton>().SetEnabled(cityMap.IsOpenable());
        optionsButton.GetComponent<DryMenuButton>().SetEnabled(true);
        logButton.GetComponent<DryMenuButton>().SetEnabled(true);
        diaryButton.GetComponent<DryMenuButton>().SetEnabled(true);
        beAGoodCitizienButton.GetComponent<DryMenuButton>().SetEnabled(true);
        // The citizen button is also deactivated outright unless the Inventory singleton reports
        // the minigame as available.
        beAGoodCitizienButton.gameObject.SetActive(Inventory.Instance.BeAGoodCitizenAvailable);

        // Restart replays from time 0, so calling Show mid-animation snaps everything back to the
        // starting pose.
        show.Restart();

        DryAudio.Instance.PlaySound(openSound);

        // The coroutine waits here until the whole sequence, including the input callback at its
        // end, has played.
        yield return show.WaitForCompletion();

        // The active chart's handler is notified only after the animation finishes, and then the
        // caller's callback runs.
        OnMenuShown();

        if (onComplete != null) {
            onComplete();
        }
    }

    /// <summary>
    /// Unlike Show, this does not notify the chart handler. onComplete runs only after the full
    /// hide animation.
    /// </summary>
    public IEnumerator Hide(Action onComplete = null) {
        hide.Restart();
        DryAudio.Instance.PlaySound(closeSound);

        yield return hide.WaitForCompletion();

        if (onComplete != null) {
            onComplete();
        }
    }

    #endregion

    #region IMenuHandler implementation

    /// <summary>
    /// Each IMenuHandler method forwards to the handler of DryState.ActiveChart and passes this
    /// menu so that handler can act on it; the citizen button is handled here instead.
    /// </summary>
    public void OnMenuShown() {
        DryState.ActiveChart.MenuHandler.OnMenuShown(this);
    }

    public void OnSearchButton() {
        DryState.ActiveChart.MenuHandler.OnSearchButton(this);
    }

    public void OnInventoryButton() {
        DryState.ActiveChart.MenuHandler.OnInventoryButton(this);
    }

    /// <summary>
    /// Hide is started as a coroutine but not awaited, so the minigame starts while the menu
    /// animates out. The callback given to StartGameCommand runs Show again, which re-reads every
    /// button's state.
    /// </summary>
    public void OnBeAGoodCitizenButton() {
        // Hide the menu while the game is active
        StartCoroutine(Hide());
        // Start the BeAGoodCitizen game and set up its exit callback
        beAGoodCitizen.StartGameCommand(() => {
            // Show the menu once the game is finished
            StartCoroutine(Show());
        });
    }

    public void OnDialogsButton() {
        DryState.ActiveChart.MenuHandler.OnDialogsButton(this);
    }

    public void OnMapButton() {
        DryState.ActiveChart.MenuHandler.OnMapButton(this);
    }

    public void OnOptionsButton() {
        DryState.ActiveChart.MenuHandler.OnOptionsButton(this);
    }

    public void OnLogButton() {
        DryState.ActiveChart.MenuHandler.OnLogButton(this);
    }

    public void OnDiaryButton() {
        DryState.ActiveChart.MenuHandler.OnDiaryButton(this);
    }

    #endregion
}
