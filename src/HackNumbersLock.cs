using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The light beside a row of the bits puzzle, open while the row matches its target. Starts locked.
/// </summary>
public class HackNumbersLock : MonoBehaviour
{
    [SerializeField] Image lockLight = null;
    [SerializeField] Color lockedColor = new Color(1, 0.7f, 0.7f, 1);
    [SerializeField] Color unlockedColor = new Color(0.6f, 1, 0.6f, 1);
    [SerializeField] float duration = 0.25f;

    bool unlocked = false;
    Sequence fade;

    public bool Unlocked { get { return unlocked; } }

    void Awake()
    {
        if (lockLight != null) {
            lockLight.color = lockedColor;
        }
    }

    void OnDestroy()
    {
        if (fade != null) {
            fade.Kill();
        }
    }

    /// <summary>
    /// The grid calls Open or Close for every row after every flip, scrambling included, so both
    /// set the state at once and animate only when it changes.
    /// </summary>
    public void Open()
    {
        if (!unlocked) {
            unlocked = true;
            Animate(unlockedColor);
        }
    }

    public void Close()
    {
        if (unlocked) {
            unlocked = false;
            Animate(lockedColor);
        }
    }

    void Animate(Color color)
    {
        if (lockLight == null) {
            return;
        }

        // A change in the middle of a fade replaces it, going on from the current colour.
        if (fade != null) {
            fade.Kill();
        }
        fade = DOTween.Sequence();
        fade.Append(lockLight.DOColor(color, duration));
        fade.Play();
    }
}
