/*
 * Animates a bone's scale from keyed values that are multipliers of its setup scale, and blends
 * the result into the bone's current scale. Keys are stored flat in the frames array inherited
 * from the translate timeline, ENTRIES floats per key. Apply resolves a sampled value before the
 * first key, after the last key, or between two keys through a binary search and the curve
 * percent, then combines it according to alpha, blend and direction. During a partial mix the sign
 * of the scale comes from either the pose or the key, so the bone flips all at once while only the
 * size is blended.
 */
using System;

namespace Spine
{
    

    public class ScaleTimeline : TranslateTimeline, IBoneTimeline
    {
        public ScaleTimeline(int frameCount)
            : base(frameCount)
        {
        }

        /// <summary>
        /// The timeline type sits in the bits from 25 up and the bone index in the lower bits,
        /// which gives each bone's scale timeline its own id.
        /// </summary>
        override public int PropertyId { get { return (((int)TimelineType.BoneScale) << 25) + boneIndex; } }

        override public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha, MixBlend blend, MixDirection direction)
        {
            Bone bone = skeleton.bones.Items[boneIndex];
            float[] frames = base.frames;
            // Before the first key, Setup snaps to the setup scale and First moves toward it by
            // alpha, while Replace and Add leave the bone untouched.
            if (time < frames[0])
            {
                switch (blend)
                {
                    case MixBlend.Setup:
                        bone.scaleX = bone.data.scaleX;
                        bone.scaleY = bone.data.scaleY;
                        return;
                    case MixBlend.First:
                        bone.scaleX += (bone.data.scaleX - bone.scaleX) * alpha;
                        bone.scaleY += (bone.data.scaleY - bone.scaleY) * alpha;
                        return;
                }
                return;
            }
            float scaleX, scaleY;
            // frames.Length - 3 is the last key's time, and adding the PREV offsets to Length
            // reads that last key's values, which are held for all later times.
            if (time >= frames[frames.Length - 3])
            { // Time is after last frame.
                scaleX = frames[frames.Length + ScaleTimeline.PREV_X] * bone.data.scaleX;
                scaleY = frames[frames.Length + ScaleTimeline.PREV_Y] * bone.data.scaleY;
            }
            else
            {
                // Interpolate between the previous frame and the current frame.
                int frame = Animation.BinarySearch(frames, time, ENTRIES);
                scaleX = frames[frame + ScaleTimeline.PREV_X];
                scaleY = frames[frame + ScaleTimeline.PREV_Y];
                float frameTime = frames[frame];
                // The search returns the key after time, and the PREV offsets read the key before
                // it, so with keys at 1.0 and 2.0 and time 1.25, 1 - (1.25 - 2) / (1 - 2) gives
                // 0.25 of the way along the curve.
                float percent = GetCurvePercent(frame / ENTRIES - 1, 1 - (time - frameTime) / (frames[frame + ScaleTimeline.PREV_TIME] - frameTime));
                // Keyed values scale the setup scale, so a key of 2 on a bone whose setup scale is
                // 0.5 yields 1.
                scaleX = (scaleX + (frames[frame + ScaleTimeline.X] - scaleX) * percent) * bone.data.scaleX;
                scaleY = (scaleY + (frames[frame + ScaleTimeline.Y] - scaleY) * percent) * bone.data.scaleY;
            }
            if (alpha == 1)
            {
                if (blend == MixBlend.Add)
                {
                    // Add stacks only the difference from setup, so several additive timelines can
                    // add together.
                    bone.scaleX += scaleX - bone.data.scaleX;
                    bone.scaleY += scaleY - bone.data.scaleY;
                }
                else
                {
                    bone.scaleX = scaleX;
                    bone.scaleY = scaleY;
                }
            }
            else
            {
                // Mixing out uses sign of setup or current pose, else use sign of key.
                if (direction == MixDirection.Out)
                {
                    switch (blend)
                    {
                        case MixBlend.Setup:
                            float x = bone.data.scaleX;
                            float y = bone.data.scaleY;
                            // With setup 1, a sampled value of -2 and alpha 0.5, this gives 1 + (2
                            // - 1) * 0.5 = 1.5, so the size blends while the sign stays positive.
                            bone.scaleX = x + (Math.Abs(scaleX) * Math.Sign(x) - x) * alpha;
                            bone.scaleY = y + (Math.Abs(scaleY) * Math.Sign(y) - y) * alpha;
                            break;
                        case MixBlend.First:
                        case MixBlend.Replace:
                            x = bone.scaleX;
                            y = bone.scaleY;
                            bone.scaleX = x + (Math.Abs(scaleX) * Math.Sign(x) - x) * alpha;
                            bone.scaleY = y + (Math.Abs(scaleY) * Math.Sign(y) - y) * alpha;
                            break;
                        case MixBlend.Add:
                            x = bone.scaleX;
                            y = bone.scaleY;
                            bone.scaleX = x + (Math.Abs(scaleX) * Math.Sign(x) - bone.data.scaleX) * alpha;
                            bone.scaleY = y + (Math.Abs(scaleY) * Math.Sign(y) - bone.data.scaleY) * alpha;
                            break;
                    }
                }
                else
                {
                    switch (blend)
                    {
                        case MixBlend.Setup:
                            // Mixing in takes the sign from the key, so with setup 1, a sampled
                            // value of -2 and alpha 0.5, x is -1 and the result is -1.5.
                            float x = Math.Abs(bone.data.scaleX) * Math.Sign(scaleX);
                            float y = Math.Abs(bone.data.scaleY) * Math.Sign(scaleY);
                            bone.scaleX = x + (scaleX - x) * alpha;
                            bone.scaleY = y + (scaleY - y) * alpha;
                            break;
                        case MixBlend.First:
                        case MixBlend.Replace:
                            x = Math.Abs(bone.scaleX) * Math.Sign(scaleX);
                            y = Math.Abs(bone.scaleY) * Math.Sign(scaleY);
                            bone.scaleX = x + (scaleX - x) * alpha;
                            bone.scaleY = y + (scaleY - y) * alpha;
                            break;
                        case MixBlend.Add:
                            x = Math.Sign(scaleX);
                            y = Math.Sign(scaleY);
                            // The current size takes the key's sign, and alpha times the key's
                            // difference from the setup size, signed the same way, is added.
                            bone.scaleX = Math.Abs(bone.scaleX) * x + (scaleX - Math.Abs(bone.data.scaleX) * x) * alpha;
                            bone.scaleY = Math.Abs(bone.scaleY) * y + (scaleY - Math.Abs(bone.data.scaleY) * y) * alpha;
                            break;
                    }
                }
            }
        }
    }
}
