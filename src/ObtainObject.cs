/*
 * Fungus command that hands one chosen object (an item, document, biography or location) to an
 * ObjectPreview, together with an inventory and a preview mode. The flowchart resumes when the
 * preview's Execute coroutine calls back. The preview and the inventory each come from their
 * inspector entry, or from the DryProxy default when that entry is unset. Only the field selected
 * by type is passed, so the other three object fields have no effect on that run.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Events", 
             "Obtain Object", 
             "Obtain an object and shows a preview menù.")]
public class ObtainObject : Command
{
    [SerializeField] [EntryType(typeof(ObjectPreview))] private ProxyEntry previewEntry;
    [SerializeField] [EntryType(typeof(DryInventory))] private ProxyEntry inventoryEntry;
    /// <summary>
    /// Selects which of the four object fields below is sent to the preview.
    /// </summary>
    [SerializeField] private Type type;
    [SerializeField] private ObjectPreview.Mode mode;
    [SerializeField] private Item item;
    [SerializeField] private Document document;
    [SerializeField] private Biography biography;
    [SerializeField] private Location location;

    public enum Type
    {
        Item,
        Document,
        Biography,
        Location,
    }

    public ObtainObject()
    {
    }

    public override void OnEnter()
    {
        ObjectPreview preview = previewEntry == null ? DryProxy.Instance.DefaultFor<ObjectPreview>().entry as ObjectPreview : previewEntry.entry as ObjectPreview;
        DryInventory inv = inventoryEntry == null ? DryProxy.Instance.DefaultFor<DryInventory>().entry as DryInventory : inventoryEntry.entry as DryInventory;

        // Each case calls a different Execute overload. The block waits for the preview because
        // Continue is only called from the callback.
        switch (type)
        {
            case Type.Item:
                StartCoroutine(preview.Execute(mode, inv, item, () => 
                {
                    Continue();
                    return;
                }));
                break;

            case Type.Document:
                StartCoroutine(preview.Execute(mode, inv, document, () => 
                {
                    Continue();
                    return;
                }));
                break;

            case Type.Biography:
                StartCoroutine(preview.Execute(mode, inv, biography, () => 
                {
                    Continue();
                    return;
                }));
                break;

            case Type.Location:
                StartCoroutine(preview.Execute(mode, inv, location, () => 
                {
                    Continue();
                    return;
                }));
                break;
        }
    }

    public override Color GetButtonColor()
    {
        return new Color32(150, 235, 255, 255);
    }
}
