using UnityEngine;
using Fungus;

/// <summary>
/// A caption panel that types a description without waiting for input, as during travel and
/// reconstructions.
/// </summary>
public class DryInspect : MonoBehaviour
{
    [SerializeField]
    private Writer writer;
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Shows the panel and types the text, cutting any text still being typed.
    /// </summary>
    public void Say(string text)
    {
        canvasGroup.alpha = 1f;
        writer.Stop();
        writer.StopAllCoroutines();
        writer.StartCoroutine(writer.Write(text, true, false, true, null, null));
    }

    /// <summary>
    /// Cuts the text and hides the panel.
    /// </summary>
    public void Stop()
    {
        writer.Stop();
        writer.StopAllCoroutines();
        canvasGroup.alpha = 0f;
    }
}
