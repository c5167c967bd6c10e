/*
 * Inventory window: Show fills the item buttons from the inventory's owned items, plays an
 * optional sound, opens the base window, re-enables the main panel and resets the item preview to
 * empty. Category windows are opened and closed through InventoryCategories, which slides the
 * shared Position transform. Button presses are forwarded to the active chart's inventory handler.
 * A session flag lets one coroutine open the window while another waits for CloseSession before
 * hiding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class DryInventory : DryWindow, IInventoryHandler, IOpenable {
    [SerializeField]
    private Documents documents;

    [SerializeField]
    private Biographies biographies;

    [SerializeField]
    private RectTransform position;

    [SerializeField]
    private ItemPreviewSpawner itemPreview;

    [SerializeField]
    private CanvasGroup notInteractableOnCategory;

    [SerializeField]
    protected InventoryCategories categories;

    [SerializeField]
    protected GameObject itemsContainer;

    [SerializeField]
    private AudioClip openSound;

    [SerializeField]
    private AudioClip closeSound;

    [SerializeField]
    private AudioClip buttonSound;

    /// <summary>
    /// Holds the first instance to wake; later instances do not replace it.
    /// </summary>
    private static DryInventory instance;
    /// <summary>
    /// Registry of enabled inventories, kept free of duplicates by OnEnable, with each object
    /// removed again by OnDisable.
    /// </summary>
    private static List<DryInventory> activeInventories = new List<DryInventory>();
    /// <summary>
    /// Set by OpenSession and cleared by CloseSession; WaitSession polls it.
    /// </summary>
    private bool session = false;

    public Documents Documents
    {
        get { return documents; }
    }

    public Biographies Biographies
    {
        get { return biographies; }
    }

    public RectTransform Position
    {
        get { return position; }
    }

    public ItemPreviewSpawner ItemPreview
    {
        get { return itemPreview; }
    }

    public CanvasGroup NotInteractableOnCategory
    {
        get { return notInteractableOnCategory; }
    }

    public static DryInventory Instance
    {
        get { return instance; }
    }

    public static List<DryInventory> ActiveInventories
    {
        get { return activeInventories; }
    }

    protected virtual void OnEnable()
    {
        if (!activeInventories.Contains(this))
        {
            activeInventories.Add(this);
        }
    }

    protected virtual void OnDisable()
    {
        activeInventories.Remove(this);
    }

    public override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        base.Awake();
    }

    /// <summary>
    /// Marks the session open before showing, so a WaitSession started alongside keeps waiting
    /// until CloseSession runs.
    /// </summary>
    public IEnumerator OpenSession(Action onComplete = null)
    {
        session = true;
        yield return Show(onComplete);
    }

    /// <summary>
    /// Polls once per frame until CloseSession clears the flag, then hides the window and passes
    /// onComplete to Hide.
    /// </summary>
    public IEnumerator WaitSession(Action onComplete = null)
    {
        while (session)
        {
            yield return null;
        }

        yield return Hide(onComplete);
    }

    public bool InSession()
    {
        return session;
    }

    public void CloseSession()
    {
        session = false;
    }

    public IEnumerator SelectItem(Item item, Action onComplete = null)
    {
        DryAudio.Instance.PlaySound(buttonSound, 1);
        yield return StartCoroutine(ItemPreview.Show(item));
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Matched against each CategoryButton's Category in InventoryCategories.SelectCategory.
    /// </summary>
    public enum Category
    {
        Documents = 0,
        Biographies = 1,
    }

    public IEnumerator SelecteCategory(Category category, Action onComplete = null)
    {
        yield return StartCoroutine(categories.SelectCategory(category, onComplete));
    }

    public IEnumerator CloseCategories(Action onComplete = null)
    {
        yield return StartCoroutine(categories.Close(onComplete));
    }

    public override IEnumerator Show(Action onComplete = null)
    {
        position.gameObject.SetActive(true);
        categories.GetComponent<Canvas>().sortingOrder = categories.GetComponent<Canvas>().sortingOrder;

        var items = itemsContainer.GetComponentsInChildren<ItemButtons>();

        for (int i = 0; i < items.Length; i++)
        {
            items[i].Item = null;
        }

        // Owned items fill the slots from index zero; slots past the owned count stay cleared by
        // the loop above.
        var owned = Inventory.Instance.Items;

        for (int i = 0; i < owned.Count; i++)
        {
            items[i].Item = owned[i];
        }

        if(openSound != null)
        {
            DryAudio.Instance.PlaySound(openSound, 1);
        }

        yield return StartCoroutine(base.Show(onComplete));

        // Restores the panel that SelectCategory disables while a category window is open.
        NotInteractableOnCategory.interactable = true;
        NotInteractableOnCategory.blocksRaycasts = true;

        // Null gives the preview its empty state, which shows the no-selection text.
        yield return StartCoroutine(ItemPreview.Show(null));
    }

    /// <summary>
    /// Like Show, but with refresh false the item buttons keep the items they already hold.
    /// </summary>
    public IEnumerator Show(bool refresh, Action onComplete = null)
    {
        position.gameObject.SetActive(true);
        categories.GetComponent<Canvas>().sortingOrder = categories.GetComponent<Canvas>().sortingOrder;

        if (refresh)
        {
            var items = itemsContainer.GetComponentsInChildren<ItemButtons>();

            for (int i = 0; i < items.Length; i++)
            {
                items[i].Item = null;
            }

            var owned = Inventory.Instance.Items;

            for (int i = 0; i < owned.Count; i++)
            {
                items[i].Item = owned[i];
            }
        }

        if (openSound != null)
        {
            DryAudio.Instance.PlaySound(openSound, 1);
        }

        yield return StartCoroutine(base.Show(onComplete));

        NotInteractableOnCategory.interactable = true;
        NotInteractableOnCategory.blocksRaycasts = true;

        yield return StartCoroutine(ItemPreview.Show(null));
    }

    public override IEnumerator Hide(Action onComplete = null)
    {
        CreateHideAnimation(false);

        if (closeSound != null)
        {
            DryAudio.Instance.PlaySound(closeSound, 1);
        }

        // Category closing runs in parallel with the base hide, and Position is switched off only
        // after both coroutines finish.
        var closing = StartCoroutine(categories.Close());

        yield return StartCoroutine(base.Hide(onComplete));
        yield return closing;

        position.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the button sound, then lets the active chart's handler decide what using the item
    /// means.
    /// </summary>
    public void OnItemUseButton(Item item)
    {
        DryAudio.Instance.PlaySound(buttonSound, 1);
        DryState.ActiveChart.InventoryHandler.OnItemUseButton(this, item);
    }

    /// <summary>
    /// Unlike item use, the biography, document and exit presses play no sound here.
    /// </summary>
    public void OnBiographyUseButton(Biography biography)
    {
        DryState.ActiveChart.InventoryHandler.OnBiographyUseButton(this, biography);
    }

    public void OnDocumentUseButton(Document document)
    {
        DryState.ActiveChart.InventoryHandler.OnDocumentUseButton(this, document);
    }

    public void OnExitButton()
    {
        DryState.ActiveChart.InventoryHandler.OnExitButton(this);
    }

    public bool IsOpenable()
    {
        return true;
    }
}
