/*
 * Provides per-axis motion functions and particle size functions. A Function turns one axis value
 * and the total game time into a new value. Factories build Function instances, and
 * Vector3FunctionFactorySet asks three factories for a Vector3FunctionSet that applies one
 * function per axis. WaveFunction keeps the offset it added last time, so each consumer needs its
 * own instance from WaveFunctionFactory; the zero variants are stateless identity singletons that
 * skip that work. ParticleSizeFunctionUtilities maps a size enum to a delegate that scales the
 * particle's source rectangle by the ratio of remaining to total lifetime.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore.Particles;

namespace VisualCore.Functions
{
    /// <summary>
    /// A per-axis function of the current value and total game time in seconds.
    /// </summary>
    public abstract class Function
    {
        /// <summary>
        /// Shared by every caller and by ZeroFunctionFactory; sharing works because ZeroFunction
        /// holds no state.
        /// </summary>
        public static ZeroFunction ZeroFunction { get { return zeroFunction; } }
        static ZeroFunction zeroFunction = new ZeroFunction();

        /// <summary>
        /// Returns the new axis value, not a delta: an implementation that wants no change must
        /// return originalValue, as ZeroFunction does.
        /// </summary>
        public abstract float GetValue(float originalValue, double time);
    }

    public abstract class FunctionFactory
    {
        /// <summary>
        /// A single factory instance that always hands back the shared ZeroFunction.
        /// </summary>
        public static FunctionFactory ZeroFunctionFactory { get { return zeroFunctionFactory; } }
        static ZeroFunctionFactory zeroFunctionFactory = new ZeroFunctionFactory();

        public abstract Function GetFunction();
    }

    public static class ParticleSizeFunctionUtilities
    {
        /// <summary>
        /// Returns null for any unmapped value, so callers must handle a null delegate.
        /// </summary>
        public static ParticleSizeDelegate GetParticleSizeDelegate(ParticleSizeFunction function)
        {
            // Each case maps a size enum value to the method of the same name; the mapping goes by
            // name only, so a new enum value needs its own case here or it falls to the null
            // default.
            switch (function)
            {
                case ParticleSizeFunction.Width:
                    return Width;
                case ParticleSizeFunction.WidthGrowOverLifetime:
                    return WidthGrowOverLifetime;
                case ParticleSizeFunction.WidthShrinkOverLifetime:
                    return WidthShrinkOverLifetime;
                case ParticleSizeFunction.WidthGrowThenShrinkOverLifetime:
                    return WidthGrowThenShrinkOverLifetime;
                case ParticleSizeFunction.WidthHalfGrowThenShrinkOverLifeTime:
                    return WidthHalfGrowThenShrinkOverLifeTime;
                case ParticleSizeFunction.WidthDoubleThenShrinkToNormalOverLifeTime:
                    return WidthDoubleThenShrinkToNormalOverLifeTime;
                case ParticleSizeFunction.WidthNormalToDoubleBacktoNormalOverTime:
                    return WidthNormalToDoubleBacktoNormalOverTime;
                case ParticleSizeFunction.Height:
                    return Height;
                case ParticleSizeFunction.HeightGrowOverLifetime:
                    return HeightGrowOverLifetime;
                case ParticleSizeFunction.HeightShrinkOverLifetime:
                    return HeightShrinkOverLifetime;
                case ParticleSizeFunction.HeightGrowThenShrinkOverLifetime:
                    return HeightGrowThenShrinkOverLifetime;
                case ParticleSizeFunction.HeightHalfGrowThenShrinkOverLifeTime:
                    return HeightHalfGrowThenShrinkOverLifeTime;
                case ParticleSizeFunction.HeightDoubleThenShrinkToNormalOverLifeTime:
                    return HeightDoubleThenShrinkToNormalOverLifeTime;
                case ParticleSizeFunction.HeightNormalToDoubleBacktoNormalOverTime:
                    return HeightNormalToDoubleBacktoNormalOverTime;
                default:
                    return null;
            }
        }

        #region Size Functions
        /// <summary>
        /// Reads the width of the particle's source rectangle; every width function below scales
        /// this base size.
        /// </summary>
        public static int Width(VisualCore.Particles.PaintableParticle particle)
        {
            return particle.VisualManager.VisualSource.SourceRectangle.Width;
        }

        /// <summary>
        /// Integer division rounds down, so an odd width of 33 gives 16.
        /// </summary>
        public static int WidthHalf(VisualCore.Particles.PaintableParticle particle)
        {
            return Width(particle) / 2;
        }

        public static int Height(VisualCore.Particles.PaintableParticle particle)
        {
            return particle.VisualManager.VisualSource.SourceRectangle.Height;
        }

        public static int HeightHalf(VisualCore.Particles.PaintableParticle particle)
        {
            return Height(particle) / 2;
        }

        /// <summary>
        /// Ratio runs from 1 at birth to 0 at death; sin(pi times ratio) is 0 at both ends and full
        /// width at half life. A zero lifetime returns the full width to avoid dividing by zero.
        /// </summary>
        public static int WidthGrowThenShrinkOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // The cast to int truncates. With width 32 and ratio 0.25, sin(pi/4) is about 0.707
            // and gives 22.6, so the result is 22.
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Width(particle));
        }

        public static int HeightGrowThenShrinkOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Height(particle));
        }

        public static int WidthGrowOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            // Without this guard the ratio would be a division by a zero TotalSeconds.
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // cos(pi/2 times ratio) goes from 0 at birth to full width at death; with ratio 0.5 it
            // gives about 0.71 of the width.
            return (int)((Math.Cos(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Width(particle));
        }

        public static int WidthShrinkOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // sin(pi/2 times ratio) starts at full width and falls to 0 at death.
            return (int)((Math.Sin(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Width(particle));
        }

        /// <summary>
        /// With width 32 the peak at half life is sin(pi/2) times 16, so 16.
        /// </summary>
        public static int WidthHalfGrowThenShrinkOverLifeTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // Peaks at half width mid-life, but a zero lifetime still returns the full width, not
            // the half.
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * WidthHalf(particle));
        }

        public static int WidthDoubleThenShrinkToNormalOverLifeTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // Starts at twice the width and eases down to the plain width at death.
            return (int)((Math.Sin(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Width(particle) + Width(particle));
        }

        /// <summary>
        /// With width 32 and ratio 0.5, sin(pi/2) is 1, so the result is 32 + 32 = 64. At both ends
        /// sin is 0, which leaves 32.
        /// </summary>
        public static int WidthNormalToDoubleBacktoNormalOverTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Width(particle);
            // Plain width at both ends and double width at half life.
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Width(particle) + Width(particle));
        }

        public static int HeightGrowOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            // Height counterpart of WidthGrowOverLifetime: 0 at birth, full height at death.
            return (int)((Math.Cos(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Height(particle));
        }

        public static int HeightShrinkOverLifetime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            // Height counterpart of WidthShrinkOverLifetime: full height at birth, 0 at death.
            return (int)((Math.Sin(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Height(particle));
        }

        public static int HeightHalfGrowThenShrinkOverLifeTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            // Scales the halved height, so a height of 20 peaks at 10. A zero lifetime still
            // returns the full 20.
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * HeightHalf(particle));
        }

        public static int HeightDoubleThenShrinkToNormalOverLifeTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            // With height 20: at birth the ratio is 1 and the result is 20 + 20 = 40; at death the
            // ratio is 0 and it drops to 20.
            return (int)((Math.Sin(RenderUtilities.HalfPI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Height(particle) + Height(particle));
        }

        public static int HeightNormalToDoubleBacktoNormalOverTime(VisualCore.Particles.PaintableParticle particle)
        {
            if (particle.TotalLifeTime == TimeSpan.Zero)
                return Height(particle);
            // Plain height at both ends and double height at half life, mirroring the width
            // version.
            return (int)((Math.Sin(Math.PI * (particle.LifeTimeRemaining.TotalSeconds / particle.TotalLifeTime.TotalSeconds))) * Height(particle) + Height(particle));
        }
        #endregion   
    }

    /// <summary>
    /// Builds a fresh function set per use, so stateful functions such as waves are not shared.
    /// </summary>
    public class Vector3FunctionFactorySet
    {
        /// <summary>
        /// Factories are stored rather than functions, so each call to GetVector3FunctionSet can
        /// build fresh stateful functions.
        /// </summary>
        public FunctionFactory XFunctionFactory { get; private set; }
        public FunctionFactory YFunctionFactory { get; private set; }
        public FunctionFactory ZFunctionFactory { get; private set; }

        public Vector3FunctionFactorySet(FunctionFactory xFunctionFactory,
                                         FunctionFactory yFunctionFactory,
                                         FunctionFactory zFunctionFactory)
        {
            this.XFunctionFactory = xFunctionFactory;
            this.YFunctionFactory = yFunctionFactory;
            this.ZFunctionFactory = zFunctionFactory;
        }

        /// <summary>
        /// Virtual so ZeroFunctionFactorySet can return one shared set instead of building a new
        /// one.
        /// </summary>
        public virtual Vector3FunctionSet GetVector3FunctionSet()
        {
            // Calls each factory once, in X, Y, Z order. With WaveFunctionFactory this gives three
            // new WaveFunction instances with separate state.
            return new Vector3FunctionSet(this.XFunctionFactory.GetFunction(),
                                          this.YFunctionFactory.GetFunction(),
                                          this.ZFunctionFactory.GetFunction());
        }
    }

    /// <summary>
    /// Pairs one Function with each axis. The functions may carry state, so a set from a factory
    /// belongs to one moving value.
    /// </summary>
    public class Vector3FunctionSet
    {
        /// <summary>
        /// Defaults are replaced by the constructor arguments, so a null argument stays null.
        /// </summary>
        public Function X { get; private set; } = Function.ZeroFunction;
        public Function Y { get; private set; } = Function.ZeroFunction;
        public Function Z { get; private set; } = Function.ZeroFunction;

        public Vector3FunctionSet(Function xFunction, Function yFunction, Function zFunction)
        {
            this.X = xFunction;
            this.Y = yFunction;
            this.Z = zFunction;
        }

        /// <summary>
        /// Vector3 is a struct, so the caller's vector is not modified. WaveFunction's cancellation
        /// assumes the value returned here is the value passed in on the next call.
        /// </summary>
        public virtual Vector3 Apply(Vector3 vector, GameTime gameTime)
        {
            // Each axis gets the same total game time, not the frame delta.
            double total = gameTime.TotalGameTime.TotalSeconds;
            // Each axis function sees only its own component; no axis can read another.
            return new Vector3(this.X.GetValue(vector.X, total),
                               this.Y.GetValue(vector.Y, total),
                               this.Z.GetValue(vector.Z, total));
        }
    }

    /// <summary>
    /// Adds a sine offset to a value that is applied every frame without drift.
    /// </summary>
    public class WaveFunction : Function
    {
        public double Period { get; private set; }
        public double Amplitude { get; private set; }

        /// <summary>
        /// Period is used directly as radians per second. When built through WaveFunctionFactory it
        /// has already been multiplied by pi.
        /// </summary>
        public WaveFunction(double period, double amplitude, bool useRandomTimeStart)
        {
            this.Period = period;
            this.Amplitude = amplitude;
            // Random.Next(0, 1000) yields 0 to 999, so the phase shift is between 0 and 0.999
            // seconds in steps of 0.001. Without it, waves built at any moment with the same
            // period are in phase.
            if (useRandomTimeStart)
                _startTime = RandomUtilities.Random.Next(0, 1000) / 1000.0;
        }

        public override float GetValue(float originalValue, double time)
        {
            // Shifts only the sine's argument, not the returned base value.
            time += _startTime;

            // You can actually cancel out the previous value by subtracting it.
            originalValue -= _previous;
            // Example: amplitude 2 and sin 0.5 give an offset of 1, so an input of 10 returns 11.
            // If 11 comes back next frame, subtracting 1 restores 10 before the new offset is
            // added.
            _previous = (float)(this.Amplitude * Math.Sin(this.Period * time));
            return originalValue + _previous;
        }

        /// <summary>
        /// Stays 0 unless a random start was requested.
        /// </summary>
        double _startTime = 0;
        /// <summary>
        /// The offset added on the last call. It starts at 0, so the first call subtracts nothing;
        /// sharing one instance between two values would mix their offsets.
        /// </summary>
        float _previous;
    }

    public class WaveFunctionFactory : FunctionFactory
    {
        /// <summary>
        /// Already converted to radians per second by the constructor.
        /// </summary>
        public double Period { get; private set; }
        /// <summary>
        /// Already in pixels, converted from tiles by the constructor.
        /// </summary>
        public double Amplitude { get; private set; }
        public bool UseRandomTimeStart { get; private set; }

        public WaveFunctionFactory(double period, double amplitude, bool useRandomTimeStart = false)
        {
            // Period is given in half-turns per second: 1 becomes pi radians per second, a full
            // cycle every 2 seconds.
            this.Period = (period * Math.PI);
            // Amplitude is given in tiles and stored in pixels.
            this.Amplitude = (amplitude * RenderUtilities.TileSize);
            this.UseRandomTimeStart = useRandomTimeStart;
        }

        public override Function GetFunction()
        {
            // A new instance per call, so each consumer keeps its own previous offset and start
            // time.
            return new WaveFunction(this.Period, this.Amplitude, this.UseRandomTimeStart);
        }
    }

    public class ZeroFunction : Function
    {
        /// <summary>
        /// Identity: hands back the input unchanged, so it stands for no motion.
        /// </summary>
        public override float GetValue(float originalValue, double time)
        {
            // Returning the input unchanged is what makes this the no-motion function despite the
            // name.
            return originalValue;
        }
    }

    public class ZeroFunctionFactory : FunctionFactory
    {
        /// <summary>
        /// Hands out the shared singleton instead of a new instance, which works because the
        /// identity holds no state.
        /// </summary>
        public override Function GetFunction()
        {
            return Function.ZeroFunction;
        }
    }

    public class ZeroFunctionFactorySet : Vector3FunctionFactorySet
    {
        /// <summary>
        /// Passes the shared zero factory for all three axes; GetVector3FunctionSet below bypasses
        /// them anyway.
        /// </summary>
        public ZeroFunctionFactorySet() : base(FunctionFactory.ZeroFunctionFactory, FunctionFactory.ZeroFunctionFactory, FunctionFactory.ZeroFunctionFactory) { }
        public static ZeroFunctionFactorySet Instance { get { return zeroFactorySet; } }
        static ZeroFunctionFactorySet zeroFactorySet = new ZeroFunctionFactorySet();

        /// <summary>
        /// Returns one shared set instead of asking the factories, so no new set is built per call.
        /// </summary>
        public override Vector3FunctionSet GetVector3FunctionSet()
        {
            return ZeroFunctionSet.Instance;
        }
    }

    public class ZeroFunctionSet : Vector3FunctionSet
    {
        /// <summary>
        /// All three axes use the shared identity function, so the per-axis result matches the
        /// Apply override below.
        /// </summary>
        public ZeroFunctionSet() : base(Function.ZeroFunction, Function.ZeroFunction, Function.ZeroFunction) { }

        public static ZeroFunctionSet Instance { get { return zeroFunctionSet; } }
        static ZeroFunctionSet zeroFunctionSet = new ZeroFunctionSet();

        /// <summary>
        /// Skips the per-axis calls, since every axis is the identity.
        /// </summary>
        public override Vector3 Apply(Vector3 momentum, GameTime gameTime)
        {
            // Same result as the base Apply would give, since every axis function returns its
            // input.
            return momentum;
        }
    }
}
