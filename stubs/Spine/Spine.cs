// Stand-in for the Spine runtime (namespace Spine): the skeleton, bone and timeline types that the
// project's own ScaleTimeline (src/Spine/ScaleTimeline.cs) derives from and reads. Members that are
// internal upstream are public here, since ScaleTimeline lives in the game's assembly. Nothing renders.
using System;

namespace Spine
{
    public enum MixBlend
    {
        Setup,
        First,
        Replace,
        Add
    }

    public enum MixDirection
    {
        In,
        Out
    }

    // The usual timeline kinds, plus BoneScale, which ScaleTimeline uses for its property id.
    public enum TimelineType
    {
        Rotate,
        Translate,
        Scale,
        Shear,
        Attachment,
        Color,
        Deform,
        Event,
        DrawOrder,
        IkConstraint,
        TransformConstraint,
        PathConstraintPosition,
        PathConstraintSpacing,
        PathConstraintMix,
        TwoColor,
        BoneScale
    }

    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Items.Length * 2);
            Items[Count++] = item;
        }
    }

    public class Event
    {
    }

    public class BoneData
    {
        public float scaleX = 1f;
        public float scaleY = 1f;
    }

    public class Bone
    {
        public BoneData data = new BoneData();
        public float scaleX = 1f;
        public float scaleY = 1f;
    }

    public class Skeleton
    {
        public ExposedList<Bone> bones = new ExposedList<Bone>();

        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }

    public class Animation
    {
        // Keys are `step` floats apart, the key's time first. Returns the index of the first key whose
        // time is after target; callers make sure target lies between the first and the last key.
        public static int BinarySearch(float[] values, float target, int step)
        {
            int low = 1, high = values.Length / step - 1;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (values[middle * step] > target) high = middle;
                else low = middle + 1;
            }
            return low * step;
        }
    }

    public interface IBoneTimeline
    {
    }

    public abstract class CurveTimeline
    {
        protected CurveTimeline(int frameCount)
        {
            if (frameCount <= 0) throw new ArgumentOutOfRangeException(nameof(frameCount), "frameCount must be > 0");
        }

        public abstract int PropertyId { get; }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha, MixBlend blend, MixDirection direction);

        // Every curve is linear here: the percent between two keys is used as it is.
        public float GetCurvePercent(int frameIndex, float percent)
        {
            return Math.Clamp(percent, 0f, 1f);
        }
    }

    public class TranslateTimeline : CurveTimeline, IBoneTimeline
    {
        public const int ENTRIES = 3;
        protected const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1;
        protected const int X = 1, Y = 2;

        public int boneIndex;
        public float[] frames;

        public TranslateTimeline(int frameCount)
            : base(frameCount)
        {
            frames = new float[frameCount * ENTRIES];
        }

        public override int PropertyId { get { return ((int)TimelineType.Translate << 24) + boneIndex; } }

        // No translate keys are played in the game; only ScaleTimeline's override does work.
        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha, MixBlend blend, MixDirection direction)
        {
        }
    }
}
