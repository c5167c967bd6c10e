/*
 * Runs the biographies window. Showing it empties every thumbnail button under the container,
 * gives them the inventory's biographies in child order, runs the base window show, then has the
 * spawner display its empty viewer if nothing is displayed yet. Selecting a biography plays a
 * sound and passes it to the same spawner.
 */
using System;
using System.Collections;
using UnityEngine;

public class Biographies : DryWindow
{
    [SerializeField] private BiographySpawner biographySpawner;
    [SerializeField] private GameObject biographiesContainer;
    [SerializeField] private AudioClip selectSound;
    
    /// <summary>
    /// Set by the first instance to wake; later instances leave the existing one in place.
    /// </summary>
    private static Biographies instance;

    public BiographySpawner BiographySpawner
    {
        get
        {
            return biographySpawner;
        }
    }
    public static Biographies Instance 
    { 
        get
        { 
            return instance; 
        } 
    }

    #region Mono
    public override void Awake()
    {
        if (instance == null)
            instance = this;
        base.Awake();
    }
    #endregion

    #region Methods
    public IEnumerator SelectBiography(Biography biography, Action onComplete = null)
    {
        DryAudio.Instance.PlaySound(selectSound);
        yield return StartCoroutine(BiographySpawner.Show(biography, onComplete));
    }

    public override IEnumerator Show(Action onComplete = null)
    {
        gameObject.SetActive(true);
        TumbnailButton[] thumbnails = biographiesContainer.GetComponentsInChildren<TumbnailButton>();
        foreach(TumbnailButton button in thumbnails)
            button.Biography = null;
        
        // Clearing first returns unused slots to their empty state; the container needs at least
        // as many buttons as owned biographies, since each one fills the slot at its index.
        var owned = Inventory.Instance.Biographies;

        for (int i = 0; i < owned.Count; i++)
        {
            thumbnails[i].Biography = owned[i];
        }

        yield return StartCoroutine(base.Show(onComplete));

        if (BiographySpawner.Current == null)
            yield return StartCoroutine(BiographySpawner.Show(null));
    }

    /// <summary>
    /// With refresh false, the thumbnails keep the biographies they already had.
    /// </summary>
    public IEnumerator Show(bool refresh, Action onComplete = null)
    {
        gameObject.SetActive(true);
        if (refresh)
        {
            TumbnailButton[] thumbnails = biographiesContainer.GetComponentsInChildren<TumbnailButton>();
            foreach (TumbnailButton button in thumbnails)
                button.Biography = null;

            var owned = Inventory.Instance.Biographies;

            for (int i = 0; i < owned.Count; i++)
            {
                thumbnails[i].Biography = owned[i];
            }
        }

        yield return StartCoroutine(base.Show(onComplete));

        if (BiographySpawner.Current == null)
            yield return StartCoroutine(BiographySpawner.Show(null));
    }
    #endregion
}
