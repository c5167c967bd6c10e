/*
 * Opens and closes category windows on the inventory and slides the inventory's Position transform
 * by each button's WindowShift using DOTween. SelectCategory closes any other opened category,
 * then either opens the chosen one, moving by its shift minus the shift of the one it replaces, or
 * closes it and moves back. Close folds each opened category in turn. Interaction on the category
 * bar and on the main inventory panel is suspended while a change animates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class InventoryCategories : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private DryInventory inventory;

    [SerializeField]
    private List<CategoryButton> categories;

    [SerializeField]
    private AudioClip changeSound;

    private float tweenDuration = 0.4f;

    /// <summary>
    /// For each opened category, starts hiding its window, waits 0.3 seconds, then closes the
    /// button and slides Position back by its shift, and waits for all three before going on to the
    /// next category.
    /// </summary>
    public IEnumerator Close(Action onComplete = null)
    {
        DryAudio.Instance.PlaySound(changeSound, 2);

        foreach (var cb in categories)
        {
            if (cb.State == CategoryButton.ButtonState.Opened)
            {
                var closeWindow = StartCoroutine(CloseWindow(cb.Window));
                yield return new WaitForSeconds(0.3f);

                var closeCategory = StartCoroutine(cb.Close());

                var inv = inventory.Position;
                var s = DOTween.Sequence();
                s.SetAutoKill();
                s.Insert(0, inv.DOLocalMoveX(inv.localPosition.x - cb.WindowShift, tweenDuration));

                s.Restart();

                yield return s.WaitForCompletion();
                yield return closeCategory;
                yield return closeWindow;
            }
        }

        if (onComplete != null)
        {
            onComplete.Invoke();
        }
    }

    public IEnumerator SelectCategory(DryInventory.Category c, Action onComplete = null)
    {
        DryAudio.Instance.PlaySound(changeSound, 2);

        CategoryButton category = null;

        foreach (var cb in categories)
        {
            if (cb.Category == c)
            {
                category = cb;
                break;
            }
        }

        canvasGroup.interactable = false;

        inventory.NotInteractableOnCategory.interactable = false;
        inventory.NotInteractableOnCategory.blocksRaycasts = false;

        var inv = inventory.Position;
        // Set only when the selected category closes, so the main panel is re-enabled only on
        // return to the default layout.
        var toDefault = false;

        CategoryButton switching = null;

        foreach (var cb in categories)
        {
            if (cb.State == CategoryButton.ButtonState.Opened && cb != category)
            {
                StartCoroutine(cb.Close());
                StartCoroutine(CloseWindow(cb.Window));

                switching = cb;
            }
        }

        var s = DOTween.Sequence();
        s.SetAutoKill();

        if (category.State == CategoryButton.ButtonState.Closed)
        {
            // Example: switching from a category with shift 300 to one with shift 500 moves
            // Position by 500 - 300 = +200 rather than +500, because the earlier shift is still
            // applied.
            float shiftedBy = 0;

            if (switching != null)
            {
                shiftedBy = -switching.WindowShift;
            }

            s.Insert(0, inv.DOLocalMoveX(inv.localPosition.x + category.WindowShift + shiftedBy, tweenDuration));

            s.Restart();

            StartCoroutine(category.Toggle(null));

            yield return StartCoroutine(OpenWindow(category.Window));
        }
        else
        {
            s.Insert(0, inv.DOLocalMoveX(inv.localPosition.x - category.WindowShift, tweenDuration));
            toDefault = true;

            var closing = StartCoroutine(CloseWindow(category.Window));

            // Waits 0.6 seconds into the window hide before toggling the button and starting the
            // slide back.
            yield return new WaitForSeconds(0.6f);
            StartCoroutine(category.Toggle(null));

            s.Restart();

            yield return closing;
        }

        // Both branches wait for the slide to finish before the category bar is re-enabled.
        yield return s.WaitForCompletion();

        canvasGroup.interactable = true;

        if (toDefault)
        {
            inventory.NotInteractableOnCategory.interactable = true;
            inventory.NotInteractableOnCategory.blocksRaycasts = true;
        }

        if (onComplete != null)
        {
            onComplete.Invoke();
        }
    }

    private IEnumerator OpenWindow(DryWindow window)
    {
        window.gameObject.SetActive(true);
        yield return StartCoroutine(window.Show());
    }

    private IEnumerator CloseWindow(DryWindow window)
    {
        yield return StartCoroutine(window.Hide());
        window.gameObject.SetActive(false);
    }
}
