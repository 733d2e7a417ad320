using System;
using Microsoft.Xna.Framework;

namespace Render.Scenes.Transitions
{
    /// <summary>
    /// Moves a value from StartLocation toward EndLocation over TotalTime, with subclasses
    /// supplying subtraction, scaling and addition for T.
    /// </summary>
    public abstract class ValueOverTime<T>
    {
        private T _distance; // The distance between A and B
        private double _parabolicPower;
        public bool IsStarted { get; private set; }

        public bool IsCompleted { get { return TimeRemaining == TimeSpan.Zero; } }
        public ValueOverTimeMovementType ValueOverTimeMovementType { get; private set; }
        public TimeSpan TotalTime { get; private set; }
        public TimeSpan TimeRemaining { get; private set; }

        public T StartLocation { get; private set; }
        public T EndLocation { get; private set; }
        public T CurrentLocation { get; private set; }
        public event EventHandler Completed;

        protected abstract T FindDistance(T start, T end);
        protected abstract T Offset(T curret, T offset);
        protected abstract T GetParabolic(double progress, T distance);

        public ValueOverTime()
        {

        }

        public ValueOverTime(T currentValue)
        {
            CurrentLocation = currentValue;
        }

        /// <param name="parabolicPower">
        /// the higher the number the more parabolic the curve is
        /// </param>
        public void Start(TimeSpan time, T startLocation, T endLocation, ValueOverTimeMovementType pointToPointMovementType = ValueOverTimeMovementType.Go, int parabolicPower = 2)
        {
            // TimeRemaining counts down from TotalTime; IsCompleted is true only once it is
            // exactly zero.
            TotalTime = TimeRemaining = time;
            StartLocation = startLocation;
            EndLocation = endLocation;
            _distance = FindDistance(StartLocation, EndLocation);
            _parabolicPower = parabolicPower;

            ValueOverTimeMovementType = pointToPointMovementType;
            CurrentLocation = startLocation;
            IsStarted = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!IsStarted) return;

            // When an update overshoots, TimeRemaining is clamped to zero and the value snaps to
            // its final position, so the end is exact whatever the frame length.
            if (TimeRemaining > TimeSpan.Zero)
            {
                TimeRemaining -= gameTime.ElapsedGameTime;
                if (TimeRemaining <= TimeSpan.Zero)
                {
                    TimeRemaining = TimeSpan.Zero;
                    IsStarted = false;
                    // Go finishes at EndLocation; any other movement type returns to
                    // StartLocation.
                    if (ValueOverTimeMovementType == ValueOverTimeMovementType.Go)
                    {
                        CurrentLocation = EndLocation;
                    }
                    else
                    {
                        CurrentLocation = StartLocation;
                    }

                    // Completed is raised once, after IsStarted is cleared, so a handler can call
                    // Start again.
                    Completed?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }

            double timeRatio;
            if (ValueOverTimeMovementType == ValueOverTimeMovementType.Go)
            {
                // Go: ratio runs from 1 down to 0, so progress = 1 - ratio^power rises from 0 to 1,
                // fast at first and easing out.
                timeRatio = TimeRemaining.TotalSeconds / TotalTime.TotalSeconds;
            }
            else
            {
                // Any other type: ratio runs from 1 to -1 through 0 at half time; with power 2,
                // progress goes 0, 1, 0, so the value goes out and back. An odd power gives progress
                // above 1 in the second half.
                timeRatio = ((TimeRemaining.TotalSeconds * 2) - TotalTime.TotalSeconds) / TotalTime.TotalSeconds;
            }

            double progress = 1 - (Math.Pow(timeRatio, _parabolicPower));
            CurrentLocation = GetParabolic(progress, _distance);
            // The scaled distance is added to the start, so progress 0.75 over a 0-to-100 move
            // gives 75.
            CurrentLocation = Offset(CurrentLocation, StartLocation);
        }
    }
}
