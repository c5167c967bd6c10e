/*
 * Runs a full-screen loading overlay that fades a black screen and a ripple image in and out, and
 * loads scenes asynchronously behind them. Awake builds four reusable DOTween sequences once: show
 * and hide for the black screen, showRipple and hideRipple for the ripple. The other methods
 * replay them with Restart. LoadScene(int, ...) chains them around an async load: black in, ripple
 * in, wait for loading, ripple out, activate the scene, run the in-between callback, black out.
 * Every public method depends on Awake having run on the surviving singleton, since the sequences
 * exist only there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class DryLoading : MonoBehaviour
{
    /// <summary>
    /// Holds the first DryLoading to wake; any later copy destroys its own GameObject before
    /// building sequences.
    /// </summary>
    private static DryLoading instance;

    public static DryLoading Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// When set, Start loads sceneToLoad, a build index, through LoadStartingScene; otherwise Start
    /// only starts the chart if DryState is available.
    /// </summary>
    [SerializeField] private bool loadOnStart;
    [SerializeField] private int sceneToLoad;

    [SerializeField] private RectTransform ripple;
    [SerializeField] private RectTransform blackScreen;

    /// <summary>
    /// Raycasts are blocked from the start of show until the end of hide, but the group is
    /// interactable only between the end of show and the start of hide.
    /// </summary>
    protected CanvasGroup canvasGroup;

    protected Sequence show, showRipple;
    protected Sequence hide, hideRipple;

    private void Awake()
    {
        // Check if instance already exists
        if (instance == null)
            // if not, set instance to this
            instance = this;
        // If instance already exists and it's not this:
        else
        {
            // Destroy this gameObject
            Destroy(gameObject);
            return;
        }

        canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        // The root stays fully opaque throughout, and what is visible is driven by the two child
        // CanvasGroups.
        canvasGroup.alpha = 1;

        // Both ripple and blackScreen must carry their own CanvasGroup, because the alpha
        // assignments and fades below use it directly.
        CanvasGroup rippleGroup = ripple.GetComponent<CanvasGroup>();
        rippleGroup.alpha = 0;
        ripple.gameObject.SetActive(false);

        CanvasGroup blackScreenGroup = blackScreen.GetComponent<CanvasGroup>();
        blackScreenGroup.alpha = 0;
        blackScreen.gameObject.SetActive(false);

        show = DOTween.Sequence();
        // Auto-kill is off so the sequence survives completion and can be replayed with Restart
        // any number of times.
        show.SetAutoKill(false);

        show.AppendCallback(() =>
        {
            canvasGroup.blocksRaycasts = true;
            blackScreen.gameObject.SetActive(true);
        });

        // The fade is inserted at time 0, so it runs alongside the first callback, and the next
        // appended callback fires only after the 0.4 s fade ends.
        show.Insert(0, blackScreenGroup.DOFade(1, 0.4f));

        show.AppendCallback(() =>
        {
            canvasGroup.interactable = true;
        });

        showRipple = DOTween.Sequence();
        showRipple.SetAutoKill(false);

        showRipple.AppendCallback(() =>
        {
            ripple.gameObject.SetActive(true);
        });

        showRipple.Insert(0, rippleGroup.DOFade(1, 0.3f));

        hide = DOTween.Sequence();
        hide.SetAutoKill(false);

        hide.AppendCallback(() =>
        {
            canvasGroup.interactable = false;
        });

        // The fade starts 0.3 s in, so input stops at once, the screen fades from 0.3 s to 0.7 s,
        // and raycasts are released at 0.7 s.
        hide.Insert(0.3f, blackScreenGroup.DOFade(0, 0.4f));

        hide.AppendCallback(() =>
        {
            canvasGroup.blocksRaycasts = false;
            blackScreen.gameObject.SetActive(false);
        });

        hideRipple = DOTween.Sequence();
        hideRipple.SetAutoKill(false);

        // No leading callback is needed here; the ripple stays active while fading and is
        // deactivated by the trailing callback.
        hideRipple.Insert(0, rippleGroup.DOFade(0, 0.3f));

        hideRipple.AppendCallback(() =>
        {
            ripple.gameObject.SetActive(false);
        });
    }
    
    void Start ()
    {
        if (loadOnStart)
            StartCoroutine(LoadStartingScene());
		else if (DryState.IsAvailable)
        {
            DryState.StartChart();
        }
	}

    /// <summary>
    /// Restarting while the sequence is still playing jumps it back to its start; the callback runs
    /// only after it completes.
    /// </summary>
    public IEnumerator Obscure(System.Action onComplete = null)
    {
        show.Restart(true);
        yield return show.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    public IEnumerator Expose(System.Action onComplete = null)
    {
        hide.Restart(true);
        yield return hide.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    public IEnumerator ShowAnimation(System.Action onComplete = null)
    {
        showRipple.Restart(true);
        yield return showRipple.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    public IEnumerator HideAnimation(System.Action onComplete = null)
    {
        hideRipple.Restart(true);
        yield return hideRipple.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Void wrapper for callers that cannot start coroutines, such as UI events; it starts the
    /// chart once the new scene is active.
    /// </summary>
    public void LoadScene(int scene)
    {
        StartCoroutine(LoadScene(scene, delegate
        {
            if (DryState.IsAvailable)
            {
                DryState.StartChart();
            }
        }));
    }

    /// <summary>
    /// Before starting the chart, this swaps in DryState's alternative starting block and
    /// alternative chart.
    /// </summary>
    public void LoadSceneAlternative(int scene)
    {
        StartCoroutine(LoadScene(scene, delegate
        {
            if (DryState.IsAvailable)
            {
                DryState.Instance.StartingBlock = DryState.Instance.AlternativeBlock;
                DryState.ActiveChart = DryState.Instance.AlternativeChart;

                DryState.StartChart();
            }
        }));
    }

    public virtual IEnumerator LoadScene(int scene, System.Action inBetween = null, System.Action onComplete = null)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
        // Unity halts an async load at progress 0.9 while activation is off, so the new scene
        // stays hidden until the overlay is ready.
        ao.allowSceneActivation = false;

        show.Restart(true);
        // Waiting 0.4 s, the length of the black fade, makes the ripple start appearing only over
        // a fully black screen.
        yield return new WaitForSeconds(0.4f);
        showRipple.Restart(true);
        
        yield return show.WaitForCompletion();
        yield return showRipple.WaitForCompletion();

        // This keeps looping until the load reaches the 0.9 hold point described above.
        while (ao.progress != 0.9f)
        {
            yield return null;
        }

        hideRipple.Restart(true);
        yield return hideRipple.WaitForCompletion();

        ao.allowSceneActivation = true;

        while (!ao.isDone)
            yield return null;

        // Saveables are collected only when an in-between callback is supplied, and always just
        // before that callback runs in the new scene.
        if (inBetween != null)
        {
            DryData.Instance.CollectSaveables();
            inBetween();
        }

        hide.Restart(true);

        yield return hide.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    public virtual IEnumerator LoadStartingScene (System.Action inBetween = null, System.Action onComplete = null)
    {
        // The load always passes the chart-starting delegate in the in-between slot and forwards
        // onComplete unchanged.
        yield return StartCoroutine(LoadScene(sceneToLoad, delegate
        {
            if (DryState.IsAvailable)
            {
                DryState.StartChart();
            }
        }, onComplete));
    }
}
