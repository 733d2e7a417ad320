/*
 * Timer that raises Elapsed again and again at randomly drawn intervals. It carries the event,
 * direction, oddity and area settings for subscribers to act on.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore.Random;

namespace VisualCore.Events
{
    public class TileEventPublisher
    {
        public event EventHandler<TileEventPublisher> Elapsed;

        public GameEvent GameEvent { get; private set; }
        public Direction Direction { get; private set; }
        public Oddity Oddity { get; private set; }
        public AreaOfEffect AreaOfEffect { get; private set; }
        public RandomTimeSpan Frequency { get; private set; }

        TimeSpan _timeRemaining;

        public TileEventPublisher(GameEvent gameEvent, Direction direction, Oddity oddity, AreaOfEffect areaOfEffect, RandomTimeSpan frequency)
        {
            GameEvent = gameEvent;
            Direction = direction;
            Oddity = oddity;
            AreaOfEffect = areaOfEffect;
            Frequency = frequency;

            // The first interval is drawn at construction and counts down only through Update
            // calls.
            _timeRemaining = Frequency.GetValue();
        }

        public void Update(GameTime gameTime)
        {
            _timeRemaining -= gameTime.ElapsedGameTime;
            // After firing, a fresh interval is drawn and any overshoot is dropped. At most one
            // Elapsed fires per Update, however long the frame was.
            if (_timeRemaining <= TimeSpan.Zero)
            {
                Elapsed?.Invoke(this, this);
                _timeRemaining = Frequency.GetValue();
            }
        }
    }
}
