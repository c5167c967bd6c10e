using System.Collections.Generic;
using UnityEngine;
using Fungus;

/// <summary>
/// A character drawn by a Spine skeleton, the animated twin of Fungus's Character. Its prefab is put
/// on the stage by AnimatedPortraitController; its state says where and how it is shown.
/// Runs in edit mode so characters register in the active list while editing as well.
/// </summary>
[ExecuteInEditMode]
public class AnimatedCharacter : MonoBehaviour
{
    /// <summary>
    /// Where and how an animated character is shown. Charts copy it field by field to snapshot it.
    /// </summary>
    public class AnimatedPortraitState
    {
        public bool dimmed;
        public DisplayType display;
        public FacingDirection facing;
        public bool onScreen;
        public string animation;
        /// <summary>
        /// The object on the stage, null while the character is not shown.
        /// </summary>
        public StageCharacter character;
        public RectTransform position;
    }

    private static List<AnimatedCharacter> activeAnimatedCharacters = new List<AnimatedCharacter>();

    [SerializeField]
    private string nameText;
    [SerializeField]
    private Color nameColor = Color.white;
    /// <summary>
    /// The animation a new portrait starts with, and the fallback when none is given.
    /// </summary>
    [SerializeField]
    private string defaultAnimation;
    /// <summary>
    /// The way the art faces; other facings flip the portrait.
    /// </summary>
    [SerializeField]
    private FacingDirection portraitsFace;
    /// <summary>
    /// The prefab put on the stage, with a StageCharacter on its root.
    /// </summary>
    [SerializeField]
    private GameObject characterPrefab;

    private AnimatedPortraitState state = new AnimatedPortraitState();

    /// <summary>
    /// Saves and log entries find characters here by name, so names must be unique.
    /// </summary>
    public static List<AnimatedCharacter> ActiveAnimatedCharacters
    {
        get { return activeAnimatedCharacters; }
    }

    /// <summary>
    /// Never null: setting null gives a fresh state.
    /// </summary>
    public AnimatedPortraitState State
    {
        get { return state; }
        set { state = value ?? new AnimatedPortraitState(); }
    }

    public string NameText
    {
        get { return nameText; }
    }

    public Color NameColor
    {
        get { return nameColor; }
    }

    public string DefaultAnimation
    {
        get { return defaultAnimation; }
    }

    public FacingDirection PortraitsFace
    {
        get { return portraitsFace; }
    }

    public GameObject CharacterPrefab
    {
        get { return characterPrefab; }
    }

    void OnEnable()
    {
        if (!activeAnimatedCharacters.Contains(this))
        {
            activeAnimatedCharacters.Add(this);
        }
    }

    void OnDisable()
    {
        activeAnimatedCharacters.Remove(this);
    }
}
