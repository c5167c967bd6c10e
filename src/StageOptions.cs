/*
 * Stage command whose type selects one of four actions on the active chart: set the location,
 * change the background, set item reactions or set dialog options. A background change either
 * fades to a new background or starts or stops the camera's distortion glitch. The fade uses the
 * background's own version, or this command's version string for the Image type. BackgroundOptions
 * carries the parameters for Stage.ChangeAnimatedBackground and is also filled in field by field
 * by OrderedInvestigation. With no active chart, the command just continues.
 */
using UnityEngine;
using DG.Tweening;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Stage", 
             "Stage Options", 
             "Controls the stage.")]
public class StageOptions : Command
{
    public enum Type
    {
        Location,
        Background,
        ItemReactions,
        DialogOptions,
    }

    public enum BackgroundType
    {
        Change,
        Effect,
        Image,
    }

    public enum EffectType
    {
        Distortion
    }

    public enum EffectMode
    {
        Start,
        Stop
    }

    /// <summary>
    /// A default-constructed value has null background and version, duration 0 and
    /// waitUntilFinished false, so callers must set every field they rely on.
    /// </summary>
    public struct BackgroundOptions
    {
        public Background background;
        public string version;
        public float duration;
        public bool waitUntilFinished;

        public BackgroundOptions(Background background, string version, float duration, bool waitUntilFinished)
        {
            this.background = background;
            this.version = version;
            this.duration = duration;
            this.waitUntilFinished = waitUntilFinished;
        }
    }

    [SerializeField] private Type type;
    [SerializeField] private Location location;
    [SerializeField] private Background background;
    [SerializeField] private BackgroundType backgroundType;
    /// <summary>
    /// intensity and colorIntensity, along with flipIntensity, are used only when the distortion
    /// effect is started.
    /// </summary>
    [SerializeField] private float intensity = 1.0f;
    [SerializeField] private float colorIntensity = 0.5f;
    /// <summary>
    /// Seconds used by background fades and by both glitch activation and deactivation. The
    /// inspector limits it to 0 to 10.
    /// </summary>
    [Range(0.0f, 10.0f)] [SerializeField] private float duration = 1.0f;
    [SerializeField] private Sprite image;
    /// <summary>
    /// Read only by the Image background type. Change uses the background's own Version instead.
    /// </summary>
    [SerializeField] private string version;
    [SerializeField] private EffectType effectType;
    [SerializeField] private EffectMode effectMode;
    [SerializeField] private float flipIntensity;
    /// <summary>
    /// Matters for timing only in the distortion branch, where it decides whether Continue runs
    /// when the effect coroutine ends or right after it starts. Background fades receive the flag
    /// in their options but always continue from the stage callback.
    /// </summary>
    [SerializeField] private bool waitUntilFinished;
    [SerializeField] private ItemReactions itemReactions;
    [SerializeField] private DialogOptions dialogOptions;

    public Background Background
    {
        get
        {
            return background; 
        }
    }

    public Sprite VersionImage
    {
        get
        {
            return image;
        }
    }

    /// <summary>
    /// The only property with a setter. It lets other code replace the version string used by the
    /// Image background type.
    /// </summary>
    public string Version
    {
        get
        {
            return version;
        }
        set
        {
            version = value;
        }
    }

    public override void OnEnter()
    {
        // Without an active chart there is no stage or chart state to change, so the command is
        // skipped.
        if (DryState.ActiveChart == null)
        {
            Continue();
            return;
        }

        System.Action onComplete = () => { };
        System.Action onStartExecuting = () => { };

        // Exactly one of the two callbacks becomes Continue and the other stays a no-op, so the
        // effect branch continues exactly once.
        if (waitUntilFinished)
        {
            onComplete = Continue;
        }
        else
        {
            onStartExecuting = Continue;
        }

        switch (type)
        {
            // Location, item reactions and dialog options are plain assignments on the chart,
            // followed by an immediate Continue.
            case Type.Location:
                DryState.ActiveChart.Location = location;
                Continue();
                break;

            case Type.Background:
                switch (backgroundType)
                {
                    case BackgroundType.Change:

                        // A null background gives a null version. Continue is passed straight to
                        // the stage as its completion callback.
                        BackgroundOptions options = new BackgroundOptions(background,
                                                                          background != null ? background.Version : null,
                                                                          duration,
                                                                          waitUntilFinished);

                        DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, Continue);
                        break;

                    case BackgroundType.Effect:
                        // enabled is true only for EffectMode.Start.
                        bool enabled = effectMode == EffectMode.Start ? true : false;

                        switch (effectType)
                        {
                            case EffectType.Distortion:
                                if (enabled)
                                {
                                    StartCoroutine(DryCamera.Instance.BackgroundGlitch.Activate(intensity, 
                                                                                                flipIntensity, 
                                                                                                colorIntensity, 
                                                                                                duration, 
                                                                                                onComplete));
                                    // Called after StartCoroutine returns, which means after the
                                    // glitch coroutine has run up to its first yield.
                                    onStartExecuting();
                                }
                                else
                                {
                                    StartCoroutine(DryCamera.Instance.BackgroundGlitch.Deactivate(duration, 
                                                                                                  onComplete));
                                    onStartExecuting();
                                }
                                break;
                        }
                        break;

                    case BackgroundType.Image:

                        // Reuses the options variable declared in the Change case, because
                        // variables in a switch section share the whole switch block's scope.
                        // Unlike Change, it pairs the background with this command's own version
                        // field.
                        options = new BackgroundOptions(background, version, duration, waitUntilFinished);

                        DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, Continue);
                        break;
                }
                break;

            case Type.ItemReactions:
                DryState.ActiveChart.ItemReactions = itemReactions;
                Continue();
                break;

            case Type.DialogOptions:
                DryState.ActiveChart.DialogOptions = dialogOptions;
                Continue();
                break;
        }
    }

    public override string GetSummary()
    {
        string description = string.Empty;

        switch (type)
        {
            case Type.Location:

                description = "Change location to ";

                if (location == null)
                {
                    description += "none";
                }
                else
                {
                    description += location.LocationName;
                }

                break;

            case Type.Background:

                switch (backgroundType)
                {

                    case BackgroundType.Change:

                        description = "Change background to ";

                        if (background == null)
                        {
                            description += "none";
                        }
                        else
                        {
                            // The background is named by its LocationName property rather than its
                            // object name.
                            description += background.LocationName;
                        }

                        // For a background whose LocationName is Hall and a duration of 1.5, the
                        // summary reads "Change background to Hall in 1.5 seconds".
                        description += " in " + duration + " seconds";
                        break;

                    case BackgroundType.Effect:
                        description = "Effect " + effectType.ToString();

                        switch (effectMode)
                        {
                            case EffectMode.Start:
                                description += " start";
                                break;

                            case EffectMode.Stop:
                                description += " stop";
                                break;
                        }
                        break;

                    case BackgroundType.Image:

                        // The Image summary requires a background, but when one is set it reports
                        // the sprite's name instead of the background's.
                        if (background == null)
                        {
                            description = "No background selected";
                        }
                        else
                        {
                            description = "Change background image to ";
                            description += image != null ? image.name : "none";
                            description += " in " + duration + " seconds";
                        }
                        break;
                }
                break;

            case Type.ItemReactions:

                description = "Change item reactions to ";

                if (itemReactions == null)
                {
                    description += "none";
                }
                else
                {
                    description += itemReactions.name;
                }

                break;

            case Type.DialogOptions:

                description = "Change dialog options to ";

                if (dialogOptions == null)
                {
                    description += "none";
                }
                else
                {
                    description += dialogOptions.name;
                }

                break;

        }

        return description;
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 190, 100, 255);
    }
}
