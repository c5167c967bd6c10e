using DG.Tweening;
using UnityEngine;

/// <summary>
/// Decorative panel beside the hack puzzles: while moving, its children bob up and down one after
/// the other, in a loop. It holds no puzzle state; the grid shows or hides it through its
/// CanvasGroup, which this class leaves alone. Keep it out of the cell containers, which the
/// puzzles empty.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class HackNumbersSim : MonoBehaviour
{
    [SerializeField] float height = 8f;
    [SerializeField] float period = 1.2f;
    [SerializeField] float stagger = 0.15f;

    Sequence loop;
    Transform[] parts;
    Vector3[] rest;
    bool moving = false;

    /// <summary>
    /// Starts the loop; does nothing while it already runs.
    /// </summary>
    public void Move()
    {
        if (moving) {
            return;
        }

        if (loop == null) {
            Build();
        }
        moving = true;
        loop.Restart();
    }

    /// <summary>
    /// Halts the loop and puts the parts back; safe before any Move and when repeated.
    /// </summary>
    public void Stop()
    {
        if (!moving) {
            return;
        }

        moving = false;
        loop.Pause();
        for (int i = 0; i < parts.Length; i++) {
            parts[i].localPosition = rest[i];
        }
    }

    /// <summary>
    /// Built on the first Move, so the rest positions are those the panel has once laid out. With
    /// no children the panel itself bobs.
    /// </summary>
    void Build()
    {
        parts = new Transform[transform.childCount > 0 ? transform.childCount : 1];
        rest = new Vector3[parts.Length];
        for (int i = 0; i < parts.Length; i++) {
            parts[i] = transform.childCount > 0 ? transform.GetChild(i) : transform;
            rest[i] = parts[i].localPosition;
        }

        loop = DOTween.Sequence();
        loop.SetAutoKill(false);
        for (int i = 0; i < parts.Length; i++) {
            loop.Insert(i * stagger, parts[i].DOLocalMoveY(rest[i].y + height, period / 2f));
            loop.Insert(i * stagger + period / 2f, parts[i].DOLocalMoveY(rest[i].y, period / 2f));
        }
        loop.SetLoops(-1, LoopType.Restart);
    }

    void OnDestroy()
    {
        if (loop != null) {
            loop.Kill();
        }
    }
}
