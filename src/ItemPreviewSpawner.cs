/*
 * Replaces the item preview: each Show for a different item, null included, hides the old viewer,
 * instantiates a new one under this transform, plays a sound and waits for the new viewer's show
 * animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemPreviewSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject itemViewerPrefab;

    [SerializeField]
    private AudioClip showSound;

    private ItemViewer current;

    public IEnumerator Show(Item item, Action onComplete = null) {
        if (current != null && item == current.Item) {
            yield break;
        }

        if (current != null) {
            StartCoroutine(current.Hide());
        }

        current = Instantiate(itemViewerPrefab, transform, false).GetComponent<ItemViewer>();
        current.Item = item;
        DryAudio.Instance.PlaySound(showSound, 1);

        yield return StartCoroutine(current.Show(onComplete));
    }
}
