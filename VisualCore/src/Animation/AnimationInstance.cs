/*
 * Plays one AnimationDefinition over time. Start arms playback, and Update advances
 * CurrentAnimationTime by the elapsed game time, then moves CurrentFrame to the frame whose span
 * contains that time. The seek methods jump to a time, a frame, the start or the end. At the end
 * of the timeline, Behavior decides what happens: Once stops and raises Ended, Oscillate reverses
 * direction, and other behaviors wrap to the first frame. Changed fires when the shown frame
 * moves, and frame event responses are published on start and as frames are reached in forward
 * play.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using VisualCore.Random;

namespace VisualCore.Animation
{
    public class AnimationInstance
    {
        /// <summary>
        /// Raised by Update only when the frame index differs after the step. Reset and SetToFrame
        /// raise it on a frame change, and SetToTime raises it even when the frame stays the same.
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Raised only by forward play under the Once behavior, after the instance has stopped on
        /// the last frame.
        /// </summary>
        public event EventHandler Ended;

        public AnimationDefinition Definition { get; private set; }
        public AnimationFrame CurrentFrame { get; private set; }
        public TimeSpan CurrentAnimationTime { get; private set; }
        public AnimationFrame FirstFrame { get; private set; }
        public bool IsStarted { get; private set; }
        public float Rotation { get; set; }

        /// <summary>
        /// Setting Never also halts playback, and Start then refuses to run.
        /// </summary>
        public AnimationBehavior Behavior
        {
            get { return _behavior; }
            set
            {
                if (_behavior != value)
                {
                    _behavior = value;
                    if (value == AnimationBehavior.Never)
                    {
                        IsStarted = false;
                    }
                }
            }
        }

        AnimationBehavior _behavior;
        /// <summary>
        /// Only the Oscillate branch switches this to Backward, and reaching time zero in backward
        /// play switches it back to Forward.
        /// </summary>
        AnimationDirection _direction;

        public AnimationInstance(AnimationDefinition definition)
        {
            Definition = definition;
            // First() throws when the definition has no frames, so every instance needs at least
            // one frame.
            FirstFrame = Definition.Frames.First();
            CurrentFrame = FirstFrame;
            // Behavior and Rotation are copied as values, so changing them on the instance leaves
            // the definition untouched.
            Behavior = definition.Behavior;
            Rotation = definition.Rotation;
        }

        public void Start(PaintableBase context = null)
        {
            if (Behavior == AnimationBehavior.Never)
            {
                return;
            }

            // A random start seeks to a random time between zero and the animation length.
            // SetToTime clears IsStarted and wraps the value, and IsStarted is set again below.
            if (Definition.IsRandomStart)
            {
                SetToTime(new RandomTimeSpan(TimeSpan.Zero, Definition.AnimationLength).GetValue());
            }

            // The frame shown at start has its responses raised here because Update only raises
            // them for frames it moves onto.
            if (CurrentFrame.EventResponses.Count > 0)
            {
                RaiseEventResponse(CurrentFrame, context);
            }

            IsStarted = true;
        }

        public void Stop()
        {
            IsStarted = false;
        }

        /// <summary>
        /// Raises Changed only when the frame actually moves; IsStarted and the playback direction
        /// are left as they were.
        /// </summary>
        public void Reset()
        {
            CurrentAnimationTime = TimeSpan.Zero;
            if (CurrentFrame.Index != 0)
            {
                CurrentFrame = Definition.Frames.First();
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Delegates to SetToFrame, so it stops playback and does nothing when already on the last
        /// frame.
        /// </summary>
        public void GoToEnd()
        {
            SetToFrame(Definition.Frames.Count - 1);
        }

        public void SetToTime(TimeSpan time)
        {
            // The frame search always restarts from FirstFrame, and playback stops.
            CurrentFrame = FirstFrame;
            IsStarted = false;
            if (Definition.AnimationLength.Ticks == 0)
            {
                CurrentAnimationTime = TimeSpan.Zero;
            }
            else
            {
                // The time wraps modulo the length: with a length of 300 ms, 700 ms becomes 100
                // ms. A zero-length animation cannot be divided by, so the time is pinned to zero
                // instead.
                CurrentAnimationTime = TimeSpan.FromTicks(time.Ticks % Definition.AnimationLength.Ticks);
            }
            // Steps forward frame by frame until the time falls within the current frame's span. A
            // time exactly at a frame's end stays on that frame.
            while(CurrentAnimationTime.Ticks - CurrentFrame.StartPosition > CurrentFrame.Duration.Ticks)
            {
                CurrentFrame = Definition.Frames[CurrentFrame.Index + 1];
            }

            // Raised unconditionally, even when the resulting frame is the one already shown.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetToFrame(int frameIndex)
        {
            // An out-of-range index or the current index is ignored, and no Changed event fires
            // for it.
            if (frameIndex < 0 || frameIndex >= Definition.Frames.Count || CurrentFrame.Index == frameIndex)
            {
                return;
            }

            CurrentFrame = Definition.Frames[frameIndex];
            IsStarted = false;
            // The time is placed at the frame's start so that later Updates continue from there.
            CurrentAnimationTime = TimeSpan.FromTicks(CurrentFrame.StartPosition);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing until Start has run. The starting index is captured so that Changed fires
        /// at most once per call, and only if the frame moved, however many frames were crossed.
        /// </summary>
        public void Update(GameTime gameTime, PaintableBase context = null)
        {
            if (IsStarted == false)
            {
                return;
            }

            int originalFrameIndex = CurrentFrame.Index;

            if (_direction == AnimationDirection.Forward)
            {
                PlayAnimationForward(gameTime.ElapsedGameTime, context);
            }
            else
            {
                PlayAnimationBackward(gameTime.ElapsedGameTime);
            }

            if (originalFrameIndex != CurrentFrame.Index)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        void PlayAnimationForward(TimeSpan timeSpan, PaintableBase context)
        {
            CurrentAnimationTime += timeSpan;
            // On reaching or passing the end, the responses of every frame after the current one
            // are raised first. Frames skipped by a large time step therefore still fire.
            if (CurrentAnimationTime >= Definition.AnimationLength)
            {
                for (int i =CurrentFrame.Index + 1; i < Definition.Frames.Count; i++)
                {
                    if (Definition.Frames[i].EventResponses.Count > 0)
                    {
                        RaiseEventResponse(Definition.Frames[i], context);
                    }
                }
                if (Behavior == AnimationBehavior.Once)
                {
                    // Once clamps to the final frame and the full length, stops, and then raises
                    // Ended. Because IsStarted is now false, the catch-up loop below is skipped.
                    CurrentAnimationTime = Definition.AnimationLength;
                    CurrentFrame = Definition.Frames[Definition.Frames.Count - 1];
                    IsStarted = false;
                    Ended?.Invoke(this, EventArgs.Empty);
                }
                else if (Behavior == AnimationBehavior.Oscillate)
                {
                    // Oscillate turns around at the end. Play resumes backward from the
                    // second-to-last frame, with the time at that frame's end, so the last frame
                    // isn't shown twice. Example: four 100 ms frames put the time at 300 ms on
                    // frame index 2. The early return skips the forward catch-up loop.
                    _direction = AnimationDirection.Backward;
                    CurrentFrame = Definition.Frames[Definition.Frames.Count - 2];
                    CurrentAnimationTime = TimeSpan.FromTicks(CurrentFrame.StartPosition + CurrentFrame.Duration.Ticks);
                    return;
                }
                else
                {
                    // Looping keeps the overshoot: with a 400 ms length and the time at 430 ms,
                    // play resumes on the first frame at 30 ms. That frame's responses are raised
                    // because it is being entered again.
                    CurrentFrame = Definition.Frames.First();
                    CurrentAnimationTime = CurrentAnimationTime - Definition.AnimationLength;
                    if (CurrentFrame.EventResponses.Count > 0)
                    {
                        RaiseEventResponse(CurrentFrame, context);
                    }
                }
            }
            if (IsStarted)
            {
                //Fixes timing errors in animations with lots of really short frames.
                while (CurrentAnimationTime.Ticks - CurrentFrame.StartPosition > CurrentFrame.Duration.Ticks)
                {
                    if (CurrentFrame.Index < Definition.Frames.Count)
                    {
                        // Each frame crossed while catching up raises its own responses.
                        CurrentFrame = Definition.Frames[CurrentFrame.Index + 1];
                        if (CurrentFrame.EventResponses.Count > 0)
                        {
                            RaiseEventResponse(CurrentFrame, context);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Backward play takes no context and raises no event responses.
        /// </summary>
        void PlayAnimationBackward(TimeSpan timeSpan)
        {
            CurrentAnimationTime -= timeSpan;
            // Reaching zero turns play forward at the second frame's start, mirroring the
            // Oscillate turn at the end, so the first frame is not repeated. The early return
            // skips the backward catch-up loop.
            if (CurrentAnimationTime <= TimeSpan.Zero)
            {
                _direction = AnimationDirection.Forward;
                CurrentFrame = Definition.Frames[1];
                CurrentAnimationTime = TimeSpan.FromTicks(CurrentFrame.StartPosition);
                return;
            }
            if (IsStarted)
            {
                //Fixes timing errors in animations with lots of really short frames.
                while (CurrentAnimationTime.Ticks < CurrentFrame.StartPosition)
                {
                    // Steps back until the current frame starts at or before the current time.
                    CurrentFrame = Definition.Frames[CurrentFrame.Index - 1];
                }
            }
        }

        /// <summary>
        /// Called on start, for each frame reached during forward play, and on loop wrap-around. It
        /// publishes all of a frame's responses in one call, and context may be null.
        /// </summary>
        void RaiseEventResponse(AnimationFrame frame, PaintableBase context)
        {
            // Event responses are raised with a Nothing cue; sounds are suppressed only when a
            // context asks for it.
            bool suppressSounds = context != null ? context.SuppressSounds : false;
            Events.EventResponsesRaisedEventArgs.Raise(context, new Cue(GameEvent.Nothing), frame.EventResponses, suppressSounds);
        }
    }
}
