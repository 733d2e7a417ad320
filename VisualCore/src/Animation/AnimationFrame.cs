/*
 * One timed frame of an animation. It draws from the texture region of its AnimationFrameSource,
 * carries per-frame offsets and flip effects, and holds event responses that playback publishes
 * when the frame is reached. Index and StartPosition are left for the owning definition to assign
 * when it appends the frame.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VisualCore.Animation
{
    public class AnimationFrame : IVisualSource
    {
        public AnimationFrameSource Source { get; private set; }
        public Rectangle SourceRectangle { get { return Source.SourceRectangle; } }
        public TimeSpan Duration { get; private set; }
        /// <summary>
        /// Offset in ticks from the animation's start, set by AnimationDefinition when the frame is
        /// appended.
        /// </summary>
        public long StartPosition { get; set; }
        public int Index { get; set; }
        public int XOffSet { get; set; }
        public int YOffSet { set { _yOffSet = value; } }
        public int ZOffSet { get; set; }
        public SpriteEffects SpriteEffects
        {
            get { return _spriteEffects; }
            set
            {
                // Only an actual change runs the update. When the new value is FlipHorizontally,
                // XOffSet is negated so the offset mirrors with the sprite.
                if (_spriteEffects != value)
                {
                    _spriteEffects = value;
                    if (SpriteEffects == SpriteEffects.FlipHorizontally)
                    {
                        XOffSet = -XOffSet;
                    }
                }
            }
        }
        public ReadOnlyCollection<EventResponse> EventResponses { get; private set; }

        int _yOffSet;
        SpriteEffects _spriteEffects;
        List<EventResponse> _eventResponses;

        public AnimationFrame(AnimationFrameSource animationFrameSource, TimeSpan duration)
        {
            _eventResponses = new List<EventResponse>();
            EventResponses = new ReadOnlyCollection<EventResponse>(_eventResponses);
            Source = animationFrameSource;
            Duration = duration;
        }

        public void AddEventResponse(EventResponse eventResponse)
        {
            _eventResponses.Add(eventResponse);
        }

        public Texture2D GetTexture()
        {
            return Source.Texture;
        }
    }
}
