/*
 * Reacts to the main menu's buttons. Each button handler first checks that its target window can
 * open. With a Fungus block assigned, it hides the menu, runs the block once hiding ends, and
 * opens the target after the block only if that window's open flag is set. With no block, it hides
 * the menu and opens the target at once. Enabled instances register in a shared static list.
 */
using Fungus;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MenuHandler : Handler
{
    /// <summary>
    /// Enabled handlers; OnEnable adds each one once and OnDisable removes it.
    /// </summary>
    private static List<MenuHandler> activeMenuHandlers = new List<MenuHandler>();
    [SerializeField] private Block menuShownBlock;
    [SerializeField] private Block searchBlock;
    [SerializeField] private Block inventoryBlock;
    [SerializeField] private Block dialogsBlock;
    [SerializeField] private Block mapBlock;
    [SerializeField] private Block logBlock;
    [SerializeField] private Block diaryBlock;
    [SerializeField] private Block optionsBlock;

    // Opening Toggle
    [SerializeField] private bool openSearch = true;
    /// <summary>
    /// Like openSearch, each flag is read only inside a block's completion callback, so it has no
    /// effect when that button's block is null.
    /// </summary>
    [SerializeField] private bool openInventory = true;
    [SerializeField] private bool openDialogs = true;
    [SerializeField] private bool openMap = true;
    [SerializeField] private bool openLog = true;
    [SerializeField] private bool openDiary = true;
    [SerializeField] private bool openOptions = true;


    #region Properties

    public static List<MenuHandler> ActiveMenuHandlers
    {
        get
        {
            return activeMenuHandlers;
        }
    }

    #endregion

    #region Mono

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!activeMenuHandlers.Contains(this))
            activeMenuHandlers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        activeMenuHandlers.Remove(this);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the menu-shown block and the search, inventory, dialogs, map and options pairs. The log
    /// and diary blocks and flags are not parameters, so they keep their serialized values.
    /// </summary>
    public void Init(Block menuShownBlock, Block searchBlock, bool openSearch, Block inventoryBlock, bool openInventory, Block dialogsBlock, bool openDialogs, Block mapBlock, bool openMap, Block optionsBlock, bool openOptions)
    {
        this.menuShownBlock = menuShownBlock;

        this.searchBlock = searchBlock;
        this.openSearch = openSearch;
        this.inventoryBlock = inventoryBlock;
        this.openInventory = openInventory;
        this.dialogsBlock = dialogsBlock;
        this.openDialogs = openDialogs;
        this.mapBlock = mapBlock;
        this.openMap = openMap;
        this.optionsBlock = optionsBlock;
        this.openOptions = openOptions;
    }

    public virtual void OnMenuShown(DryMenu obj)
    {
        // With no block set, showing the menu runs nothing.
        if(menuShownBlock != null)
            menuShownBlock.GetFlowchart().ExecuteBlock(menuShownBlock);
    }

    public virtual void OnSearchButton(DryMenu obj)
    {
        // If the investigation window is not openable, the button does nothing and the menu stays
        // shown.
        if (obj.Investigation.IsOpenable())
        {
            // Execute Block
            if (searchBlock != null)
            {
                // The order is hide, then block, then the optional show, and each step starts from
                // the previous step's completion callback.
                StartCoroutine(obj.Hide(() =>
                {
                    searchBlock.GetFlowchart().ExecuteBlock(searchBlock, 0, new System.Action(() => {
                        if (openSearch)
                            StartCoroutine(obj.Investigation.Show());
                    }));
                }));
            }
            else
            {
                // Both coroutines start in the same frame, so the menu hide and the investigation
                // show overlap.
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.Investigation.Show());
            }
        }
    }

    /// <summary>
    /// Same flow as the search button, targeting the inventory menu and gated by openInventory.
    /// </summary>
    public virtual void OnInventoryButton(DryMenu obj)
    {
        if (obj.InventoryMenu.IsOpenable())
        {
            // Execute Block
            if (inventoryBlock != null)
            {
                // Hiding runs on this handler, the block runs on its own flowchart, and its
                // callback starts the inventory show back on this handler.
                StartCoroutine(obj.Hide(() =>
                {
                    inventoryBlock.GetFlowchart().ExecuteBlock(inventoryBlock, 0, new System.Action(() => {
                        if (openInventory)
                            StartCoroutine(obj.InventoryMenu.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.InventoryMenu.Show());
            }
        }
    }

    /// <summary>
    /// Same flow for the dialog options window, gated by openDialogs.
    /// </summary>
    public virtual void OnDialogsButton(DryMenu obj)
    {
        if (obj.DialogOptions.IsOpenable())
        {
            // Execute Block
            if (dialogsBlock != null)
            {
                StartCoroutine(obj.Hide(() =>
                {
                    dialogsBlock.GetFlowchart().ExecuteBlock(dialogsBlock, 0, new System.Action(() => {
                        if (openDialogs)
                            StartCoroutine(obj.DialogOptions.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.DialogOptions.Show());
            }
        }
    }

    /// <summary>
    /// Same flow for the city map, gated by openMap.
    /// </summary>
    public virtual void OnMapButton(DryMenu obj)
    {
        if (obj.CityMap.IsOpenable())
        {
            // Execute Block
            if (mapBlock != null)
            {
                StartCoroutine(obj.Hide(() =>
                {
                    mapBlock.GetFlowchart().ExecuteBlock(mapBlock, 0, new System.Action(() => {
                        if (openMap)
                            StartCoroutine(obj.CityMap.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.CityMap.Show());
            }
        }
    }

    /// <summary>
    /// Same flow for the log menu; Init does not set its block or flag, so both come from
    /// serialized values.
    /// </summary>
    public virtual void OnLogButton(DryMenu obj)
    {
        if (obj.LogMenu.IsOpenable())
        {
            // Execute Block
            if (logBlock != null)
            {
                StartCoroutine(obj.Hide(() =>
                {
                    logBlock.GetFlowchart().ExecuteBlock(logBlock, 0, new System.Action(() => {
                        if (openLog)
                            StartCoroutine(obj.LogMenu.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.LogMenu.Show());
            }
        }
    }

    /// <summary>
    /// Same flow for the diary menu, also outside Init, gated by openDiary.
    /// </summary>
    public virtual void OnDiaryButton(DryMenu obj)
    {
        if (obj.DiaryMenu.IsOpenable())
        {
            // Execute Block
            if (diaryBlock != null)
            {
                StartCoroutine(obj.Hide(() =>
                {
                    diaryBlock.GetFlowchart().ExecuteBlock(diaryBlock, 0, new System.Action(() => {
                        if (openDiary)
                            StartCoroutine(obj.DiaryMenu.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.DiaryMenu.Show());
            }
        }
    }

    /// <summary>
    /// Same flow for the options menu, gated by openOptions.
    /// </summary>
    public virtual void OnOptionsButton(DryMenu obj)
    {
        if (obj.OptionsMenu.IsOpenable())
        {
            // Execute Block
            if (optionsBlock != null)
            {
                StartCoroutine(obj.Hide(() =>
                {
                    optionsBlock.GetFlowchart().ExecuteBlock(optionsBlock, 0, new System.Action(()=> {
                        if (openOptions)
                            StartCoroutine(obj.OptionsMenu.Show());
                    }));
                }));
            }
            else
            {
                StartCoroutine(obj.Hide());
                StartCoroutine(obj.OptionsMenu.Show());
            }
        }
    }
    #endregion
}
