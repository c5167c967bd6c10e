/*
 * Shows up to three demon eyes as a counter that damage closes one by one, fades the group in and
 * out, and saves how many are open. EyesOpened drives the eye objects. Damage runs Fungus blocks
 * around the change and reports whether all eyes are shut. Load goes through the same setter, so
 * the visuals match loaded data.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Fungus;

[ExecuteInEditMode]
public class DryDemonEyes : MonoBehaviour, IShowable, ISaveLoadable
{
    [SerializeField]
    private List<DemonEye> eyes;

    [SerializeField]
    private RectTransform eyesContainer;

    private Sequence show;
    private Sequence hide;
    private CanvasGroup canvasGroup;

    private int maxEyes = 3;

    public int EyesOpened
    {
        get { return eyesOpened; }
        set
        {
            eyesOpened = value;

            // The first maxEyes minus eyesOpened eyes are shut; with 1 open, eyes 0 and 1 close
            // and eye 2 stays open.
            int shutEyes = maxEyes - eyesOpened;
            for (int i = 0; i < eyes.Count; ++i)
            {
                DemonEye e = eyes[i];

                if (i < shutEyes)
                {
                    e.Opened.SetActive(false);
                    e.Closed.SetActive(true);
                }
                else
                {
                    e.Opened.SetActive(true);
                    e.Closed.SetActive(false);
                }
            }
        }
    }

    [SerializeField]
    private int eyesOpened = 3;

    public IList<DemonEye> Eyes { get { return eyes.AsReadOnly(); } }

    public Transform ToFollow { get; set; }


    #region Singleton

    private static DryDemonEyes instance;

    public static DryDemonEyes Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            instance = this;
        }

        float duration = 0.5f;

        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.0f;

        // Auto-kill is off so Show and Hide can restart these sequences any number of times.
        show = DOTween.Sequence().SetAutoKill(false);
        show.Append(canvasGroup.DOFade(1.0f, duration));

        hide = DOTween.Sequence().SetAutoKill(false);
        hide.Append(canvasGroup.DOFade(0.0f, duration));
    }

    #endregion

    void Update()
    {
        if (ToFollow != null)
        {
            // Keeps the eyes on the followed transform each frame until Hide clears it.
            eyesContainer.position = ToFollow.position;
        }
    }

    public IEnumerator Hide(Action action)
    {
        hide.Restart(true);
        yield return hide.WaitForCompletion();

        // Following stops only after the fade-out finishes.
        ToFollow = null;

        if (action != null)
        {
            action();
        }
    }

    public IEnumerator Damage(Block allClosedBlock, int damage = 1, Action<Block> onComplete = null)
    {
        Block damageDemonSpriteStuff = GetComponent<Flowchart>().FindBlock("Damage");
        yield return damageDemonSpriteStuff.Execute(0, null);

        // The clamp keeps the count in 0 to maxEyes; 1 open eye taking 2 damage gives 0, not -1.
        EyesOpened = Mathf.Clamp(EyesOpened - damage, 0, maxEyes);

        Block toNormal = GetComponent<Flowchart>().FindBlock("ToNormal");
        yield return toNormal.Execute(0, null);

        // Passes allClosedBlock only when no eyes remain, and null otherwise, so the caller can
        // branch on it.
        if (EyesOpened == 0)
        {
            if (onComplete != null)
            {
                onComplete(allClosedBlock);
            }
        }
        else
        {
            if (onComplete != null)
            {
                onComplete(null);
            }
        }
    }

    public void Restore()
    {
        EyesOpened = maxEyes;
    }

    public IEnumerator Show(Action action)
    {
        show.Restart(true);
        yield return show.WaitForCompletion();

        if (action != null)
        {
            action();
        }
    }


    #region ISaveLoadable implementation

    public string GetID()
    {
        return "DemonEyes.Remaining";
    }

    public void Save(out DataBag data)
    {
        // The number of opened eyes is saved here.
        data = new DataBag();

        data.keys.Add("remaining");
        // Stored as text, which Load parses back with Convert.ToInt32.
        data.values.Add("" + eyesOpened);
    }

    public void Load(DataBag data)
    {
        // If the key is missing, IndexOf gives -1 and the lookup throws.
        EyesOpened = Convert.ToInt32(data.values[data.keys.IndexOf("remaining")]);
    }
    #endregion
}
