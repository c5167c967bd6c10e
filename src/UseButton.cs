/*
 * Forwards the linked slot's current item to the inventory's use handling when pressed.
 */
using UnityEngine;

public class UseButton : MonoBehaviour {
    [SerializeField]
    private DryInventory inventory;

    [SerializeField]
    private ItemButtons item;

    public void SelectItem()
    {
        inventory.OnItemUseButton(item.Item);
    }
}
