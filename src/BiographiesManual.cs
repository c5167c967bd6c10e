/*
 * Shows the biographies window without refilling thumbnails from the inventory, so each slot keeps
 * the biography it already holds.
 */
using System;
using System.Collections;
using UnityEngine;

public class BiographiesManual : Biographies
{

    #region Methods
    public override IEnumerator Show(Action onComplete = null)
    {
        gameObject.SetActive(true);
        yield return StartCoroutine(Show(false, onComplete));
    }
    #endregion
}
