/*
 * Applies the glitch shader effect to a Spine SkeletonAnimation by writing parameters into each
 * material in its CustomMaterialOverride dictionary. The static ChangeShader overloads prepare
 * those overrides. One gives each key a fresh copy of itself with the given shader, and the other
 * points every key at one shared material. Activate and Deactivate tween the working intensities
 * up and back down, and Deactivate disables the component at the end. Update writes color,
 * intensity, blur, flip and displacement values to each override every frame.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System;
using Spine.Unity;
using System.Collections.Generic;

public class GlitchRenderer : MonoBehaviour
{
    [SerializeField]
    SkeletonAnimation image;
    public SkeletonAnimation Image 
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
    }

    void OnDisable()
    {

    }

    public static void ChangeShader(SkeletonAnimation skeletonAnimation, Shader shader)
    {
        // Keys are copied into a list first because writing to a dictionary while enumerating it
        // throws.
        List<Material> keys = new List<Material>();

        if (skeletonAnimation.CustomMaterialOverride.Count == 0)
        {
        }
        else
        {
            foreach (var dict in skeletonAnimation.CustomMaterialOverride)
            {
                keys.Add(dict.Key);
            }
        }

        for (int i = 0; i < keys.Count; i++)
        {
            // Each override becomes a new copy of its key material with the new shader, so the key
            // materials keep their own shader. An empty dictionary leaves nothing to change.
            skeletonAnimation.CustomMaterialOverride[keys[i]] = new Material(keys[i]);
            skeletonAnimation.CustomMaterialOverride[keys[i]].shader = shader;
        }
    }

    public static void ChangeShader(SkeletonAnimation skeletonAnimation, Material mat)
    {
        List<Material> keys = new List<Material>();

        if (skeletonAnimation.CustomMaterialOverride.Count == 0)
        {
        }
        else
        {
            foreach (var dict in skeletonAnimation.CustomMaterialOverride)
            {
                keys.Add(dict.Key);
            }
        }

        for (int i = 0; i < keys.Count; i++)
        {
            // Every key now maps to this one instance, so Update writes to the same material once
            // per key.
            skeletonAnimation.CustomMaterialOverride[keys[i]] = mat;
        }
    }

    public IEnumerator Activate(float intensity, float flipIntensity, float colorIntensity, float duration, Action onComplete = null)
    {
        enabled = true;

        this.intensity = intensity;
        this.flipIntensity = flipIntensity;
        this.colorIntensity = colorIntensity;

        startIntensity = 0;
        startColorIntensity = 0;

        // Color is forced to opaque white rather than taken from a graphic. Only existing
        // overrides are touched, so with none, nothing is set.
        foreach (Material mat in image.CustomMaterialOverride.Values)
        {
            mat.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
            mat.SetFloat("_Intensity", startIntensity);
            mat.SetFloat("_ColorIntensity", startColorIntensity);
            mat.SetTexture("_DispTex", displacementMap);
        }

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

        // Disabling only stops Update. No material is restored, so the overrides keep the last
        // values written.
        enabled = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    void Update()
    {
        // glitchup and glitchdown advance once per override each frame. With several overrides the
        // thresholds are reached sooner, and the materials can get different flip values.
        foreach (Material mat in image.CustomMaterialOverride.Values)
        {
            mat.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
            mat.SetFloat("_Intensity", startIntensity);
            mat.SetFloat("_ColorIntensity", startColorIntensity);
            mat.SetTexture("_DispTex", displacementMap);

            float sin = -Mathf.Cos(flicker * 1.2f) / 1.0f;

            mat.SetFloat("filterRadius", 5.001f + sin * 10 * startColorIntensity);
            mat.SetVector("direction", Quaternion.AngleAxis(sin * 60 * startColorIntensity, Vector3.forward) * Vector4.one);

            // With no color intensity the radius is 0 rather than the 5.001 base.
            if (startColorIntensity == 0.0f)
            {
                mat.SetFloat("filterRadius", 0.0f);
            }

            //FLIP UP
            glitchup += Time.deltaTime * flipIntensity;
            if (glitchup > glitchupTime)
            {
                if (UnityEngine.Random.value < 0.5f * flipIntensity)
                    mat.SetFloat("flip_up", UnityEngine.Random.Range(0.0f, 1.0f) * flipIntensity);
                else
                    mat.SetFloat("flip_up", 0.0f);

                glitchup = 0;
                glitchupTime = UnityEngine.Random.value / 10;
            }

            // At zero flipIntensity the timer never advances, so the rest value is forced on every
            // material.
            if (flipIntensity == 0.0f)
            {
                mat.SetFloat("flip_up", 0.0f);
            }

            //FLIP DOWN
            glitchdown += Time.deltaTime * flipIntensity;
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
            // Same displacement for every material, since time only changes after the loop.
            mat.SetFloat("displace", sinD);

            //SCALE
            mat.SetFloat("scale", 1);
        }

        // Outside the loop, so flicker and time advance once per frame regardless of how many
        // materials there are.
        flicker += Time.deltaTime * startColorIntensity;
        time += Time.deltaTime;
    }
}
