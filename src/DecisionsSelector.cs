/*
 * Fades a CanvasGroup panel in, waits until OnStartPressed is called, fades it out, then runs an
 * optional continuation. Start hides the panel and disables its input. ShowSelection launches the
 * whole sequence as a coroutine.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class DecisionsSelector : MonoBehaviour
{
    [SerializeField]
    private RectTransform selectorsContainer = default;
    private CanvasGroup group = default;
    private bool startPressed = default;

    private void Start()
    {
        group = GetComponent<CanvasGroup>();
        group.interactable = false;
        group.blocksRaycasts = false;
        group.alpha = 0;
    }
    public void ShowSelection(System.Action onContinue = null)
    {
        // Resetting the flag here keeps a press from an earlier showing from skipping this one.
        startPressed = false;
        StartCoroutine(Selection(onContinue));
    }
    protected IEnumerator Selection(System.Action onContinue = null)
    {
        Sequence s = DOTween.Sequence();

        s.SetAutoKill();

        s.Append(group.DOFade(1f, 2f));
        // Input is enabled only after the two-second fade-in finishes, so nothing can be clicked
        // while the panel is still appearing.
        s.AppendCallback(() =>
        {
            group.interactable = true;
            group.blocksRaycasts = true;
        });

        selectorsContainer.gameObject.SetActive(true);
        s.Play();
        yield return s.WaitForCompletion();

        while (!startPressed)
        {
            yield return null;
        }

        s = DOTween.Sequence();
        s.SetAutoKill();
        // Input is cut off before the fade-out starts, so clicks during the fade are ignored.
        s.AppendCallback(() =>
        {
            group.interactable = false;
            group.blocksRaycasts = false;
        });
        s.Append(group.DOFade(0f, 2f));
        s.Play();

        yield return s.WaitForCompletion();

        selectorsContainer.gameObject.SetActive(false);
        if (onContinue != null) onContinue();
    }
    public void OnStartPressed()
    {
        startPressed = true;
    }
}
