using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;


/// <summary>
/// Black and white effect class for adding on the camera
/// </summary>
public class BlackWhiteEffect : ImageEffectBase
{

    /// <summary>
    /// The intensity of the effect
    /// </summary>
    [Header("Intensity")]
    [Range(0.0f, 1.0f)]
    public float intensity = 0.0f;


    /// <summary>
    /// Raises the render image event.
    /// </summary>
    /// <param name="source">Source.</param>
    /// <param name="destination">Destination.</param>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Intensity is pushed every frame, so changes from the inspector or from script apply to
        // the next rendered image.
        material.SetFloat("_Intensity", intensity);
        // Copies the camera image to the destination through the effect material.
        Graphics.Blit(source, destination, material);
    }
}
