// Stand-in for spine-unity (namespace Spine.Unity): the skeleton components the game sets alpha, colour,
// animation name and material overrides on. They keep the values; nothing animates or renders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        // Built afresh for every component (a clone gets its own), as Unity builds it from the data.
        [NonSerialized] public Skeleton skeleton = new Skeleton();

        [NonSerialized] private readonly Dictionary<Material, Material> customMaterialOverride = new Dictionary<Material, Material>();

        public Skeleton Skeleton { get { return skeleton; } }

        public Dictionary<Material, Material> CustomMaterialOverride { get { return customMaterialOverride; } }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField] private string _animationName;

        public string AnimationName
        {
            get { return _animationName; }
            set { _animationName = value; }
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
