/*
 * Shows the camera gamma on a slider and as a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrightnessOption : BaseOption
{
    [SerializeField]
    private Slider brightnessSlider;

    [SerializeField]
    private Text valueText;

    public override void UpdateOption()
    {
        brightnessSlider.value = DryCamera.Instance.Gamma;
        SetValueText(DryCamera.Instance.Gamma);
    }

    public void SetValueText(float value)
    {
        // The cast truncates toward zero, so a gamma of 0.857 is shown as 85%.
        valueText.text = (int)(value * 100) + "%";
    }
}
