/*
 * Item preview panel that shows an item's image, upper-cased name and description, or a localized
 * no-selection text when the item is null. Awake builds one-shot show and hide tweens from the
 * placed position. Show slides the panel in from the left while fading it in; Hide slides it out
 * to the right, fades it out and destroys the object.
 */
using System;
using System.Collections;
using DG.Tweening;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class ItemViewer : MonoBehaviour, IShowable, ILocalizable {
    [SerializeField, HideInInspector]
    private Item item;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Text itemName;

    [SerializeField]
    private Text itemDescription;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private string noSelectionText;

    private Sequence show;
    private Sequence hide;


    private float offset = 200;
    private float tweenDuration = 0.4f;

    public Item Item {
        get {
            return item;
        }
        set {
            item = value;

            // The no-selection text is reloaded from the localization key on every set, before the
            // null branch uses it.
            SetStandardText(Localization.GetLocalizedString(GetStringId()));

            if (value != null) {
                image.sprite = value.GetImage();
                image.color = new Color(1, 1, 1, 1);

                itemName.text = value.GetName().ToUpper();
                itemDescription.text = value.GetItemDescription();
            } else {
                image.sprite = null;
                image.color = new Color(1, 1, 1, 0);

                itemName.text = noSelectionText;
                itemDescription.text = string.Empty;
            }
        }
    }

    public void Awake() {
        show = DOTween.Sequence();
        // Both sequences auto-kill after finishing, so each viewer shows and hides only once, and
        // the spawner makes a new viewer for each item.
        show.SetAutoKill(true);

        hide = DOTween.Sequence();
        hide.SetAutoKill(true);

        show.Insert(0, transform.DOLocalMoveX(transform.localPosition.x, tweenDuration));
        show.Insert(0, canvasGroup.DOFade(1f, tweenDuration));

        // Hide's target is the placed x plus 200, read before the move below.
        hide.Insert(0, transform.DOLocalMoveX(transform.localPosition.x + offset, tweenDuration));
        hide.Insert(0, canvasGroup.DOFade(0, tweenDuration));

        // Starts 200 units left of its placed position and invisible, so show slides it right by
        // 200 while fading it in.
        transform.localPosition = new Vector3(transform.localPosition.x - offset, transform.localPosition.y, transform.localPosition.z);
        canvasGroup.alpha = 0;
    }

    public IEnumerator Show(Action onComplete = null) {
        show.Play();

        yield return show.WaitForCompletion();

        if (onComplete != null) {
            onComplete.Invoke();
        }
    }

    public IEnumerator Hide(Action onComplete = null) {
        // Killing show first stops an unfinished slide-in from competing with the hide tween.
        show.Kill(false);

        hide.Play();

        yield return hide.WaitForCompletion();

        Destroy(gameObject);

        if (onComplete != null) {
            onComplete.Invoke();
        }
    }

    public string GetStandardText() {
        return noSelectionText;
    }

    public void SetStandardText(string standardText) {
        noSelectionText = standardText;
    }

    public string GetDescription() {
        return string.Empty;
    }

    public string GetStringId() {
        return "INVENTORY";
    }
}
