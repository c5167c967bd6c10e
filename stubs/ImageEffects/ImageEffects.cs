// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the base of
// BlackWhiteEffect, with its lazily made material, and the ScreenOverlay the brightness setting drives.
// Nothing renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;

        private Material m_Material;

        protected Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material(shader);
                return m_Material;
            }
        }
    }

    public class ScreenOverlay : MonoBehaviour
    {
        public float intensity = 1f;
    }
}
