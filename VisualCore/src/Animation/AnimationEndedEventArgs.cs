/*
 * Carries a Cue and an AnimationInstance; the instance can only be set, and it is kept in a
 * private field.
 */
using GalraLin;
using System;

namespace VisualCore.Animation
{
    public class AnimationEndedEventArgs : EventArgs
    {
        AnimationInstance _animation;
        public Cue Cue { get; set; }
        public AnimationInstance Animation { set { _animation = value; } }
    }
}
