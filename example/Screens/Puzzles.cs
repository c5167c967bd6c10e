/*
 * Builds the puzzle screens: a digit keypad, the hack grid, two hex-link screens from one generic
 * builder, and the pairings board. Each builder first sets the fields it makes by hand with
 * Host.Set, then calls Build.Fill, and only afterwards reads prefab fields back with Get to add
 * their components, so that order must hold. Clicks are wired through Build.On, and pointer enter
 * and exit through EventTrigger entries that OnPointer adds.
 */
using System.Collections.Generic;
using Fungus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The keypad: a button per digit ("Strongbox 0" to "Strongbox 9") and the close button.
    /// </summary>
    public static DryStrongbox Strongbox(Transform canvas)
    {
        DryStrongbox box = Build.Make<DryStrongbox>("Strongbox", canvas);
        for (int digit = 0; digit <= 9; digit++)
        {
            // A for variable is one variable shared by every pass, so without this copy every
            // button would call OnSelectNumber(10); number fixes a digit from 0 to 9 for each
            // button.
            int number = digit;
            Build.On(box, "Strongbox " + digit, () => box.OnSelectNumber(number));
        }
        Build.On(Get<RectTransform>(box, "closeButton"), box.OnExitButton);
        return box;
    }

    /// <summary>
    /// The hack grid: its cell, handle and lock prefabs, the "Hack Plus", "Hack Minus" and "Hack Switch"
    /// buttons (each under its own parent, which the grid shows or hides) and "Hack Reset".
    /// </summary>
    public static HackNumbersGrid HackGrid(Transform canvas)
    {
        HackNumbersGrid hack = Build.Child("Hack Grid", canvas).AddComponent<HackNumbersGrid>();
        HackNumbersPlusMinus buttons = Build.Child("Plus Minus", hack.transform).AddComponent<HackNumbersPlusMinus>();
        foreach (string name in new[] { "Plus", "Minus", "Switch" })
        {
            Transform holder = Build.Child(name + " Holder", buttons.transform).transform;
            // Field names come from the lower-cased name (plusButton, minusButton, switchButton),
            // each a Button on a child such as Hack Plus under its own holder.
            Host.Set(buttons, name.ToLowerInvariant() + "Button", Build.Child("Hack " + name, holder).AddComponent<Button>());
        }
        Host.Set(hack, "buttons", buttons);
        Host.Set(hack, "reset", Build.Child("Hack Reset", hack.transform).AddComponent<Button>());
        Host.Set(hack, "sim", Build.Make<HackNumbersSim>("Sim", hack.transform));
        Build.Fill(hack);

        // The prefab fields are read only after Build.Fill(hack), which must have set them; the
        // cell is filled first and then sized to 88 by 80.
        Size(Build.Fill(Get<GameObject>(hack, "cellPrefab").AddComponent<HackNumbersCell>()), 88, 80);
        GameObject handle = Get<GameObject>(hack, "handlePrefab");
        handle.AddComponent<Button>();
        Size(handle.AddComponent<HackNumbersHandle>(), 60, 40);
        Build.Fill(Get<GameObject>(hack, "lockPrefab").AddComponent<HackNumbersLock>());
        return hack;
    }

    /// <summary>
    /// The component's transform must be a RectTransform, or the cast throws InvalidCastException.
    /// </summary>
    static void Size(Component component, float width, float height)
    {
        ((RectTransform)component.transform).sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// The hex-link minigame of the hub menu, with its game loop block (a flowchart of its own).
    /// </summary>
    public static BeAGoodCitizen BeAGoodCitizen(Transform canvas)
    {
        BeAGoodCitizen good = Hexes<BeAGoodCitizen>("Be A Good Citizen", canvas);
        GameObject loop = Build.Child("Game Loop", good.transform);
        loop.AddComponent<Flowchart>();
        Block block = GameScene.Block(loop.GetComponent<Flowchart>(), "Game Loop");
        // The command points at the game and the game points at the block, so each can reach the
        // other.
        Host.Set(GameScene.Add<BeAGoodCitizenPuzzle>(block), "game", good);
        Host.Set(good, "gameLoopBlock", block);
        return good;
    }

    public static RebuildSignal RebuildSignal(Transform canvas)
    {
        // The constraint on Hexes makes RebuildSignal a BeAGoodCitizen, so it gets the same screen
        // but no game loop block.
        return Hexes<RebuildSignal>("Rebuild Signal", canvas);
    }

    /// <summary>
    /// The hex grid screen: the cell prefab (a button that turns it, its links container and link
    /// image), the exit button, the level checkboxes and the background.
    /// </summary>
    static T Hexes<T>(string name, Transform canvas) where T : BeAGoodCitizen
    {
        T good = Build.Child(name, canvas).AddComponent<T>();
        Host.Set(good, "sim", Build.Make<HackNumbersSim>("Sim", good.transform));
        Host.Set(good, "background", Build.Child("Background", good.transform).AddComponent<SkeletonAnimation>());
        // A composite format string, where {0} takes the level number.
        Host.Set(good, "levelString", "Level {0}");
        var boxes = new List<BeAGoodLevelCheckbox>();
        // Ten checkboxes, Level 1 to Level 10, are each filled as they are made, before the game
        // itself is filled.
        for (int i = 1; i <= 10; i++) boxes.Add(Build.Fill(Build.Child("Level " + i, good.transform).AddComponent<BeAGoodLevelCheckbox>()));
        Host.Set(good, "levelCheckboxes", boxes);
        Build.Fill(good);
        Build.On(Get<CanvasGroup>(good, "exitButton"), good.OnExitPressed);

        // cellPrefab, and activeLinkPrefab after it, are read only after the Fill calls above.
        GameObject cell = Get<GameObject>(good, "cellPrefab");
        cell.AddComponent<Image>();
        BeGoodCell hex = Build.Fill(cell.AddComponent<BeGoodCell>());
        Build.On(hex, hex.Select);
        Get<GameObject>(hex, "activeLinkPrefab").AddComponent<Image>();
        return good;
    }

    /// <summary>
    /// The pairings: three subjects with an icon per concept (unpaired: hidden and off), five
    /// concepts, each clicked by a button ("Subject 1", "Concept 1"...) and focused on pointer enter.
    /// </summary>
    public static PairingsReconstruction Pairings(Transform canvas)
    {
        PairingsReconstruction pairings = Build.Child("Pairings", canvas).AddComponent<PairingsReconstruction>();
        Host.Set(pairings, "background", Build.Child("Background", pairings.transform).AddComponent<SkeletonAnimation>());
        foreach (string writer in new[] { "subjectWriter", "conceptWriter" })
            Host.Set(pairings, writer, Build.Child(writer, pairings.transform).AddComponent<Text>().gameObject.AddComponent<Writer>());
        var subjects = new List<PairingsSubject>();
        var concepts = new List<PairingsConcept>();
        for (int i = 0; i < 3; i++)
        {
            // Copied for the lambdas, since i is shared across passes; subjects[i] below needs no
            // copy because it is read at once.
            int index = i;
            GameObject subject = Build.Child("Subject " + (i + 1), pairings.transform);
            subject.AddComponent<Image>();
            subjects.Add(subject.AddComponent<PairingsSubject>());
            Host.Set(subjects[i], "description", "Subject " + (i + 1));
            var icons = new List<CanvasGroup>();
            for (int c = 0; c < 5; c++)
            {
                // Each child that Build.Child makes must carry a CanvasGroup, because the icon is
                // taken from GetComponent here.
                CanvasGroup icon = Build.Child("Icon " + (c + 1), subject.transform).GetComponent<CanvasGroup>();
                icon.alpha = 0;
                icon.interactable = false;
                icons.Add(icon);
            }
            Host.Set(subjects[i], "icons", icons);
            Build.On(subject.transform, () => pairings.OnSubjectSelected(index));
            // The method group is bound to this subject when the line runs, so no index is
            // captured.
            OnPointer(subject, EventTriggerType.PointerEnter, subjects[i].MouseEnter);
            OnPointer(subject, EventTriggerType.PointerExit, subjects[i].MouseExit);
        }
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            GameObject concept = Build.Child("Concept " + (i + 1), pairings.transform);
            concepts.Add(concept.AddComponent<PairingsConcept>());
            Host.Set(concepts[i], "description", "Concept " + (i + 1));
            Build.On(concept.transform, () => pairings.OnConceptSelected(index));
            // Concepts get only a pointer-enter entry, which focuses by index, and no exit entry
            // as subjects have.
            OnPointer(concept, EventTriggerType.PointerEnter, () => pairings.OnConceptFocus(index));
        }
        Host.Set(pairings, "subjects", subjects);
        Host.Set(pairings, "concepts", concepts);
        // Fill runs last, after the subject and concept lists are set.
        return Build.Fill(pairings);
    }

    static void OnPointer(GameObject target, EventTriggerType type, UnityAction action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // The BaseEventData is dropped so a parameterless action fits, and an existing
        // EventTrigger is reused, so repeated calls add entries to one trigger.
        entry.callback.AddListener(data => action());
        (target.GetComponent<EventTrigger>() ?? target.AddComponent<EventTrigger>()).triggers.Add(entry);
    }
}
