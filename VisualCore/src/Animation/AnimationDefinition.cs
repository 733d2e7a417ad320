/*
 * Holds the fixed timeline of an animation. It keeps an ordered list of frames, stamps each frame
 * with its index and its start offset in ticks, and totals the length as the sum of frame
 * durations. Frames come either from a sequence given to the public constructor or, in subclasses,
 * from sources spaced at one fixed duration. GetInstance hands out playback objects: a singleton
 * definition caches one instance and shares it, and subclasses can change the instance type by
 * overriding GenerateInstance.
 */
using GalraLin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VisualCore.Random;

namespace VisualCore.Animation
{
    public class AnimationDefinition
    {
        /// <summary>
        /// Read-only view over _frames, so frames appended later through _frames show up here. Its
        /// Count gives each new frame its Index.
        /// </summary>
        public ReadOnlyCollection<AnimationFrame> Frames { get; private set; }
        /// <summary>
        /// Cached by GetInstance when IsSingleton is set, and null until the first request.
        /// </summary>
        protected AnimationInstance SingletonInstance { get; private set; }

        public Cue Cue { get; private set; }
        public AnimationBehavior Behavior { get; private set; }
        public TimeSpan AnimationLength { get; private set; }
        public bool IsSingleton { get; private set; }
        public float Rotation { get; private set; }
        public bool IsRandomStart { get; set; }
        public AnimationUndoStateBehavior AnimationUndoStateBehavior { get; private set; }

        private List<AnimationFrame> _frames;

        public AnimationDefinition(Cue cue, Direction direction, AnimationBehavior behavior, AnimationUndoStateBehavior animationUndoStateBehavior, IEnumerable<AnimationFrame> frames, bool isSingleton = false, float rotation = 0.0f)
            : this(cue, direction, behavior, animationUndoStateBehavior, isSingleton, rotation)
        {
            // Example: durations of 100 ms and 50 ms give the first frame Index 0 and
            // StartPosition 0, and the second Index 1 and StartPosition at 100 ms in ticks.
            // AnimationLength ends at 150 ms.
            foreach (AnimationFrame frame in frames)
            {
                frame.Index = Frames.Count;
                frame.StartPosition = AnimationLength.Ticks;
                _frames.Add(frame);
                AnimationLength += frame.Duration;
            }

            // A single frame of zero duration counts as a still image, so every caller shares one
            // instance.
            if (isSingleton || (Frames.Count == 1 && AnimationLength == TimeSpan.Zero))
            {
                IsSingleton = true;
            }
        }

        public AnimationDefinition(Cue cue, Direction direction, AnimationBehavior behavior, AnimationUndoStateBehavior animationUndoStateBehavior, bool isSingleton = false, float rotation = 0.0f)
        {
            Cue = cue;
            Behavior = behavior;
            Rotation = rotation;
            IsSingleton = isSingleton;
            AnimationUndoStateBehavior = animationUndoStateBehavior;
            _frames = new List<AnimationFrame>();
            Frames = new ReadOnlyCollection<AnimationFrame>(_frames);

            if (isSingleton || Frames.Count == 1)
            {
                IsSingleton = true;
            }
        }

        /// <summary>
        /// Same bookkeeping as the frame-list constructor, except every frame gets the same
        /// duration. New frames are appended after any already present.
        /// </summary>
        protected void BuildFramesAtRegularIntervals(IList<AnimationFrameSource> frameSources, TimeSpan duration)
        {
            foreach (AnimationFrameSource frameSource in frameSources)
            {
                AnimationFrame frame = new AnimationFrame(frameSource, duration);

                frame.Index = Frames.Count;
                frame.StartPosition = AnimationLength.Ticks;
                _frames.Add(frame);
                AnimationLength += frame.Duration;
            }
        }

        /// <summary>
        /// A singleton definition creates one instance lazily and returns it to every caller, so
        /// playback state such as the current frame is shared. Otherwise each call yields a fresh
        /// instance.
        /// </summary>
        public AnimationInstance GetInstance()
        {
            if (IsSingleton)
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = GenerateInstance();
                }
                return SingletonInstance;
            }
            else
            {
                return GenerateInstance();
            }
        }

        /// <summary>
        /// Subclasses override this to produce their own instance type; GetInstance decides whether
        /// the result is cached.
        /// </summary>
        protected virtual AnimationInstance GenerateInstance()
        {
            return new AnimationInstance(this);
        }
    }
}
