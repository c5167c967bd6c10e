/*
 * Owns the single visible biography viewer under its own transform. Each time another biography,
 * or none, is shown, it swaps that viewer for a freshly instantiated one.
 */
using System.Collections;
using UnityEngine;

public class BiographySpawner : MonoBehaviour
{
    [SerializeField] private GameObject bioViewerPrefab;
    [SerializeField] private GameObject bioEmptyViewerPrefab;

    private bool displayingSomething = false;
    private BiographyViewer current;

    #region Properties
    public BiographyViewer Current
    {
        get
        {
            return current;
        }
    }
    #endregion

    #region Methods

    public IEnumerator Show(Biography biography, System.Action onComplete = null)
    {
        // Showing the biography already on display returns at once; a null request matches an
        // empty viewer too.
        if(current != null && biography == current.Biography && displayingSomething)
            yield break;

        displayingSomething = true;

        if (current != null)
            StartCoroutine(current.Hide());

        if (biography != null)
            current = Instantiate(bioViewerPrefab, transform, false).GetComponent<BiographyViewer>();
        else
            current = Instantiate(bioEmptyViewerPrefab, transform, false).GetComponent<BiographyViewer>();

        current.Biography = biography;

        yield return StartCoroutine(current.Show(onComplete));
    }
    #endregion
}
