/*
 * Adds a flow type to a tiled animation and makes GenerateInstance return one cached
 * FlowAnimationInstance, so every caller of GetInstance shares a single playback object.
 */
using GalraLin;
using GalraLin.Flows;
using Microsoft.Xna.Framework;
using System;

namespace VisualCore.Animation
{
    public class FlowAnimationDefinition : TiledAnimationDefinition
    {
        public FlowType FlowType { get; private set; }

        public FlowAnimationDefinition(FlowType flowType, AnimationFrameSource sourceFrame, TimeSpan animationLength, int framesX, int framesY, Point frameLocation, AnimationBehavior behavior, float rotation = 0.0f, bool hasTransparentPixels = false, int hashCode = -1)
            : base(sourceFrame, animationLength, framesX, framesY, frameLocation, behavior, rotation, hasTransparentPixels, hashCode)
        {
            FlowType = flowType;
        }

        FlowAnimationInstance _flowAnimationInstance;

        /// <summary>
        /// Built lazily on the first request; later calls return the same object, which also
        /// carries the FlowType.
        /// </summary>
        protected override AnimationInstance GenerateInstance()
        {
            if (_flowAnimationInstance == null)
            {
                _flowAnimationInstance = new FlowAnimationInstance(this);
            }
            return _flowAnimationInstance;
        }
    }
}
