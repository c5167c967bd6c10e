/*
 * Shows either the music or the SFX volume, chosen by group, on a slider and as a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeOption : BaseOption
{
    [SerializeField]
    private Slider volumeSlider;

    [SerializeField]
    private Text valueText;

    [SerializeField]
    private MixerGroup group;

    public enum MixerGroup { Music, SFX }

    public override void UpdateOption()
    {
        // Only the Music and SFX values update anything; the slider and text are set from
        // DryAudio, not from stored data.
        switch (group)
        {
            case MixerGroup.Music:
                volumeSlider.value = DryAudio.Instance.MusicVolume;
                SetValueText(DryAudio.Instance.MusicVolume);
                break;

            case MixerGroup.SFX:
                volumeSlider.value = DryAudio.Instance.SFXVolume;
                SetValueText(DryAudio.Instance.SFXVolume);
                break;
        }
    }

    public void SetValueText(float value)
    {
        // Rounds to the nearest whole percent, so 0.857 shows as 86%.
        valueText.text = Mathf.RoundToInt(value * 100) + "%";
    }
}
