/*
 * Bundles what a flow animation built from it shares: the texture region, the playback behavior,
 * and the duration of one frame. Callers multiply that duration by the frame count to get the
 * whole length.
 */
using GalraLin;
using System;

namespace VisualCore.Animation
{
    public class FlowAnimationFrameSource
    {
        public AnimationFrameSource AnimationFrameSource { get; private set; }
        public AnimationBehavior Behavior { get; private set; }
        public TimeSpan DurationPerFrame { get; private set; }

        public FlowAnimationFrameSource(AnimationFrameSource animationFrameSource, AnimationBehavior behavior, TimeSpan durationPerFrame)
        {
            this.AnimationFrameSource = animationFrameSource;
            Behavior = behavior;
            DurationPerFrame = durationPerFrame;
        }
    }
}
