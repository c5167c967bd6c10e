/*
 * Documents window that fills its child DocumentButton slots from the inventory's owned documents,
 * runs the base window show, and then asks the spawner for the empty viewer if nothing is shown
 * yet. Selecting a document plays a sound and hands the document to the DocumentSpawner. The first
 * instance to wake becomes the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Documents : DryWindow
{
    [SerializeField]
    private DocumentSpawner documentSpawner;

    [SerializeField]
    private GameObject documentsContainer;

    [SerializeField]
    private AudioClip selectSound;

    private static Documents instance;

    public DocumentSpawner DocumentSpawner
    {
        get { return documentSpawner; }
    }

    public static Documents Instance
    {
        get { return instance; }
    }

    public override void Awake()
    {
        // Later instances leave the first one as Instance but still run the base Awake.
        if (instance == null)
        {
            instance = this;
        }

        base.Awake();
    }

    public IEnumerator SelectDocument(Document document, Action onComplete = null)
    {
        DryAudio.Instance.PlaySound(selectSound, 1);

        yield return StartCoroutine(DocumentSpawner.Show(document, onComplete));
    }

    public override IEnumerator Show(Action onComplete)
    {
        // Every slot is cleared first, so slots past the owned count show nothing; owned documents
        // then fill the slots from index zero in list order.
        var buttons = documentsContainer.GetComponentsInChildren<DocumentButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Document = null;
        }

        var owned = Inventory.Instance.Documents;

        for (int i = 0; i < owned.Count; i++)
        {
            buttons[i].Document = owned[i];
        }

        yield return StartCoroutine(base.Show(onComplete));

        if (DocumentSpawner.Current == null)
        {
            yield return StartCoroutine(DocumentSpawner.Show(null));
        }
    }

    /// <summary>
    /// Same as the override, but with refresh false the buttons keep the documents they already
    /// hold.
    /// </summary>
    public IEnumerator Show(bool refresh, Action onComplete)
    {
        if (refresh)
        {
            var buttons = documentsContainer.GetComponentsInChildren<DocumentButton>();

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Document = null;
            }

            var owned = Inventory.Instance.Documents;

            for (int i = 0; i < owned.Count; i++)
            {
                buttons[i].Document = owned[i];
            }
        }

        yield return StartCoroutine(base.Show(onComplete));

        if (DocumentSpawner.Current == null)
        {
            yield return StartCoroutine(DocumentSpawner.Show(null));
        }
    }
}
