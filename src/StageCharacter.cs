using UnityEngine;
using Spine.Unity;

/// <summary>
/// The root of an animated character's prefab while it is on the stage: the Spine skeleton that
/// draws it, its animation and how dimmed it is.
/// </summary>
public class StageCharacter : MonoBehaviour
{
    /// <summary>
    /// The brightness of the R, G and B channels when fully dimmed.
    /// </summary>
    [SerializeField]
    private float dimmedShade = 0.5f;

    private SkeletonAnimation skeleton;
    private float dim;

    /// <summary>
    /// The SkeletonAnimation on this object or below it.
    /// </summary>
    public SkeletonAnimation Skeleton
    {
        get
        {
            if (skeleton == null)
            {
                skeleton = GetComponentInChildren<SkeletonAnimation>();
            }
            return skeleton;
        }
    }

    /// <summary>
    /// The skeleton's looping animation.
    /// </summary>
    public string AnimationName
    {
        get { return Skeleton.AnimationName; }
        set { Skeleton.AnimationName = value; }
    }

    /// <summary>
    /// 0 is normal, 1 fully dimmed. Only R, G and B are tinted; the alpha belongs to the fades.
    /// </summary>
    public float Dim
    {
        get { return dim; }
        set
        {
            dim = value;
            float shade = Mathf.Lerp(1f, dimmedShade, dim);
            Skeleton.skeleton.R = shade;
            Skeleton.skeleton.G = shade;
            Skeleton.skeleton.B = shade;
        }
    }
}
