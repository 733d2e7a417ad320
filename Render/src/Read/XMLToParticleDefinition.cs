/*
 * Copies particle settings from a Properties XML element onto an existing ParticleDefinition.
 * Flags and enums are read from child elements by name, and ranged values load their bounds from
 * same-named children. Force and position offsets are built per axis from function descriptions.
 * An absent or self-closing element leaves the definition untouched.
 */
using GalraLin;
using GalraLin.XML;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using VisualCore.Functions;
using VisualCore.Particles;

namespace Render.Read
{
    public static class XMLToParticleDefinition
    {
        #region Methods

        public static void ApplyProperties(XElement propertiesElement, ParticleDefinition particleDefinition)
        {
            // IsEmpty is true only for a self-closing element such as <Properties />; one with any
            // content, even whitespace, goes through.
            if (propertiesElement == null || propertiesElement.IsEmpty)
            {
                return;
            }

            particleDefinition.AttachmentLocation = propertiesElement.ReadElement<Direction>("AttachmentLocation");
            particleDefinition.AngleTowardsMomentum = propertiesElement.ReadElement<bool>("AngleTowardsMomentum");
            particleDefinition.StickToTarget = propertiesElement.ReadElement<bool>("StickToTarget");
            particleDefinition.RoundPositionToTile = propertiesElement.ReadElement<bool>("RoundPositionToTile");
            particleDefinition.IsBuoyant = propertiesElement.ReadElement<bool>("IsBuoyant");
            particleDefinition.CanSpawnParticles = propertiesElement.ReadElement<bool>("CanSpawnParticles");
            particleDefinition.SortModifier = propertiesElement.ReadElement<int>("SortModifier");
            particleDefinition.IgnoreTargetZ = propertiesElement.ReadElement<bool>("IgnoreTargetZ");
            particleDefinition.UseTargetVisual = propertiesElement.ReadElement<bool>("UseTargetVisual");
            particleDefinition.ParticleLifeTimeEndedAction = propertiesElement.ReadElement<ParticleLifeTimeEndedAction>("ParticleLifeTimeEndedAction");

            // ColorOverride is set only when the element is present, and its value is read as a
            // uint and passed to XNA's packed-value Color constructor.
            if (propertiesElement.Element("ColorOverride") != null)
            {
                particleDefinition.ColorOverride = new Color(propertiesElement.ReadElement<uint>("ColorOverride"));
            }

            particleDefinition.WidthFunction = propertiesElement.ReadElement<ParticleSizeFunction>("WidthFunction");
            particleDefinition.HeightFunction = propertiesElement.ReadElement<ParticleSizeFunction>("HeightFunction");

            particleDefinition.ParticleCount.BoundsFromXElement(propertiesElement.Element("ParticleCount"));
            particleDefinition.BounceCount.BoundsFromXElement(propertiesElement.Element("BounceCount"));
            particleDefinition.BeginDelay.BoundsFromXElement(propertiesElement.Element("BeginDelay"));
            particleDefinition.LifeTime.BoundsFromXElement(propertiesElement.Element("LifeTime"));
            particleDefinition.BeginDelay.BoundsFromXElement(propertiesElement.Element("BeginDelay"));
            particleDefinition.TimeToFade.BoundsFromXElement(propertiesElement.Element("TimeToFade"));
            particleDefinition.Friction.BoundsFromXElement(propertiesElement.Element("Friction"));

            particleDefinition.Momentum.XBoundsFromXElement(propertiesElement.Element("MomentumX"));
            particleDefinition.Momentum.YBoundsFromXElement(propertiesElement.Element("MomentumY"));
            particleDefinition.Momentum.ZBoundsFromXElement(propertiesElement.Element("MomentumZ"));

            particleDefinition.UseCustomGravity = propertiesElement.ReadElement<bool>("UseCustomGravity");
            // The gravity bounds are read only when custom gravity is on, so GravityX, GravityY
            // and GravityZ are otherwise ignored.
            if (particleDefinition.UseCustomGravity)
            {
                particleDefinition.Gravity.XBoundsFromXElement(propertiesElement.Element("GravityX"));
                particleDefinition.Gravity.YBoundsFromXElement(propertiesElement.Element("GravityY"));
                particleDefinition.Gravity.ZBoundsFromXElement(propertiesElement.Element("GravityZ"));
            }

            particleDefinition.UseGroundAsFloor = propertiesElement.ReadElement<bool>("UseGroundAsFloor");
            particleDefinition.IsFlat = propertiesElement.ReadElement<bool>("IsFlat");
            particleDefinition.ParticleUndoBehavior = propertiesElement.ReadElement<ParticleUndoBehavior>("ParticleUndoBehavior");

            // Each vector reads the name plus an axis suffix, e.g. "Force" reads ForceX, ForceY
            // and ForceZ.
            particleDefinition.Force = GetVectorFunctionSet(propertiesElement, "Force");
            particleDefinition.PositionOffset = GetVectorFunctionSet(propertiesElement, "Position");

            particleDefinition.XOffset.BoundsFromXElement(propertiesElement.Element("XOffset"));
            particleDefinition.YOffset.BoundsFromXElement(propertiesElement.Element("YOffset"));
            particleDefinition.ZOffset.BoundsFromXElement(propertiesElement.Element("ZOffset"));

            particleDefinition.Rotation.BoundsFromXElement(propertiesElement.Element("Rotation"));
            particleDefinition.RotationMomentum.BoundsFromXElement(propertiesElement.Element("RotationMomentum"));

            particleDefinition.RepeatCount.BoundsFromXElement(propertiesElement.Element("RepeatCount"));
            particleDefinition.TimeTilRepeat.BoundsFromXElement(propertiesElement.Element("TimeTilRepeat"));

            particleDefinition.RestartIdleAnimationOnFinish = propertiesElement.ReadElement<bool>("RestartIdleAnimationOnFinish");
        }

        /// <summary>
        /// Builds a three-axis function set, returning the shared ZeroFunctionFactorySet instance
        /// when every axis yields the zero factory.
        /// </summary>
        private static Vector3FunctionFactorySet GetVectorFunctionSet(XElement propertiesElement, string name)
        {
            var functionX = GetFunction(propertiesElement.Element(name + "X"));
            var functionY = GetFunction(propertiesElement.Element(name + "Y"));
            var functionZ = GetFunction(propertiesElement.Element(name + "Z"));

            // An axis yields the zero factory when its element is missing or its kind is neither
            // Wave nor Constant.
            if (functionX == FunctionFactory.ZeroFunctionFactory && functionY == FunctionFactory.ZeroFunctionFactory && functionZ == FunctionFactory.ZeroFunctionFactory)
            {
                return ZeroFunctionFactorySet.Instance;
            }
            else
            {
                return new Vector3FunctionFactorySet(functionX, functionY, functionZ);
            }
        }

        private static FunctionFactory GetFunction(XElement functionElement)
        {
            if (functionElement == null)
            {
                return FunctionFactory.ZeroFunctionFactory;
            }

            // Any FunctionKind other than Wave or Constant falls through to this zero factory.
            var functionFactory = FunctionFactory.ZeroFunctionFactory;
            var functionKind = functionElement.ReadAttribute<FunctionKind>("FunctionKind");
            if (functionKind == FunctionKind.Wave)
            {
                // Period, Amplitude and UseRandomTimeStart are read as attributes and passed
                // unchanged to the wave factory.
                functionFactory = new WaveFunctionFactory(
                    functionElement.ReadAttribute<double>("Period"),
                    functionElement.ReadAttribute<double>("Amplitude"),
                    functionElement.ReadAttribute<bool>("UseRandomTimeStart"));
            }
            else if (functionKind == FunctionKind.Constant)
            {
                functionFactory = new ConstantFunctionFactory(functionElement.ReadAttribute<float>("Value"));
            }

            return functionFactory;
        }

        #endregion Methods
    }
}
