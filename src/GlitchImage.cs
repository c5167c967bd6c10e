/*
 * Drives a glitch shader on a UI graphic by swapping in a material while enabled and writing its
 * parameters every frame. Activate enables the component and tweens the working intensity and
 * color intensity from zero up to the requested values. Deactivate tweens them back to zero, then
 * disables the component, and OnDisable removes the material. Update turns those values and
 * flipIntensity into shader properties: a cosine-driven blur radius and direction, randomly timed
 * flip offsets, and a slow sine displacement.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class GlitchImage : MonoBehaviour
{
    [SerializeField]
    MaskableGraphic image;
    public MaskableGraphic Image 
    {
        get
        {
            return image;
        }
        set
        {
            image = value;
        }
    }

    [SerializeField] Texture2D displacementMap;
    [SerializeField] Material material;

    /// <summary>
    /// glitchup and glitchdown count toward random thresholds, flicker advances with color
    /// intensity, and time drives displacement; OnEnable resets all four.
    /// </summary>
    float glitchup;
    float glitchdown;
    float flicker;
    float time;

    [Header("Glitch Intensity")]
    [Range(0.0f, 1.0f)]
    public float intensity;

    [Range(0.0f, 1.0f)]
    public float flipIntensity;

    [Range(0.0f, 1.0f)]
    public float colorIntensity;

    /// <summary>
    /// These tweened values are what reach the shader; the public fields above only record the
    /// targets.
    /// </summary>
    float startIntensity;
    float startColorIntensity;

    float glitchupTime = 0.05f;
    float glitchdownTime = 0.05f;

    void OnEnable()
    {
        flicker = 0;
        glitchup = 0;
        glitchdown = 0;
        time = 0;

        image.material = material;
    }

    void OnDisable()
    {
        // Clears the material only if it is still this one, so a material set by other code stays
        // in place.
        if (image.material == material)
        {
            image.material = null;
        }
    }

    public IEnumerator Activate(float intensity, float flipIntensity, float colorIntensity, float duration, Action onComplete = null)
    {
        // If the component was disabled, enabling it runs OnEnable, which installs the material
        // before the properties below are set.
        enabled = true;

        this.intensity = intensity;
        this.flipIntensity = flipIntensity;
        this.colorIntensity = colorIntensity;

        startIntensity = 0;
        startColorIntensity = 0;

        material.SetColor("_Color", image.color);
        material.SetFloat("_Intensity", startIntensity);
        material.SetFloat("_ColorIntensity", startColorIntensity);
        material.SetTexture("_DispTex", displacementMap);

        Sequence s = DOTween.Sequence();
        s.SetAutoKill();
        s.Insert(0, DOTween.To(() => startColorIntensity, x => startColorIntensity = x, colorIntensity, duration));
        s.Insert(0, DOTween.To(() => startIntensity, x => startIntensity = x, intensity, duration));
        s.Play();

        yield return s.WaitForCompletion();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public IEnumerator Deactivate(float duration, Action onComplete = null)
    {
        Sequence s = DOTween.Sequence();
        s.SetAutoKill();
        s.Insert(0, DOTween.To(() => startColorIntensity, x => startColorIntensity = x, 0.0f, duration));
        s.Insert(0, DOTween.To(() => startIntensity, x => startIntensity = x, 0.0f, duration));
        s.Play();

        yield return s.WaitForCompletion();

        enabled = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    void Update()
    {
        Material mat = image.material;

        mat.SetColor("_Color", image.color);
        mat.SetFloat("_Intensity", startIntensity);
        mat.SetFloat("_ColorIntensity", startColorIntensity);
        mat.SetTexture("_DispTex", displacementMap);

        // Swings between -1 and 1. At color intensity 1 the radius moves between about -5 and 15,
        // and the direction rotates up to 60 degrees either way.
        float sin = -Mathf.Cos(flicker * 1.2f) / 1.0f;

        mat.SetFloat("filterRadius", 5.001f + sin * 10 * startColorIntensity);
        mat.SetVector("direction", Quaternion.AngleAxis(sin * 60 * startColorIntensity, Vector3.forward) * Vector4.one);

        if (startColorIntensity == 0.0f)
        {
            mat.SetFloat("filterRadius", 0.0f);
        }

        //FLIP UP
        glitchup += Time.deltaTime * flipIntensity;
        // On each crossing, a flipIntensity of 1 gives a 50% chance of a random offset up to 1.
        // The next threshold is a random 0 to 0.1, filled at deltaTime times flipIntensity, so
        // lower intensity flips less often.
        if (glitchup > glitchupTime)
        {
            if (UnityEngine.Random.value < 0.5f * flipIntensity)
                mat.SetFloat("flip_up", UnityEngine.Random.Range(0.0f, 1.0f) * flipIntensity);
            else
                mat.SetFloat("flip_up", 0.0f);

            glitchup = 0;
            glitchupTime = UnityEngine.Random.value / 10;
        }

        // At zero flipIntensity the timer stops advancing, so the rest value is forced here.
        if (flipIntensity == 0.0f)
        {
            mat.SetFloat("flip_up", 0.0f);
        }

        //FLIP DOWN
        glitchdown += Time.deltaTime * flipIntensity;
        // Mirrors flip up with 1 as the rest value; an active flip lowers it by up to
        // flipIntensity.
        if (glitchdown > glitchdownTime)
        {
            if (UnityEngine.Random.value < 0.5f * flipIntensity)
                mat.SetFloat("flip_down", 1 - UnityEngine.Random.Range(0.0f, 1.0f) * flipIntensity);
            else
                mat.SetFloat("flip_down", 1.0f);

            glitchdown = 0;
            glitchdownTime = UnityEngine.Random.value / 10;
        }

        if (flipIntensity == 0.0f)
        {
            mat.SetFloat("flip_down", 1.0f);
        }

        //DISPLACE
        float sinD = Mathf.Sin(time / 3.0f) / 12f;
        // A sine with amplitude 1/12 and a period of about 18.8 seconds (2π × 3).
        mat.SetFloat("displace", sinD);

        //SCALE
        mat.SetFloat("scale", 1);

        flicker += Time.deltaTime * startColorIntensity;
        time += Time.deltaTime;
    }
}
