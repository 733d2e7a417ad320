/*
 * A tiled animation instance that copies its definition's flow type at construction and keeps it
 * in a private field.
 */
using GalraLin.Flows;

namespace VisualCore.Animation
{
    public class FlowAnimationInstance : TiledAnimationInstance
    {
        FlowType FlowType { set { _flowType = value; } }

        FlowType _flowType;

        public FlowAnimationInstance(FlowAnimationDefinition definition) : base(definition)
        {
            this.FlowType = definition.FlowType;
        }
    }
}
