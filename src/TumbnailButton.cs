/*
 * Shows a biography's thumbnail sprite, falling back to a placeholder sprite when empty. On
 * selection it passes its biography, which may be null, to the spawner.
 */
using UnityEngine;
using UnityEngine.UI;

public class TumbnailButton : MonoBehaviour
{
    [SerializeField] [HideInInspector] protected Biography biography;
    [SerializeField] protected Sprite emptyTumbnail;
    [SerializeField] protected Image tumbnailImage;
    [SerializeField] protected BiographySpawner spawner;

    #region Poperties
    public virtual Biography Biography
    {
        get
        {
            return biography;
        }
        set
        {
            biography = value;
            if (value != null)
            {
                tumbnailImage.sprite = value.GetTumbnail();
            }
            else
            {
                tumbnailImage.sprite = emptyTumbnail;
            }
        }
    }
    #endregion

    #region Methods
    public virtual void SelectBiography()
    {
        // A null biography makes the spawner show its empty viewer.
        StartCoroutine(spawner.Show(biography));
    }
    #endregion
}
