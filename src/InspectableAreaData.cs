/*
 * Saves an inspectable area as its background's name, its position object's name, its block name
 * and its Active and Investigated flags. Load finds the area inside the active background, then
 * reassigns its block, its position and both flags.
 */
using System;
using UnityEngine;
using Fungus;

/// <summary>
/// Serializable version of a InspectableArea, for quick saving
/// </summary>
[Serializable]
public class InspectableAreaData : ISaveable<BackgroundData.BackgroundInspectableArea>
{
    public string backgroundName;
    public string name;
    public string block;
    public string position;
    public bool active;
    public bool investigated;

    public InspectableAreaData() { }

    public void Save(BackgroundData.BackgroundInspectableArea data)
    {
        backgroundName = data.background;
        // name and position both take Position.name: name identifies the area during load, while
        // position selects the RectTransform to reassign.
        name = data.area.Position.name;
        block = data.area.Block.BlockName;
        position = data.area.Position.name;
        active = data.area.Active;
        investigated = data.area.Investigated;
    }

    public void Load()
    {
        var background = DryData.GetObject
        (
            backgroundName, Background.ActiveBackgrounds
        );

        var area = DryData.GetObject
        (
            name, background.InspectableAreas,
            x => x.Position.name
        );

        // GetComponents searches only the background's own GameObject for a Block whose BlockName
        // matches.
        area.Block = DryData.GetObject
        (
            block, background.GetComponents<Block>(),
            x => x.BlockName
        );

        // Unlike the block, the position is searched among RectTransforms on the background and
        // all of its children.
        area.Position = DryData.GetObject
        (
            position, background.GetComponentsInChildren<RectTransform>()
        );

        area.Active = active;
        area.Investigated = investigated;
    }
}
