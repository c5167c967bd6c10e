/*
 * Inventory variant whose parameterless Show calls Show(false), so that path never refills the
 * item buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class DryInventoryManual : DryInventory, IInventoryHandler, IOpenable
{
    public override IEnumerator Show(Action onComplete = null)
    {
        yield return StartCoroutine(Show(false, onComplete));
    }
}
