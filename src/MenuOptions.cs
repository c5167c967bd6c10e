/*
 * Fungus command that shows or hides a game menu and keeps the flowchart waiting until the menu's
 * Show or Hide coroutine calls back. The menu is the one chosen in the inspector. When no menu is
 * chosen, it is the default registered with DryProxy for DryMenu.
 */
using UnityEngine;
using DG.Tweening;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Menus", 
             "Menù Options", 
             "Controls the game menù.")]
public class MenuOptions : Command
{
    [SerializeField] private Type type;
    [SerializeField] [EntryType(typeof(DryMenu))] private ProxyEntry menuEntry;

    public enum Type
    {
        Show,
        Hide,
    }

    public MenuOptions()
    {
    }

    public override void OnEnter()
    {
        // Both branches cast the entry with as, so an entry that is not a DryMenu yields null
        // here.
        DryMenu menu = menuEntry == null ? DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu : menuEntry.entry as DryMenu;

        // Continue runs only inside the completion callback, so the block moves on after the menu
        // animation ends.
        switch (type)
        {
            case Type.Show:
                StartCoroutine(menu.Show(() => { Continue(); }));
                break;

            case Type.Hide:
                StartCoroutine(menu.Hide(() => { Continue(); }));
                break;
        }
    }

    public override string GetSummary()
    {
        string description = string.Empty;

        switch (type)
        {
            case Type.Show:
                description = "Show the game menù";
                break;

            case Type.Hide:
                description = "Hide the game menù";
                break;
        }

        return description;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
