/*
 * Starts the inventory's item preview for the linked slot's current item.
 */
using UnityEngine;

public class ViewButton : MonoBehaviour {
    [SerializeField]
    private DryInventory inventory;

    [SerializeField]
    private ItemButtons item;

    public void SelectItem()
    {
        StartCoroutine(inventory.SelectItem(item.Item));
    }
}
