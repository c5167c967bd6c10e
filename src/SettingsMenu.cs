/*
 * Display settings panel that stages a resolution and window mode and applies them to the screen
 * only through Apply. CheckSettings compares the staged choice with the current screen and enables
 * the apply button only when they differ. Apply turns the button off again. Start loads the stored
 * graphics quality and refreshes every BaseOption inside the options container.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    private RectTransform optionsContainer;

    [SerializeField]
    private ResolutionChooser resChooser;

    [SerializeField]
    private WindowModeSwitch modeChooser;

    [SerializeField]
    private MultipleSetter qualityChooser;

    [SerializeField]
    private CanvasGroup applyButton;

    public void Restore()
    {
        resChooser.Restore();
        modeChooser.Restore();
    }

    private void Start()
    {
        qualityChooser.SelectOption(DryData.Instance.GraphicsQuality, false);

        BaseOption[] optionsArray = optionsContainer.GetComponentsInChildren<BaseOption>();

        foreach (BaseOption option in optionsArray)
        {
            option.UpdateOption();
        }

        CheckSettings();
    }

    public void Apply()
    {
        Resolution res = resChooser.SelectedResolution;
        Screen.SetResolution(res.width, resChooser.SelectedResolution.height, modeChooser.Fullscreen);

        BaseOption[] optionsArray = optionsContainer.GetComponentsInChildren<BaseOption>();

        foreach (BaseOption option in optionsArray)
        {
            option.UpdateOption();
        }

        // The button is turned off directly, because Screen.SetResolution takes effect only after
        // the current frame. Comparing with Screen values here would still see the old size.
        applyButton.interactable = false;
        applyButton.blocksRaycasts = false;
    }

    public void CheckSettings()
    {
        Resolution res = resChooser.SelectedResolution;
        // Any difference in width, height or fullscreen enables apply; for example, choosing
        // 1280x720 on a 1920x1080 screen turns it on.
        if (res.width != Screen.width ||
            resChooser.SelectedResolution.height != Screen.height ||
            modeChooser.Fullscreen != Screen.fullScreen)
        {
            applyButton.interactable = true;
            applyButton.blocksRaycasts = true;
        }
        else
        {
            applyButton.interactable = false;
            applyButton.blocksRaycasts = false;
        }
    }

    public void SetGraphicsQuality(int index)
    {
        DryData.Instance.GraphicsQuality = index;
    }

    public void OnChangeBrightness(float value)
    {
        DryCamera.Instance.Gamma = value;
    }
}
