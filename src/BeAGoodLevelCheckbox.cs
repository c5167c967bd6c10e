/*
 * Swaps this object's Image sprite between two Inspector-assigned sprites to show a checked or
 * unchecked state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BeAGoodLevelCheckbox : MonoBehaviour
{
    [SerializeField] private Sprite uncheckedImage;
    [SerializeField] private Sprite checkedImage;

    private Image image;

    public void SetChecked(bool check)
    {
        if (check)
        {
            image.sprite = checkedImage;
        }
        else
        {
            image.sprite = uncheckedImage;
        }
    }

    /// <summary>
    /// Caches the required Image, which SetChecked uses, so SetChecked needs Start to have run
    /// first.
    /// </summary>
    private void Start()
    {
        image = GetComponent<Image>();
    }
}
