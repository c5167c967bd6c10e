/*
 * Animates a category tab between a wide labelled state and a narrow icon state. It uses two
 * DOTween sequences built once in Awake from the button's starting size and position. A click goes
 * to the categories controller, which can then drive the coroutine Toggle, Open or Close. The
 * state changes only after a sequence completes, so it reflects the last finished animation.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CategoryButton : MonoBehaviour {

    public enum ButtonState
    {
        Opened, Closed
    }

    [SerializeField] private DryInventory.Category category;
    [SerializeField] private Text text;
    [SerializeField] private Image icon;
    [SerializeField] private InventoryCategories categories;
    [SerializeField] private DryWindow window;
    [SerializeField] private float windowXShift;
    [SerializeField] private float buttonXShift;

    [SerializeField] private ButtonState state = ButtonState.Closed;

    private float tweenDuration = .5f;
    /// <summary>
    /// Width the button narrows to when opened; closing restores the width captured in Awake.
    /// </summary>
    private float shrink = 62;

    private Sequence open;
    private Sequence close;

    private RectTransform rectTransform;

    #region Properties

    public DryInventory.Category Category
    {
        get
        {
            return category;
        }
    }

    public DryWindow Window
    {
        get
        {
            return window;
        }
    }

    public float WindowShift
    {
        get
        {
            return windowXShift;
        }
    }

    public ButtonState State
    {
        get
        {
            return state;
        }
    }

    #endregion

    #region Mono
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        open = DOTween.Sequence();
        // Without auto-kill the sequence survives completion and can be restarted on every open.
        open.SetAutoKill(false);

        open.AppendCallback(() => {
            icon.gameObject.SetActive(true);
        });
        // All tweens start at 0 and run 0.5 s. The text fades out in 0.3 s, the icon fades in from
        // 0.2 s to 0.5 s, and the final callback hides the text at the 0.5 s end.
        open.Insert(0, rectTransform.DOSizeDelta(new Vector2(shrink, rectTransform.sizeDelta.y), tweenDuration));
        open.Insert(0, text.DOColor(new Color(1, 1, 1, 0), tweenDuration / 5 * 3));
        open.Insert(0, rectTransform.DOAnchorPosX(rectTransform.anchoredPosition.x + buttonXShift, tweenDuration));
        open.Insert(tweenDuration / 5 * 2, icon.DOColor(new Color(1, 1, 1, 1), tweenDuration / 5 * 3));
        open.AppendCallback(() => {
            text.gameObject.SetActive(false);
        });

        close = DOTween.Sequence();
        close.SetAutoKill(false);

        close.AppendCallback(() => {
            text.gameObject.SetActive(true);
        });
        // Targets are the size and x position read now, before any opening, so closing returns the
        // button to its layout values.
        close.Insert(0, rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y), tweenDuration));
        close.Insert(tweenDuration / 5 * 2, text.DOColor(new Color(1, 1, 1, 1), tweenDuration / 5 * 3));
        close.Insert(0, rectTransform.DOAnchorPosX(rectTransform.anchoredPosition.x, tweenDuration));
        close.Insert(0, icon.DOColor(new Color(1, 1, 1, 0), tweenDuration / 5 * 3));
        close.AppendCallback(() => {
            icon.gameObject.SetActive(false);
        });
    }
    #endregion

    #region Methods
    public void Toggle()
    {
        StartCoroutine(categories.SelectCategory(category));
    }

    public IEnumerator Toggle(Action onComplete = null)
    {
        // Direction comes from the recorded state, not from which sequence is currently playing.
        if (state == ButtonState.Opened)
            yield return StartCoroutine(Close(onComplete));
        else
            yield return StartCoroutine(Open(onComplete));
    }

    public IEnumerator Open(Action onComplete = null)
    {
        open.Restart();
        yield return open.WaitForCompletion();
        state = ButtonState.Opened;
        if (onComplete != null)
            onComplete();
    }
    public IEnumerator Close(Action onComplete = null)
    {
        close.Restart();
        yield return close.WaitForCompletion();
        state = ButtonState.Closed;
        if (onComplete != null)
            onComplete();
    }
    #endregion
}
