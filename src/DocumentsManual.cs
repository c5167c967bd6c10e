/*
 * Documents window whose parameterless Show never refills the document buttons.
 */
using System;
using System.Collections;

public class DocumentsManual : Documents {
    public override IEnumerator Show(Action onComplete) {
        yield return StartCoroutine(base.Show(false, onComplete));
    }
}
