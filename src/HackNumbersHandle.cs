/*
 * Drives a looping swing animation for a button-backed handle that also holds an array of cells.
 * Init builds an endlessly looping DOTween sequence of two opposite swings along the handle's
 * rotated axis and leaves it paused. OnSelect starts it, and OnDeselect lets it stop at the next
 * swing boundary instead of mid-motion.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class HackNumbersHandle : MonoBehaviour
{
    [SerializeField] private HackNumbersCell[] selection;

    private Button button;
    
    private Sequence anim;

    private bool selected = false;

    public HackNumbersCell[] Selection => selection;

    public Button Button => button;
    
    private void Awake()
    {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// Any earlier sequence is killed first, so repeated calls don't stack tweens. The swing
    /// direction is read from the rotation at this call, so later rotation changes are not picked
    /// up until Init runs again.
    /// </summary>
    public void Init(HackNumbersCell[] selection)
    {
        this.selection = selection;
        
        //anim
        if (anim != null)
            anim.Kill();
        anim = DOTween.Sequence();
        anim.SetAutoKill(false);
        
        // Moves 6 units along (sin z, -cos z) and back, 0.25 s each way. At z = 0 the handle dips
        // 6 down; at z = 90 it moves 6 right.
        anim.Append
        (DOTween
            .Sequence()
            .Insert
            (0.0f,
                transform
                    .DOLocalMoveX(Mathf.Sin(
                        Mathf.Deg2Rad * transform.localRotation.eulerAngles.z
                        ) * 6.0f, 0.25f)
                    .SetRelative()
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutSine)
            ).Insert
            (0.0f,
                transform
                    .DOLocalMoveY(Mathf.Cos(
                        Mathf.Deg2Rad * transform.localRotation.eulerAngles.z
                        ) * -6.0f, 0.25f)
                    .SetRelative()
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutSine)
            ));
        // Pausing only here, between swings, means a deselected handle always stops at its
        // starting position.
        anim.AppendCallback(() =>
        {
            if (!selected)
                anim.Pause();
        });
        // Same swing in the opposite direction.
        anim.Append
        (DOTween
            .Sequence()
            .Insert
            (0.0f,
                transform
                    .DOLocalMoveX(Mathf.Sin(
                                      Mathf.Deg2Rad * transform.localRotation.eulerAngles.z
                                  ) * -6.0f, 0.25f)
                    .SetRelative()
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutSine)
            ).Insert
            (0.0f,
                transform
                    .DOLocalMoveY(Mathf.Cos(
                                      Mathf.Deg2Rad * transform.localRotation.eulerAngles.z
                                  ) * 6.0f, 0.25f)
                    .SetRelative()
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutSine)
            ));
        anim.AppendCallback(() =>
        {
            if (!selected)
                anim.Pause();
        });
        anim.SetLoops(-1);
        // Built paused, so the handle only swings once it is selected.
        anim.Pause();
    }

    private void OnDestroy()
    {
        if (anim != null)
            anim.Kill();
    }

    public void OnSelect()
    {
        selected = true;
        // Resumes from the swing boundary where a callback paused it.
        anim.Play();
    }

    public void OnDeselect()
    {
        selected = false;
    }
}
