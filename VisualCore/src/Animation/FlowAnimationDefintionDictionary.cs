using GalraLin.Flows;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace VisualCore.Animation
{
    /// <summary>
    /// Flow definitions keyed by flow hash code; a duplicate hash code in the flow map makes Add
    /// throw.
    /// </summary>
    public class FlowAnimationDefintionDictionary : Dictionary<int, FlowAnimationDefinition>
    {
        public FlowType FlowType { get; private set; }

        FlowAnimationFrameSource _sourceFrame;

        public FlowAnimationDefintionDictionary(FlowType flowType, FlowAnimationFrameSource sourceFrame, FlowMap flowMap)
        {
            _sourceFrame = sourceFrame;
            FlowType = flowType;
            foreach (FlowInformation flowInformation in flowMap.Values)
            {
                // Each flow uses a 2 by 2 frame grid at its own tile location, so the whole length
                // is the per-frame duration times the frame count.
                FlowAnimationDefinition definition = new FlowAnimationDefinition(FlowType, _sourceFrame.AnimationFrameSource, sourceFrame.DurationPerFrame * (2 * 2), 2, 2, new Point(flowInformation.X, flowInformation.Y), sourceFrame.Behavior, flowInformation.Rotation, flowInformation.HasTransparentPixels, flowInformation.Hashcode);
                Add(flowInformation.Hashcode, definition);
            }
        }
    }
}
