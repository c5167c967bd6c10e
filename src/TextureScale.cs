using UnityEngine;

/// <summary>
/// Resizes textures on the GPU, so the source need not be readable. Main thread only.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// A new, readable copy of the texture at the given size. mode is not applied: the blit samples
    /// the source with the source's own filter mode.
    /// </summary>
    public static Texture2D Scaled(Texture2D src, int width, int height, FilterMode mode)
    {
        RenderTexture previous = RenderTexture.active;
        RenderTexture target = RenderTexture.GetTemporary(width, height);

        Graphics.Blit(src, target);
        RenderTexture.active = target;

        Texture2D result = new Texture2D(width, height);
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();

        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(target);

        return result;
    }
}
