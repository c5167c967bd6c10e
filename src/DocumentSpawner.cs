/*
 * Swaps the on-screen document view: each Show call builds a fresh viewer under this transform
 * from one of two prefabs, starts hiding the previous viewer, and waits for the new viewer's show
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class DocumentSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject documentViewerPrefab;

    [SerializeField]
    private GameObject documentEmptyViewerPrefab;

    private bool displayingSomething = false;
    private DocumentViewer current;

    public DocumentViewer Current {
        get { return current; }
    }

    public IEnumerator Show(Document document, Action onComplete = null) {
        // Reselecting the document already shown does nothing, and this also holds for null when
        // the empty viewer is current.
        if (current != null && document == current.Document && displayingSomething) {
            yield break;
        }

        displayingSomething = true;

        if (current != null) {
            StartCoroutine(current.Hide());
        }

        if (document != null) {
            current = Instantiate(documentViewerPrefab, transform, false).GetComponent<DocumentViewer>();
        } else {
            current = Instantiate(documentEmptyViewerPrefab, transform, false).GetComponent<DocumentViewer>();
        }

        current.Document = document;

        yield return StartCoroutine(current.Show(onComplete));
    }
}
