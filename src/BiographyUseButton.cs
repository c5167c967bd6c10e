/*
 * On click, passes the biography held by the linked thumbnail to the inventory's biography-use
 * handler.
 */
using UnityEngine;

public class BiographyUseButton : MonoBehaviour
{
    [SerializeField] private DryInventory inventory;
    [SerializeField] private TumbnailUseViewButton bio;

    #region Methods
    public void SelectBiography()
    {
        inventory.OnBiographyUseButton(bio.Biography);
    }
    #endregion
}
