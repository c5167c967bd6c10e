/*
 * A thumbnail that does not open the spawner on select. Instead it slides and fades in a group of
 * action buttons when selected and reverses that when deselected, using one reusable sequence.
 * Empty slots turn off their EventTrigger so they do not react.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class TumbnailUseViewButton : TumbnailButton
{

    [SerializeField] private RectTransform buttons;
    [SerializeField] private CanvasGroup buttonsGroup;

    private float duration = .3f;
    private float offset = 50;

    private Sequence fade;

    #region Properties
    public override Biography Biography
    {
        get
        {
            return biography;
        }
        set
        {
            biography = value;
            if (value != null)
            {
                tumbnailImage.sprite = value.GetTumbnail();
                tumbnailImage.color = Color.white;
                GetComponent<EventTrigger>().enabled = true;
            }
            else
            {
                tumbnailImage.sprite = emptyTumbnail;
                tumbnailImage.color = new Color(1, 1, 1, 1);
                GetComponent<EventTrigger>().enabled = false;
            }
        }
    }
    #endregion

    #region Mono
    private void Awake()
    {
        buttonsGroup.alpha = 0;

        fade = DOTween.Sequence();
        fade.SetAutoKill(false);
        fade.AppendCallback(() => {
            buttons.gameObject.SetActive(false);
        });
        // Each tiny interval splits a pair of callbacks. Playing forward ends in the second state
        // and playing backward in the first, leaving the buttons hidden at the start and
        // interactable at the end.
        fade.AppendInterval(.0001f);
        fade.AppendCallback(() => {
            buttons.gameObject.SetActive(true);
        });
        // Slides back to the x read now; the 50-unit shift applied below makes the slide start 50
        // units to the right.
        fade.Insert(0, buttons.DOLocalMoveX(buttons.localPosition.x, duration).SetEase(Ease.InOutQuad));
        fade.Insert(0, buttonsGroup.DOFade(1, duration).SetEase(Ease.InQuad));
        fade.AppendCallback(() => {
            buttonsGroup.interactable = false;
            buttonsGroup.blocksRaycasts = false;
        });
        fade.AppendInterval(.0001f);
        fade.AppendCallback(() => {
            buttonsGroup.interactable = true;
            buttonsGroup.blocksRaycasts = true;
        });

        buttons.localPosition = new Vector3(buttons.localPosition.x + offset, buttons.localPosition.y, buttons.localPosition.z);
        buttonsGroup.interactable = false;
        buttonsGroup.blocksRaycasts = false;
        buttons.gameObject.SetActive(false);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Empty override: selecting this thumbnail does not send its biography to the spawner.
    /// </summary>
    public override void SelectBiography()
    {
    }
    public void OnDeselect(BaseEventData eventData)
    {
        fade.PlayBackwards();
    }
    public void OnSelect(BaseEventData eventData)
    {
        fade.PlayForward();
    }
    #endregion
}
