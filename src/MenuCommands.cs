/*
 * Holds Fungus commands that change game state. They assign UI handlers to a chart, show and
 * animate images through DryImages, and edit inspectable areas on a background. They also add or
 * remove inventory entries, open or close the inventory and investigation menus, remap item
 * reaction blocks and set which locations can be visited. Most write their changes and call
 * Continue at once. ImageOptions, InventoryOptions and InvestigationShow start coroutines instead
 * and continue when those end, or straight away, depending on their settings.
 */
using Fungus;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

[CommandInfo("Stage",
             "Handlers Options",
             "Controls the handlers.")]
[AddComponentMenu("")]
public class HandlersOptions : Command
{
    /// <summary>
    /// When left empty, the command uses whichever chart is active at the moment it runs.
    /// </summary>
    [SerializeField][DropDown] private DryChart chart;
    [SerializeField] private MenuHandler menuHandler;
    [SerializeField] private InventoryHandler inventoryHandler;
    [SerializeField] private InvestigationHandler investigationHandler;
    [SerializeField] private DialogOptionsHandler dialogOptionsHandler;
    [SerializeField] private CityMapHandler cityMapHandler;
    [SerializeField] private ItemReactionsHandler itemReactionsHandler;
    [SerializeField] private OptionsMenuHandler optionsHandler;

    /// <summary>
    /// Each handler is written only when its field is set. Empty fields keep the handler the chart
    /// already had, so one command can swap just one handler.
    /// </summary>
    public override void OnEnter()
    {
        // The active chart is read here at run time, not when the command is set up.
        DryChart chartToUse = chart == null ? DryState.ActiveChart : chart; 

        if(menuHandler != null)
        {
            chartToUse.MenuHandler = menuHandler;
        }

        if(inventoryHandler != null)
        {
            chartToUse.InventoryHandler = inventoryHandler;
        }

        if(investigationHandler != null)
        {
            chartToUse.InvestigationHandler = investigationHandler;
        }

        if(dialogOptionsHandler != null)
        {
            chartToUse.DialogOptionsHandler = dialogOptionsHandler;
        }

        if(cityMapHandler != null)
        {
            chartToUse.CityMapHandler = cityMapHandler;
        }

        if(itemReactionsHandler != null)
        {
            chartToUse.ItemReactionsHandler = itemReactionsHandler;
        }

        if(optionsHandler != null)
        {
            chartToUse.OptionsHandler = optionsHandler;
        }
        Continue();
    }
    public override string GetSummary()
    {
        // The summary only shows whether an explicit chart was given, not which handlers change.
        return "Change handlers" + (chart == null ? string.Empty : " to different chart");
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}

[CommandInfo("Generic",
    "Image Options",
    "Controls the displaying images.")]
[AddComponentMenu("")]
public class ImageOptions : Command
{
    /// <summary>
    /// None leaves every setting as it is; each other preset writes a full set of values through
    /// UpdatePreset.
    /// </summary>
    public enum Preset { None = 0, ShowIllustration = 1, HideIllustration = 2, ShowItem = 3, HideItem = 4 }
    public enum Type { Normal = 0, Interference = 1, BlackScreen = 2 }

    /// <summary>
    /// Presets take effect only through the PresetOptions setter; writing this field directly does
    /// not run UpdatePreset.
    /// </summary>
    [SerializeField] private Preset preset;
    [SerializeField] private Type type;
    [SerializeField] private DryImages.InterferenceType interferenceType;

    /// <summary>
    /// Key that DryImages uses to find the image for Show, each tween and Remove, so all steps of
    /// one command act on the same image.
    /// </summary>
    [SerializeField] private string id;
    [SerializeField] private bool newImage;
    [SerializeField] private Sprite image;
    [SerializeField] private DryImages.Layer layer;

    [SerializeField] private Vector2 startPosition;
    [SerializeField] private float startRotation;
    [SerializeField] private float startScale = 1f;
    [SerializeField] private float startAlpha;

    [SerializeField] private bool move;
    [SerializeField] private Vector2 position;

    [SerializeField] private bool rotate;
    [SerializeField] private float rotation;

    [SerializeField] private bool scaling;
    [SerializeField] private float scale = 1f;

    [SerializeField] private bool changeAlpha;
    [SerializeField] private float alpha;

    /// <summary>
    /// Shared by all four tweens and by the black-screen fade.
    /// </summary>
    [SerializeField] private float duration;

    /// <summary>
    /// Applies only to the Normal type; the image is removed after all its tweens end.
    /// </summary>
    [SerializeField] private bool destroy;

    /// <summary>
    /// When false, the command continues at once, but the animation and any removal still run to
    /// the end.
    /// </summary>
    [SerializeField] private bool waitUntilFinished = true;

    public Preset PresetOptions
    {
        get { return preset; }
        // Assigning a preset overwrites the fields straight away, which the inspector can then
        // show.
        set { preset = value; UpdatePreset(); }
    }

    public override void OnEnter()
    {
        switch(type)
        {
            case Type.Normal:
                List<Coroutine> coroutines = new List<Coroutine>();

                // The image is created at its start values before any tween begins, so the tweens
                // start from them. Without newImage, the tweens start from wherever the image with
                // this id already is.
                if(newImage)
                    DryImages.Instance.Show(id, image, layer, startPosition.x, startPosition.y, startRotation,
                                            startScale, startAlpha);
                if(move)
                    coroutines.Add(StartCoroutine(
                        DryImages.Instance.ToPosition(id, duration, position.x, position.y)));
                if(rotate)
                    coroutines.Add(StartCoroutine(DryImages.Instance.ToRotation(id, duration, rotation)));
                if(scaling)
                    coroutines.Add(StartCoroutine(DryImages.Instance.ToScale(id, duration, scale)));
                if(changeAlpha)
                    coroutines.Add(StartCoroutine(DryImages.Instance.ToAlpha(id, duration, alpha)));

                // WaitCoroutines is started even with no tweens. Its first step is then the
                // destroy and callback, so with waitUntilFinished the command continues inside
                // this call.
                StartCoroutine(WaitCoroutines(coroutines, () =>
                {
                    if(waitUntilFinished)
                        Continue();
                }));

                // Continuing here instead of in the callback lets the flowchart move on while the
                // tweens play.
                if(!waitUntilFinished)
                    Continue();

                return;
            // Interference is fire-and-forget and reaches the Continue at the end of the method.
            case Type.Interference: DryImages.Instance.Interference(layer, interferenceType); break;
            case Type.BlackScreen: 
                // Fades the layer's black cover toward alpha over duration; the callback runs when
                // the fade ends.
                StartCoroutine(DryImages.Instance.FadeBlack(layer, duration, alpha, () =>
                {
                    if(waitUntilFinished)
                        Continue();
                }));

                if(!waitUntilFinished)
                    Continue();
                return;
        }

        Continue();
    }

    /// <summary>
    /// The coroutines were all started together, so yielding them one by one waits for the longest.
    /// For example, a 0.6 s move and a 1 s alpha change finish after about 1 s.
    /// </summary>
    private IEnumerator WaitCoroutines(List<Coroutine> coroutines, Action onComplete = null)
    {
        foreach(var coroutine in coroutines)
        {
            yield return coroutine;
        }
        if(destroy)
            DryImages.Instance.Remove(id);
        onComplete?.Invoke();
    }

    /// <summary>
    /// Overwrites every setting except id, image, interferenceType and waitUntilFinished, so those
    /// must still be set by hand after choosing a preset.
    /// </summary>
    private void UpdatePreset()
    {
        switch(preset)
        {
            case Preset.None: break;
            // Creates the image invisible at half scale, then fades it to alpha 1 while it grows
            // from 0.5 to 0.52 over 1 s.
            case Preset.ShowIllustration:
                type = Type.Normal;
                newImage = true;
                layer = DryImages.Layer.Layer0;

                startPosition = new Vector2(0f, 0f);
                startRotation = 0f;
                startScale = 0.5f;
                startAlpha = 0f;

                move = false;
                position = new Vector2(0f, 0f);

                rotate = false;
                rotation = 0f;

                scaling = true;
                scale = 0.52f;

                changeAlpha = true;
                alpha = 1f;

                duration = 1f;

                destroy = false;

                break;

            // Reverses ShowIllustration over 1 s, from scale 0.52 to 0.5 and alpha 1 to 0, then
            // removes the image. Its start values go unused because newImage is false.
            case Preset.HideIllustration:
                type = Type.Normal;
                newImage = false;
                layer = DryImages.Layer.Layer0;

                startPosition = new Vector2(0f, 0f);
                startRotation = 0f;

                startScale = 0.52f;
                startAlpha = 1f;

                move = false;
                position = new Vector2(0f, 0f);

                rotate = false;
                rotation = 0f;

                scaling = true;
                scale = 0.5f;

                changeAlpha = true;
                alpha = 0f;

                duration = 1f;

                destroy = true;
                break;

            // Creates the image at x 0.3 with alpha 0, then slides it to the centre while fading
            // it in over 0.6 s.
            case Preset.ShowItem:
                type = Type.Normal;
                newImage = true;
                layer = DryImages.Layer.Layer0;

                startPosition = new Vector2(0.3f, 0f);
                startRotation = 0f;
                startScale = 1f;
                startAlpha = 0f;

                move = true;
                position = new Vector2(0f, 0f);

                rotate = false;
                rotation = 0f;

                scaling = false;
                scale = 1f;

                changeAlpha = true;
                alpha = 1f;

                duration = 0.6f;

                destroy = false;

                break;

            // Slides the existing image to x -0.3 while fading it out over 0.6 s, then removes it.
            // It mirrors ShowItem's direction of travel.
            case Preset.HideItem:
                type = Type.Normal;
                newImage = false;
                layer = DryImages.Layer.Layer0;

                startPosition = new Vector2(0f, 0f);
                startRotation = 0f;
                startScale = 1f;
                startAlpha = 1f;

                move = true;
                position = new Vector2(-0.3f, 0f);

                rotate = false;
                rotation = 0f;

                scaling = false;
                scale = 1f;

                changeAlpha = true;
                alpha = 0f;

                duration = 0.6f;

                destroy = true;
                break;
        }
    }

    public override string GetSummary()
    {
        string result = string.Empty;

        // Each type builds its own summary from an empty string.
        switch(type)
        {
            case Type.Normal:
                result += id;

                // Only arguments 0 to 5 appear in the format string, so the trailing position
                // values are not printed. Argument 1 and 2 show startPosition.
                if(newImage)
                    result = string.Format("New image {0} ({1},{2}) {3}° [{4}] @{5}", result,
                        startPosition.x, startPosition.y, startRotation, startScale, startAlpha, position.x, position.y);
                if(move)
                    result += $" move to ({position.x},{position.y})";
                if(rotate)
                    result += $" rotate to {rotation}°";
                if(scaling)
                    result += $" scale to [{scale}]";
                if(changeAlpha)
                    result += $" change alpha to {alpha}";
                // The duration is added only when a move or an alpha change is set. A rotation or
                // scale alone shows no time.
                if(move || changeAlpha)
                    result += $" in {duration} seconds";
                if(newImage)
                    result += " on " + layer.ToString();
                if(destroy)
                    result += " -> destroy";
                break;
            case Type.Interference:

                // Interference types other than Short and Long add no prefix.
                switch(interferenceType)
                {
                    case DryImages.InterferenceType.Short:
                        result += "Short";
                        break;
                    case DryImages.InterferenceType.Long:
                        result += "Long";
                        break;
                }

                result += " interference on " + layer.ToString();
                break;
            case Type.BlackScreen:

                result += $"Black sceen to @{alpha} on {layer.ToString()}";
                break;
        }
        
        return result;
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 230, 160, 255);
    }
}

[CommandInfo("Stage",
             "Interest Areas Control",
             "Controls interest areas.")]
[AddComponentMenu("")]
public class InterestAreasControl : Command
{
    /// <summary>
    /// Each value is applied only when its change flag is set, so unticked fields leave the area as
    /// it is.
    /// </summary>
    [Serializable]
    public class InspectableAreaEntry
    {
        public InspectableArea area;

        public bool changeBlock;
        public Block block;

        public bool changeActive;
        public bool active;

        public bool changeInvestigated;
        public bool investigated;

        public bool changePosition;
        public RectTransform position;
    }

    [SerializeField] private Background background;
    [SerializeField] private List<InspectableAreaEntry> areaEntries;

    public Background Background
    {
        get { return background; }
    }

    /// <summary>
    /// Each entry's area must be the same reference as one listed on the background; entries naming
    /// an area that is not there are skipped silently.
    /// </summary>
    public override void OnEnter()
    {
        foreach(InspectableAreaEntry e in areaEntries)
        {
            InspectableArea area = null;

            foreach(InspectableArea a in background.InspectableAreas)
            {
                if(e.area == a)
                {
                    area = a;
                    break;
                }
            }

            if(area != null)
            {
                if(e.changeBlock)
                    area.Block = e.block;

                if(e.changeActive)
                    area.Active = e.active;

                if(e.changeInvestigated)
                    area.Investigated = e.investigated;

                if(e.changePosition)
                    area.Position = e.position;
            }
        }

        Continue();
    }

    public override string GetSummary()
    {
        string result = "No background selected";

        if(background != null)
            result = $"Control {background.name} interest areas";

        return result;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}

[CommandInfo("Stage",
    "Inventory Control",
    "Controls the inventory.")]
[AddComponentMenu("")]
public class InventoryControl : Command
{
    [SerializeField] private List<Item> itemsToAdd;
    [SerializeField] private bool removeAllItems;
    [SerializeField] private List<Item> itemsToRemove;

    [SerializeField] private List<Document> documentsToAdd;
    [SerializeField] private bool removeAllDocuments;
    [SerializeField] private List<Document> documentsToRemove;

    [SerializeField] private List<Biography> biographiesToAdd;
    [SerializeField] private bool removeAllBiographies;
    [SerializeField] private List<Biography> biographiesToRemove;

    [SerializeField] private bool changeBeAGoodCitizenAvailability;
    [SerializeField] private bool beAGoodCitizenAvailability;

    /// <summary>
    /// For each category the order is: clear, then add, then remove. An item in both the add and
    /// remove lists ends up absent. With removeAllItems set, the items end up as exactly the add
    /// list minus the remove list.
    /// </summary>
    public override void OnEnter()
    {
        if(removeAllItems)
            Inventory.Instance.Items.Clear();

        foreach(var item in itemsToAdd)
        {
            // The Contains check keeps an item from being added twice when it is already held or
            // repeated in the list.
            if(!Inventory.Instance.Items.Contains(item))
                Inventory.Instance.Items.Add(item);
        }

        foreach(var item in itemsToRemove)
        {
            Inventory.Instance.Items.Remove(item);
        }

        if(removeAllDocuments)
            Inventory.Instance.Documents.Clear();

        foreach(var doc in documentsToAdd)
        {
            if(!Inventory.Instance.Documents.Contains(doc))
                Inventory.Instance.Documents.Add(doc);
        }

        foreach(var doc in documentsToRemove)
        {
            Inventory.Instance.Documents.Remove(doc);
        }

        if(removeAllBiographies)
            Inventory.Instance.Biographies.Clear();

        foreach(var bio in biographiesToAdd)
        {
            if(!Inventory.Instance.Biographies.Contains(bio))
                Inventory.Instance.Biographies.Add(bio);
        }

        foreach(var bio in biographiesToRemove)
        {
            Inventory.Instance.Biographies.Remove(bio);
        }

        // The availability is written only when its change flag is set; otherwise the current
        // value stays.
        if(changeBeAGoodCitizenAvailability)
            Inventory.Instance.BeAGoodCitizenAvailable = beAGoodCitizenAvailability;

        Continue();
    }

    public override string GetSummary()
    {
        return "Add or remove items from inventory";
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}

[CommandInfo("Menus",
    "Inventory Options",
    "Controls the inventory.")]
[AddComponentMenu("")]
public class InventoryOptions : Command
{
    public enum Type { Show = 0, Hide = 1, OpenSession = 2, WaitSession = 3 }
    public enum View { Inventory = 0, Documents = 1, Biographies = 2 }

    [SerializeField] private Type type;
    [SerializeField] private View view;
    /// <summary>
    /// When empty, the default DryInventory from DryProxy is used.
    /// </summary>
    [SerializeField][EntryType(typeof(DryInventory))] public ProxyEntry inventoryEntry;

    public override void OnEnter()
    {
        DryInventory inventory = inventoryEntry == null ? DryProxy.Instance.DefaultFor<DryInventory>().entry as DryInventory :
                inventoryEntry.entry as DryInventory;

        StartCoroutine(Execute(inventory));
    }

    /// <summary>
    /// Each step is yielded, so Continue runs only after opening or showing, the category switch, a
    /// session wait or hiding have all finished.
    /// </summary>
    public IEnumerator Execute(DryInventory inventory)
    {
        if(type == Type.OpenSession || type == Type.Show)
        {
            if(type == Type.OpenSession)
            {
                yield return StartCoroutine(inventory.OpenSession());
            }
            else if(type == Type.Show)
            {
                yield return StartCoroutine(inventory.Show());
            }

            // The Inventory view does no selection, so the inventory opens on whatever category it
            // already shows.
            switch(view)
            {
                case View.Inventory: break;
                case View.Documents: yield return StartCoroutine(inventory.SelecteCategory(DryInventory.Category.Documents)); break;
                case View.Biographies: yield return StartCoroutine(inventory.SelecteCategory(DryInventory.Category.Biographies)); break;
            }
        }

        if(type == Type.WaitSession)
        {
            yield return StartCoroutine(inventory.WaitSession());
        }

        if(type == Type.Hide)
        {
            yield return StartCoroutine(inventory.Hide());
        }

        Continue();
    }

    public override string GetSummary()
    {
        string result = string.Empty;

        // OpenSession and WaitSession have no case, so their summary is empty.
        switch(type)
        {
            case Type.Show: result = "Show the inventory"; break;
            case Type.Hide: result = "Hide the inventory"; break;
        }

        return result;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}

[CommandInfo("Menus",
    "Investigation Options",
    "Controls the investigation menù.")]
[AddComponentMenu("")]
public class InvestigationShow : Command
{
    public enum Type { Show = 0, Hide = 1 }

    [SerializeField] private Type type;
    /// <summary>
    /// When empty, the default Investigation from DryProxy is used.
    /// </summary>
    [SerializeField][EntryType(typeof(Investigation))] private ProxyEntry investigation;

    public override void OnEnter()
    {
        Investigation inv = investigation == null ? DryProxy.Instance.DefaultFor<Investigation>().entry as Investigation : 
                investigation.entry as Investigation;

        // The command continues only when Show or Hide calls back after its animation.
        switch(type)
        {
            case Type.Show: StartCoroutine(inv.Show(() => { Continue(); })); break;
            case Type.Hide: StartCoroutine(inv.Hide(() => { Continue(); })); break;
        }
    }

    public override string GetSummary()
    {
        string result = string.Empty;

        switch(type)
        {
            case Type.Show: result = "Show the investigation menù"; break;
            case Type.Hide: result = "Hide the investigation menù"; break;
        }

        return result;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}

[CommandInfo("Stage",
    "Item Reactions Control",
    "Controls item reactions.")]
[AddComponentMenu("")]
public class ItemReactionsControl : Command
{
    [Serializable]
    public class ItemReactionEntry
    {
        public Item item;

        public Block block;
    }

    [SerializeField] private ItemReactions itemReactions;

    [SerializeField] private bool changeDefaultReaction;
    [SerializeField] private Block defaultReaction;
    [SerializeField] private List<ItemReactionEntry> reactions;

    public ItemReactions ItemReactions
    {
        get { return itemReactions; }
    }

    /// <summary>
    /// The default reaction changes only when its flag is set. Each entry then maps to the first
    /// reaction with the same item, and entries whose item has no reaction are skipped.
    /// </summary>
    public override void OnEnter()
    {
        if (changeDefaultReaction)
        {
            itemReactions.DefaultReaction.Block = defaultReaction;
        }

        foreach (ItemReactionEntry e in reactions)
        {
            ItemReactions.ItemReaction reaction = null;

            // Reads through the ItemReactions property, which returns the same itemReactions
            // field.
            foreach (ItemReactions.ItemReaction r in ItemReactions.Reactions)
            {
                if(e.item == r.Item)
                {
                    reaction = r;
                    break;
                }
            }

            if(reaction != null)
            {
                // The entry's block is copied even when empty, which leaves that reaction with no
                // block.
                reaction.Block = e.block;
            }
        }

        Continue();
    }

    public override string GetSummary()
    {
        string result = "No item reactions object selected";

        if(itemReactions != null)
            result = $"Control {itemReactions.name} item reactions";

        return result;
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 150, 255, 255);
    }
}

[CommandInfo("Stage",
    "Locations Control",
    "Controls the locations.")]
[AddComponentMenu("")]
public class LocationsControl : Command
{
    [Serializable]
    public class LocationEntry
    {
        public Location location;

        public DryChart destinationChart;
        public bool visitable;
    }

    [SerializeField] private bool disableAll;
    [SerializeField] private List<LocationEntry> locations;

    public override void OnEnter()
    {
        // Clears every location first, so only the listed entries end up visitable. For example, a
        // list holding one location leaves that one as the only visitable location.
        if(disableAll)
        {
            foreach(Locations.LocationInfo i in Locations.Instance.LocationsList)
            {
                i.visitable = false;
                i.destinationChart = null;
            }
        }

        foreach (LocationEntry e in locations)
        {
            Locations.LocationInfo info = null;

            // There is no break here, so when the same location appears more than once in
            // LocationsList, the last match receives the values.
            foreach (Locations.LocationInfo i in Locations.Instance.LocationsList)
            {
                if(e.location == i.location)
                {
                    info = i;
                }
            }

            if (info != null)
            {
                // Both values are copied as given, including an empty destination chart.
                info.destinationChart = e.destinationChart;
                info.visitable = e.visitable;
            }
        }

        Continue();
    }

    public override string GetSummary()
    {
        return "Control locations";
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
