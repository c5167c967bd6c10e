/*
 * Displays a number that can be raised, lowered or flipped between 0 and 1, tinted red while
 * locked, with a selection image that spins about its x axis while the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HackNumbersCell : MonoBehaviour
{
    [SerializeField]
    private int number;
    [SerializeField]
    private Text numberText;
    [SerializeField]
    private Image selection;
    [SerializeField]
    private bool locked;

    private Sequence rotation;
    private bool paused = true;

    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            number = value;
            numberText.text = "" + number;
        }
    }

    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            locked = value;
            if (value)
            {
                numberText.color = new Color(1, 0.7f, 0.7f, 1);
                selection.color = new Color(1, 0.7f, 0.7f, 1);
            }
            else
            {
                numberText.color = new Color(1, 1, 1, 1);
                selection.color = new Color(1, 1, 1, 1);
            }
        }
    }

    private void Awake()
    { 
        selection.GetComponent<CanvasGroup>().alpha = 1f;
        rotation = DOTween.Sequence();
        // Kept alive so it can be paused and replayed; OnDestroy kills it for that reason.
        rotation.SetAutoKill(false);
        rotation.Append(selection.transform.DOLocalRotate(new Vector3(360, 0, 0), 1, RotateMode.LocalAxisAdd));
        // After each full turn, the loop pauses if OnDeselect has run, so deselecting lets the
        // current turn finish instead of stopping mid-spin.
        rotation.AppendCallback(() =>
        {
            if (paused)
            {
                rotation.Pause();
            }
        });
        rotation.SetLoops(-1);
        // Built paused, so the cell only spins once it is selected.
        rotation.Pause();
    }

    private void OnDestroy()
    {
        rotation.Kill();
    }

    public void OnSelect()
    {
        paused = false;
        rotation.Play();
    }

    public void OnDeselect()
    {
        paused = true;
    }

    public void PlusOne()
    {
        Number += 1;
    }

    public void MinusOne()
    {
        Number -= 1;
    }

    public void Switch()
    {
        // Any value other than 0 becomes 0, so 5 switches to 0 and then to 1.
        Number = Number == 0 ? 1 : 0;
    }
}
