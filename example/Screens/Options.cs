/*
 * Builds the options window and its settings panel. Each settings control is made inside the
 * settings' options container and wired to the OptionsMenu or SettingsMenu that owns its callback.
 * Labels come from Caption, which pairs a Text with a TextTranslator under a localization id built
 * from the control's name. The language chooser carries its own Fungus flowchart, whose prompt
 * blocks call back into the LanguageSetter through InvokeEvent commands.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The options window: the save slots and the settings; in a game (showSaveButton) also the save
    /// button and the buttons back to the hub and out to the title.
    /// </summary>
    public static OptionsMenu Options(Transform canvas, bool showSaveButton)
    {
        OptionsMenu options = Build.Make<OptionsMenu>("Options", canvas);
        Host.Set(options, "showSaveButton", showSaveButton);
        Host.Set(options, "settings", Settings(options));
        // SaveSlots wires the save button's click whatever showSaveButton is; the next line only
        // hides that button outside a game.
        SaveSlots(options);
        Get<CanvasGroup>(options, "saveButton").gameObject.SetActive(showSaveButton);
        if (showSaveButton)
        {
            RectTransform window = Get<RectTransform>(options, "window");
            // Caption puts the translated label on the same object Build.On returns, so the button
            // and its text share one object.
            Caption(Build.On(window, "Close Options", options.OnExitButton).transform, "OPTIONS.CLOSE");
            Caption(Build.On(window, "Exit Game", options.OnExitGameButton).transform, "OPTIONS.EXIT");
        }
        return options;
    }

    /// <summary>
    /// The settings, on the options' window: the volume and brightness sliders, resolution, window
    /// mode, quality, autosave and language, and Apply. The two-sided switches are driven by their
    /// side buttons (SwitchTo), their BooleanSetter only moving the highlight.
    /// </summary>
    static SettingsMenu Settings(OptionsMenu options)
    {
        SettingsMenu settings = Build.Make<SettingsMenu>("Settings", Get<RectTransform>(options, "window"));
        Transform list = Get<RectTransform>(settings, "optionsContainer");

        Volume(list, "Music Volume", VolumeOption.MixerGroup.Music, options.OnChangeMusicVolume);
        Volume(list, "SFX Volume", VolumeOption.MixerGroup.SFX, options.OnChangeSFXVolume);

        BrightnessOption brightness = Build.Make<BrightnessOption>("Brightness", list);
        Slider slider = Named(Get<Slider>(brightness, "brightnessSlider"), "Brightness Slider");
        // The range is written straight to the slider's serialized m_MinValue and m_MaxValue, so a
        // value of 1 sits at the slider's centre between 0.5 and 1.5.
        Host.Set(slider, "m_MinValue", 0.5f);
        Host.Set(slider, "m_MaxValue", 1.5f);
        // Listeners run in the order they are added, so the brightness is applied before the value
        // text changes.
        slider.onValueChanged.AddListener(settings.OnChangeBrightness);
        slider.onValueChanged.AddListener(brightness.SetValueText);
        Named(Get<Text>(brightness, "valueText"), "Brightness Value");
        Heading(brightness, "OPTIONS.BRIGHTNESS");

        ResolutionChooser resolution = Build.Make<ResolutionChooser>("Resolution", list);
        // The event data is dropped; any resolution change re-runs CheckSettings, just as a
        // window-mode change does below.
        Get<EventTrigger.TriggerEvent>(resolution, "resolutionChanged").AddListener(_ => settings.CheckSettings());
        Build.On(resolution, "Previous Resolution", resolution.PrevResolution);
        Build.On(resolution, "Next Resolution", resolution.NextResolution);
        Named(Get<Text>(resolution, "resText"), "Resolution Value");
        Heading(resolution, "OPTIONS.RESOLUTION");
        Host.Set(settings, "resChooser", resolution);

        WindowModeSwitch mode = Build.Make<WindowModeSwitch>("Window Mode", list);
        Get<EventTrigger.TriggerEvent>(mode, "modeChanged").AddListener(_ => settings.CheckSettings());
        // Fullscreen is the left side, so SwitchTo(true) means fullscreen and SwitchTo(false)
        // means windowed; the side ids become OPTIONS.FULLSCREEN and OPTIONS.WINDOWED.
        Switch(mode, "Fullscreen", "Windowed", mode.SwitchTo);
        Heading(mode, "OPTIONS.WINDOW.MODE");
        Host.Set(settings, "modeChooser", mode);

        MultipleSetter quality = Build.Make<MultipleSetter>("Quality", list);
        var events = Get<List<EventTrigger.TriggerEvent>>(quality, "events");
        foreach (string level in new[] { "Low", "Medium", "High" })
        {
            // index is read before the Add and is a fresh local on each pass, so each lambda keeps
            // its own level. With an empty list, Low gets 0, Medium 1 and High 2; a list that
            // already held n events shifts these to n, n+1 and n+2.
            int index = events.Count;
            Caption(Build.Child(level, quality.transform).transform, "OPTIONS.QUALITY." + level.ToUpperInvariant()).gameObject.AddComponent<Button>();
            events.Add(new EventTrigger.TriggerEvent());
            events[index].AddListener(_ => settings.SetGraphicsQuality(index));
        }
        Heading(quality, "OPTIONS.QUALITY");
        Host.Set(settings, "qualityChooser", quality);

        AutoSaveSwitch autosave = Build.Make<AutoSaveSwitch>("Autosave", list);
        // Spaces become dots in the ids, so Autosave On gives OPTIONS.AUTOSAVE.ON.
        Switch(autosave, "Autosave On", "Autosave Off", autosave.SwitchTo);
        Heading(autosave, "OPTIONS.AUTOSAVE");

        Languages(list);

        CanvasGroup apply = Named(Get<CanvasGroup>(settings, "applyButton"), "Apply");
        Caption(apply.transform, "OPTIONS.APPLY");
        Build.On(apply, settings.Apply);
        return settings;
    }

    static void Volume(Transform list, string name, VolumeOption.MixerGroup group, UnityAction<float> onChange)
    {
        VolumeOption volume = Build.Make<VolumeOption>(name, list);
        Host.Set(volume, "group", group);
        Slider slider = Named(Get<Slider>(volume, "volumeSlider"), name + " Slider");
        slider.onValueChanged.AddListener(onChange);
        slider.onValueChanged.AddListener(volume.SetValueText);
        Named(Get<Text>(volume, "valueText"), name + " Value");
        // The heading id comes from the group's enum name, so Music gives OPTIONS.MUSIC.VOLUME,
        // and its slider object is named Music Volume Slider.
        Heading(volume, "OPTIONS." + group.ToString().ToUpperInvariant() + ".VOLUME");
    }

    /// <summary>
    /// A two-sided switch: its BooleanSetter's two texts, each a button for its side.
    /// </summary>
    static void Switch(Component control, string left, string right, UnityAction<bool> switchTo)
    {
        // The control's object must already carry a BooleanSetter; leftText and rightText are read
        // from it only after Fill.
        BooleanSetter setter = Build.Fill(control.GetComponent<BooleanSetter>());
        // Named and Caption each return what the next call takes, so each side is renamed,
        // captioned and made a button in one chain.
        Build.On(Caption(Named(Get<RectTransform>(setter, "leftText"), left), "OPTIONS." + left.ToUpperInvariant().Replace(' ', '.')), () => switchTo(true));
        Build.On(Caption(Named(Get<RectTransform>(setter, "rightText"), right), "OPTIONS." + right.ToUpperInvariant().Replace(' ', '.')), () => switchTo(false));
    }

    /// <summary>
    /// The language chooser: an option per DryLocalization.Language, in its order; a pick pushes
    /// the language, whose confirm block asks before committing it.
    /// </summary>
    static void Languages(Transform list)
    {
        OptionSetter chooser = Build.Make<OptionSetter>("Language", list);
        LanguageSetter setter = chooser.gameObject.AddComponent<LanguageSetter>();
        var options = new List<SettableOption>();
        // Options are made in this array's order, Italian then English, and settableOptions keeps
        // that order.
        foreach (DryLocalization.Language language in new[] { DryLocalization.Language.Italian, DryLocalization.Language.English })
        {
            GameObject go = Build.Child(language.ToString(), chooser.transform);
            LanguageContainer container = go.AddComponent<LanguageContainer>();
            Host.Set(container, "language", language);
            SettableOption option = go.AddComponent<SettableOption>();
            Host.Set(option, "optionName", Caption(go.transform, "OPTIONS.LANGUAGE." + language.ToString().ToUpperInvariant()));
            // option is a local of this pass, so each button selects its own SettableOption.
            Host.Set(option, "button", Build.On(go.transform, () => chooser.OnOptionSelected(option)));
            // The pick pushes the language through the LanguageSetter on the chooser's object, and
            // the enum value comes from this option's LanguageContainer.
            option.onSettingCallback.AddListener(() => setter.PushLanguage(container));
            options.Add(option);
        }
        Host.Set(chooser, "settableOptions", options);
        Heading(chooser, "OPTIONS.LANGUAGE");

        Flowchart chart = Build.Child("Language Flowchart", chooser.transform).AddComponent<Flowchart>();
        Host.Set(chart, "localizationId", "LANGUAGE");
        Block confirm = GameScene.Block(chart, "Confirm Language");
        PromptDialog prompt = GameScene.Add<PromptDialog>(confirm);
        prompt.ItemId = 1;
        Host.Set(prompt, "promptText", "Change the language?");
        // The left answer commits the pushed language and the right one resets it; each block
        // holds a single InvokeEvent command made by Call.
        Host.Set(prompt, "leftBlock", Call(chart, "Commit Language", setter.CommitLanguage));
        Host.Set(prompt, "rightBlock", Call(chart, "Keep Language", setter.ResetLanguage));
        Host.Set(setter, "onLanguageSelected", confirm);
    }

    static Block Call(Flowchart chart, string name, UnityAction action)
    {
        Block block = GameScene.Block(chart, name);
        // The InvokeEvent calls the C# action when the block runs, and the block is returned so a
        // prompt can point at it.
        GameScene.Add<InvokeEvent>(block).invoke.AddListener(action);
        return block;
    }

    /// <summary>
    /// A text on the object, translated from the localization by its id.
    /// </summary>
    public static Text Caption(Transform on, string id)
    {
        // The translator is given both the id and the Text it writes into, both on the same
        // object.
        Text text = on.gameObject.AddComponent<Text>();
        TextTranslator translator = on.gameObject.AddComponent<TextTranslator>();
        Host.Set(translator, "id", id);
        Host.Set(translator, "localizableText", text);
        return text;
    }

    static void Heading(Component control, string id)
    {
        Caption(Build.Child(control.name + " Label", control.transform).transform, id);
    }

    static T Named<T>(T component, string name) where T : Component
    {
        // The component itself is returned, so renaming can happen inline inside a longer call.
        component.gameObject.name = name;
        return component;
    }
}
