/*
 * On click, has the biographies window play its select sound and show the linked thumbnail's
 * biography.
 */
using UnityEngine;

public class BiographyViewButton : MonoBehaviour
{
    [SerializeField] private Biographies biographies;
    [SerializeField] private TumbnailUseViewButton bio;

    #region Methods
    public void SelectBiography()
    {
        StartCoroutine(biographies.SelectBiography(bio.Biography));
    }
    #endregion
}
