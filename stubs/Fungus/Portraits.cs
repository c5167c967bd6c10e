// Stand-in for Fungus's characters and portraits (Character, Stage, PortraitController, PortraitOptions,
// PortraitState and their enums): Show/Hide/MoveToFront put a character's portrait Image on the stage's
// portrait canvas at once (no fades or moves drawn) and call back after the fade time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{
    public enum DisplayType
    {
        None,
        Show,
        Hide,
        Replace,
        MoveToFront
    }

    public enum FacingDirection
    {
        None,
        Left,
        Right
    }

    public enum PositionOffset
    {
        None,
        OffsetLeft,
        OffsetRight
    }

    public class PortraitState
    {
        public bool onScreen;
        public bool dimmed;
        public DisplayType display;
        public Sprite portrait;
        public Image portraitImage;
        public RectTransform position;
        public FacingDirection facing;
    }

    public class PortraitOptions
    {
        public Character character;
        public Sprite portrait;
        public DisplayType display;
        public float fadeDuration = 0.5f;
        public float moveDuration = 1f;
        public bool move;
        public RectTransform toPosition;

        // The stand-in always uses the options as given.
        public PortraitOptions(bool useDefaultSettings = true)
        {
        }
    }

    public class Character : MonoBehaviour
    {
        [SerializeField] protected string nameText = "";
        [SerializeField] protected Sprite defaultPortrait;

        PortraitState state = new PortraitState();

        public virtual string NameText { get { return nameText; } }

        public virtual PortraitState State
        {
            get { return state; }
            set { state = value ?? new PortraitState(); }
        }

        public virtual Sprite DefaultPortrait
        {
            get { return defaultPortrait; }
            set { defaultPortrait = value; }
        }
    }

    /// <summary>
    /// Unlike Fungus, an enabled stage here is not added to a static ActiveStages list.
    /// </summary>
    public class Stage : MonoBehaviour
    {
        [SerializeField] protected Canvas portraitCanvas;
        [SerializeField] protected float fadeDuration = 0.5f;
        [SerializeField] protected float moveDuration = 1f;
        [SerializeField] protected LeanTweenType fadeEaseType = LeanTweenType.easeOutQuad;
        [SerializeField] protected Vector2 shiftOffset;
        [SerializeField] protected RectTransform defaultPosition;
        [SerializeField] protected List<RectTransform> positions = new List<RectTransform>();
        [SerializeField] protected List<Character> charactersOnStage = new List<Character>();
        [SerializeField] protected bool dimPortraits;

        public virtual List<Character> CharactersOnStage { get { return charactersOnStage; } }
        public virtual Canvas PortraitCanvas { get { return portraitCanvas; } }

        /// <summary>
        /// DimPortraits is only stored and is never read when portraits are shown, so no portrait
        /// is tinted here, unlike Fungus, which darkens the portraits of characters who are not
        /// speaking.
        /// </summary>
        public virtual bool DimPortraits
        {
            get { return dimPortraits; }
            set { dimPortraits = value; }
        }

        public virtual float FadeDuration
        {
            get { return fadeDuration; }
            set { fadeDuration = value; }
        }

        public virtual float MoveDuration
        {
            get { return moveDuration; }
            set { moveDuration = value; }
        }

        public virtual Vector2 ShiftOffset { get { return shiftOffset; } }
        public virtual RectTransform DefaultPosition { get { return defaultPosition; } }
        public virtual LeanTweenType FadeEaseType { get { return fadeEaseType; } }
        public virtual List<RectTransform> Positions { get { return positions; } }

        public RectTransform GetPosition(string positionString)
        {
            foreach (RectTransform position in positions)
                if (position != null && string.Equals(position.name, positionString, StringComparison.OrdinalIgnoreCase))
                    return position;
            return null;
        }

        public virtual void RunPortraitCommand(PortraitOptions options, Action onComplete)
        {
            Portraits.Run(this, this, options, onComplete);
        }
    }

    public class PortraitController : MonoBehaviour
    {
        protected float waitTimer;
        protected Stage stage;

        protected virtual void Awake()
        {
            stage = GetComponentInParent<Stage>();
        }

        protected virtual IEnumerator WaitUntilFinished(float duration, Action onComplete = null)
        {
            waitTimer = duration;
            while (waitTimer > 0f)
            {
                yield return null;
                waitTimer -= Time.deltaTime;
            }
            onComplete?.Invoke();
        }

        public virtual void RunPortraitCommand(PortraitOptions options, Action onComplete)
        {
            Portraits.Run(stage, this, options, onComplete);
        }
    }

    // The portrait work shared by Stage and PortraitController (neither calls the other's override).
    internal static class Portraits
    {
        internal static void Run(Stage stage, MonoBehaviour runner, PortraitOptions options, Action onComplete)
        {
            Character character = options.character;
            PortraitState state = character.State;
            switch (options.display)
            {
                case DisplayType.Show:
                // Replace is handled as Show of this character only, unlike Fungus, which also
                // hides the replaced character.
                case DisplayType.Replace:
                    Sprite portrait = options.portrait != null ? options.portrait : character.DefaultPortrait;
                    RectTransform position = options.toPosition != null ? options.toPosition : stage.DefaultPosition;
                    if (state.portraitImage == null)
                    {
                        var go = new GameObject(character.name);
                        go.transform.SetParent(stage.PortraitCanvas.transform, false);
                        state.portraitImage = go.AddComponent<Image>();
                    }
                    state.portraitImage.gameObject.SetActive(true);
                    state.portraitImage.sprite = portrait;
                    if (position != null) state.portraitImage.transform.position = position.position;
                    state.onScreen = true;
                    state.display = DisplayType.Show;
                    state.portrait = portrait;
                    state.position = position;
                    if (!stage.CharactersOnStage.Contains(character)) stage.CharactersOnStage.Add(character);
                    break;
                case DisplayType.Hide:
                    if (state.portraitImage != null) state.portraitImage.gameObject.SetActive(false);
                    state.onScreen = false;
                    state.display = DisplayType.Hide;
                    stage.CharactersOnStage.Remove(character);
                    break;
                case DisplayType.MoveToFront:
                    if (state.portraitImage != null)
                    {
                        Transform t = state.portraitImage.transform;
                        if (t.parent != null) t.SetSiblingIndex(t.parent.childCount);
                    }
                    state.display = DisplayType.MoveToFront;
                    break;
            }
            if (options.fadeDuration <= 0f || !runner.gameObject.activeInHierarchy) onComplete?.Invoke();
            else runner.StartCoroutine(After(options.fadeDuration, onComplete));
        }

        static IEnumerator After(float seconds, Action onComplete)
        {
            yield return new WaitForSeconds(seconds);
            onComplete?.Invoke();
        }
    }
}
