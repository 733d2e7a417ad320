/*
 * A definition whose only data beyond its base is the flow frame source given at construction,
 * holding the texture region, behavior and per-frame duration.
 */
using VisualCore.Animation;

namespace VisualCore.Definitions
{
    public class FlowDefinition : EventfulDefinition
    {
        public FlowAnimationFrameSource FlowAnimationFrameSource { get; private set; }

        public FlowDefinition(FlowAnimationFrameSource flowAnimationFrameSource) : base()
        {
            FlowAnimationFrameSource = flowAnimationFrameSource;
        }
    }
}
