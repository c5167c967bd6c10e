using System;
using System.Collections;

/// <summary>
/// A screen that animates in and out, calling onComplete when done.
/// </summary>
public interface IShowable
{
    IEnumerator Show(Action onComplete = null);
    IEnumerator Hide(Action onComplete = null);
}
