/*
 * Inventory slot that shows one item's image, with an action-button panel that slides and fades in
 * on select and reverses on deselect. Setting Item to null hides the image and disables the slot's
 * EventTrigger. A short cooldown limits how often the panel's sound plays.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[Serializable]
public class ItemButtons : MonoBehaviour {
    [HideInInspector, SerializeField]
    private Item item;

    [SerializeField]
    private Image itemImage;

    [SerializeField]
    private RectTransform buttons;

    [SerializeField]
    private CanvasGroup buttonsGroup;

    [SerializeField]
    private AudioClip buttonsSound;

    private Sequence fade;
    private float soundTimeout = 0;
    bool playSound = false;

    private float duration = 0.3f;
    private float offset = 50;
    private float soundAlphaTreshold = 0.3f;

    public Item Item {
        get {
            return item;
        }
        set {
            item = value;

            if (value != null) {
                itemImage.sprite = value.GetImage();
                itemImage.color = Color.white;

                GetComponent<EventTrigger>().enabled = true;
            } else {
                itemImage.sprite = null;
                itemImage.color = new Color(1, 1, 1, 0);

                GetComponent<EventTrigger>().enabled = false;
            }
        }
    }

    void Awake() {
        buttonsGroup.alpha = 0;
        // One reusable sequence: played forward it activates the panel, slides it to its placed x,
        // fades it in and then turns on interaction; OnDeselect plays it backwards.
        fade = DOTween.Sequence();
        fade.SetAutoKill(false);

        fade.AppendCallback(() => buttons.gameObject.SetActive(false));

        fade.AppendInterval(0.0001f);
        fade.AppendCallback(() => buttons.gameObject.SetActive(true));

        // The target x is read before the panel is pushed offset units to the right below, so the
        // tween returns the panel to its placed position.
        fade.Insert(0, buttons.DOLocalMoveX(buttons.localPosition.x, duration).SetEase(Ease.InOutQuad));
        fade.Insert(0, buttonsGroup.DOFade(1f, duration).SetEase(Ease.InQuad));

        fade.AppendCallback(() => {
            buttonsGroup.interactable = false;
            buttonsGroup.blocksRaycasts = false;
        });

        fade.AppendInterval(0.0001f);
        fade.AppendCallback(() => {
            buttonsGroup.interactable = true;
            buttonsGroup.blocksRaycasts = true;
        });

        buttons.localPosition = new Vector3(buttons.localPosition.x + offset, buttons.localPosition.y, buttons.localPosition.z);

        buttonsGroup.interactable = false;
        buttonsGroup.blocksRaycasts = false;

        buttons.gameObject.SetActive(false);
    }

    void OnDestroy() {
        fade.Kill();
    }

    void Update() {
        // The cooldown counts down by frame time and never drops below zero.
        soundTimeout = Mathf.Max(0, soundTimeout - Time.deltaTime);

        // The armed sound waits until the panel is at least 30 percent visible.
        if(playSound && buttonsGroup.alpha >= soundAlphaTreshold)
        {
            playSound = false;
            DryAudio.Instance.PlaySound(buttonsSound, 1);
        }
    }

    public void OnDeselect(BaseEventData eventData) {
        fade.PlayBackwards();
    }

    public void OnSelect(BaseEventData eventData) {
        fade.PlayForward();

        // The sound is armed at most once per 0.6 seconds of selections.
        if(soundTimeout < 0.001f)
        {
            soundTimeout = 0.6f;
            playSound = true;
        }
    }
}
