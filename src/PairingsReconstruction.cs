/*
 * Runs a pairing puzzle in which the player picks a subject and toggles concept icons on it until
 * every targeted subject's icons match a pattern. StartReconstruction fades the panel in and polls
 * a completed flag that OnConceptSelected refreshes. It then plays a sound, fades out and calls
 * back. Descriptions are typed by two Fungus Writers, or passed to a DryInspect when the
 * five-argument overload supplies one together with its own subjects, concepts and solution.
 */
using System.Collections;
using System.Collections.Generic;
using Fungus;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class PairingsReconstruction : MonoBehaviour
{
    [SerializeField]
    private AudioClip correctSound;

    [SerializeField]
    private SkeletonAnimation background;
    [SerializeField]
    private CanvasGroup characterImage;
    [SerializeField]
    private Writer subjectWriter;
    [SerializeField]
    private Writer conceptWriter;
    [SerializeField]
    private Color selectedSubjectColor;
    [SerializeField]
    private Color unselectedSubjectColor;
    [SerializeField]
    private List<PairingsSubject> subjects = new List<PairingsSubject>();
    [SerializeField]
    private List<PairingsConcept> concepts = new List<PairingsConcept>();

    private bool completed = false;
    /// <summary>
    /// Maps a subject index to the activation pattern its icons must show, one flag per icon in
    /// order.
    /// </summary>
    private Dictionary<int, List<bool>> pairings = new Dictionary<int, List<bool>>();

    private Sequence show;
    private Sequence hide;

    private CanvasGroup canvasGroup;
    /// <summary>
    /// -1 means nothing has been chosen yet, which lets the first focus and selection calls take
    /// effect.
    /// </summary>
    private int focusedConcept = -1;
    private int selectedSubject = -1;

    /// <summary>
    /// Set only while the five-argument StartReconstruction runs; null means the descriptions go to
    /// the two Writers.
    /// </summary>
    private DryInspect descriptionInspector;
    private Dictionary<int, List<bool>> solution;

    private void Awake()
    {
        float duration = 1f;

        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
        characterImage.alpha = 0;
        // Starts 100 units left, so the show sequence's relative +100 move returns the image to
        // its placed position.
        characterImage.transform.localPosition += new Vector3(-100, 0, 0);
        background.gameObject.SetActive(true);
        background.skeleton.A = 0;

        show = DOTween.Sequence();
        show.SetAutoKill(false);
        show.AppendCallback(() =>
        {
            background.gameObject.SetActive(true);
        });
        show.Append(canvasGroup.DOFade(1, duration));
        // Inserted at 0, so the background fades in together with the panel.
        show.Insert(0, DOTween.To(() => background.skeleton.A, x => background.skeleton.A = x, 1, duration));
        show.Append(DOTween.Sequence().Insert(0, characterImage.DOFade(1, 0.6f)).Insert(0, characterImage.transform.DOLocalMoveX(100, 0.6f).SetRelative()));
        show.AppendCallback(() =>
        {
            // Input is enabled only after every fade has ended.
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        });

        hide = DOTween.Sequence();
        hide.SetAutoKill(false);
        hide.AppendCallback(() =>
        {
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        });
        hide.Append(DOTween.Sequence().Insert(0, characterImage.DOFade(0, 0.6f)).Insert(0, characterImage.transform.DOLocalMoveX(-100, 0.6f).SetRelative()));
        hide.Append(canvasGroup.DOFade(0, duration));
        // Starts at 0.6 s, so the background fades together with the panel once the character has
        // left.
        hide.Insert(0.6f, DOTween.To(() => background.skeleton.A, x => background.skeleton.A = x, 0, duration));
        hide.AppendCallback(() =>
        {
            background.gameObject.SetActive(false);
        });

        background.gameObject.SetActive(false);
    }

    public void OnConceptFocus(int index)
    {
        // Repeated focus on the same concept is ignored, so the writer is not restarted. With an
        // inspector, the text is said there and the writers are left alone.
        if (focusedConcept != index)
        {
            focusedConcept = index;
            if (descriptionInspector != null)
            {
                descriptionInspector.Say(concepts[index].Description);
                return;
            }
            conceptWriter.Stop();
            conceptWriter.StopAllCoroutines();
            conceptWriter.StartCoroutine(conceptWriter.Write(concepts[index].Description, true, false, true, null, null));
        }
    }

    public void OnConceptSelected(int index)
    {
        // Needs a selected subject, which StartReconstruction provides by selecting subject 0
        // first. The result updates the flag that the waiting loop polls.
        subjects[selectedSubject].Toggle(index);
        completed = CheckCompleteConditions();
    }

    public void OnSubjectSelected(int index)
    {
        if (index != selectedSubject)
        {
            selectedSubject = index;
            for (int i = 0; i < subjects.Count; i++)
            {
                if (i == index)
                {
                    subjects[i].Select();
                }
                else
                {
                    subjects[i].Deselect();
                }
            }
            if (descriptionInspector != null)
            {
                descriptionInspector.Say(subjects[index].Description);
                return;
            }
            subjectWriter.Stop();
            subjectWriter.StopAllCoroutines();
            subjectWriter.StartCoroutine(subjectWriter.Write(subjects[index].Description, true, false, true, null, null));
        }
    }

    /// <summary>
    /// Every subject named in pairings must match both in count and flag by flag; subjects without
    /// an entry are not checked, and an empty dictionary passes. For example, subject 1 with target
    /// {false, true, false, true, true} passes only when icons 1, 3 and 4 are on and 0 and 2 are
    /// off.
    /// </summary>
    private bool CheckCompleteConditions()
    {
        foreach (KeyValuePair<int, List<bool>> pairing in pairings)
        {
            PairingsSubject subject = subjects[pairing.Key];
            List<bool> activations = subject.GetConceptsActivations();
            if (activations.Count == pairing.Value.Count)
            {
                for (int i = 0; i < pairing.Value.Count; i++)
                {
                    if (activations[i] != pairing.Value[i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public IEnumerator StartReconstruction(System.Action onComplete = null)
    {
        // Selects subject 0 and focuses concept 0 before anything else, so at least one of each
        // must exist.
        OnSubjectSelected(0);
        OnConceptFocus(0);

        completed = false;
        pairings.Clear();

        pairings[0] = new List<bool> { true, true, true, false, false };
        pairings[1] = new List<bool> { false, true, false, true, true };
        pairings[2] = new List<bool> { true, true, true, false, true };
        if (solution != null)
        {
            // Replaces the built-in targets with a new dictionary that shares the solution's
            // lists.
            pairings = new Dictionary<int, List<bool>>(solution);
        }

        show.Restart(true);
        yield return show.WaitForCompletion();

        // Checked once here in case the icons already match. After that only OnConceptSelected
        // changes the flag, and the loop waits one frame at a time.
        completed = CheckCompleteConditions();

        while (!completed)
        {
            yield return null;
        }

        canvasGroup.interactable = false;

        yield return new WaitForSeconds(0.5f);

        DryAudio.Instance.PlaySound(correctSound, 1f);

        yield return new WaitForSeconds(2f);

        hide.Restart(true);
        yield return hide.WaitForCompletion();

        pairings.Clear();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Runs the reconstruction above with the given data; a null argument keeps the serialized
    /// subjects and concepts or the built-in solution. Descriptions go to descriptionInspector when
    /// one is given, and it is stopped at the end.
    /// </summary>
    public IEnumerator StartReconstruction(List<PairingsSubject> subjects, List<PairingsConcept> concepts, Dictionary<int, List<bool>> solution, DryInspect descriptionInspector, System.Action onComplete)
    {
        if (subjects != null)
        {
            this.subjects = subjects;
        }
        if (concepts != null)
        {
            this.concepts = concepts;
        }
        this.solution = solution;
        this.descriptionInspector = descriptionInspector;

        // Forgets the previous selection so the first subject and concept are described again.
        selectedSubject = -1;
        focusedConcept = -1;

        // The one-argument overload starts over at subject 0 and concept 0. The subjects and
        // concepts set here stay after the run, while the solution and inspector are cleared.
        yield return StartReconstruction(null);

        if (descriptionInspector != null)
        {
            descriptionInspector.Stop();
        }
        this.descriptionInspector = null;
        this.solution = null;

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
