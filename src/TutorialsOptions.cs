/*
 * Shows tutorial UI as a Fungus command, using the DryTutorials that the proxy entry points to or
 * else DryProxy's default. ActivationPrompt runs the activation coroutine. Tutorial shows
 * tutorialText, but only while tutorials are active unless onlyIfTutorialsActive is off. Both
 * paths continue the block only when their coroutine calls back, and tutorialText is exposed for
 * localization.
 */
using Fungus;
using System;
using UnityEngine;

[CommandInfo("Menus",
             "Tutorials Options",
             "Controls the tutorials menù.")]
[AddComponentMenu("")]
public class TutorialsOptions : Command, ILocalizable
{
    public enum Type
    {
        ActivationPrompt,
        Tutorial
    }

    [SerializeField]
    [EntryType(typeof(DryTutorials))]
    private ProxyEntry tutorialsEntry = default;
    [SerializeField]
    private Type type = Type.ActivationPrompt;
    [SerializeField]
    [Multiline]
    private string tutorialText = default;
    [SerializeField]
    private bool onlyIfTutorialsActive = true;

    public override void OnEnter()
    {
        // The "as" casts yield null if the entry is not a DryTutorials, and the calls below then
        // fail.
        DryTutorials tutorials = tutorialsEntry != null ? tutorialsEntry.entry as DryTutorials : DryProxy.Instance.DefaultFor<DryTutorials>().entry as DryTutorials;
        switch (type)
        {
            case Type.ActivationPrompt:
                StartCoroutine(tutorials.ExecuteActivation(() => { Continue(); }));
                break;
            case Type.Tutorial:
                // e.g. with the filter on and tutorials inactive, nothing is shown and the block
                // continues at once.
                if (tutorials.TutorialsActive || !onlyIfTutorialsActive)
                {
                    StartCoroutine(tutorials.ExecuteTutorial(tutorialText, () => { Continue(); }));
                }
                else Continue();
                break;
        }
    }
    public override string GetSummary()
    {
        string description = string.Empty;
        switch (type)
        {
            case Type.ActivationPrompt:
                description = "Show the tutorials activation prompt";
                break;
            case Type.Tutorial:
                description = "Show the tutorial: " + tutorialText;
                break;
        }
        return description;
    }
    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }

    //Localization
    public string GetStandardText()
    {
        // Line endings are normalised to "\n"; the text is exported even for ActivationPrompt,
        // where it is not shown.
        return tutorialText.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

	public void SetStandardText(string standardText)
    {
        tutorialText = standardText;
    }

    /**
     * Returns a description of the object
     */
    public string GetDescription()
    {
        return string.Empty;
    }

    /**
     * Returns a string that uniquely identifies this object
     */
	public string GetStringId()
    {
		// Unique per command, built from the flowchart's localization id and this command's item
		// id.
		return "TUTORIAL." + GetFlowchartLocalizationId() + "." + this.itemId;
	}
}
