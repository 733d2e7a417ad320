/*
 * Tracks the flow overlays stacked on one tile and which of them can be seen. Overlays are added
 * bottom to top, and an opaque one hides everything beneath it, including the tile.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VisualCore.Animation;

namespace VisualCore.Painting
{
    public class PaintableFlowStack
    {
        public bool IsTileVisible { get; private set; } = true;
        public ReadOnlyCollection<FlowAnimationInstance> VisibleFlows { get; private set; }

        public PaintableFlowStack()
        {
            // A read-only view over _visibleFlows, so it follows later Add and Clear calls without
            // being rebuilt.
            VisibleFlows = new ReadOnlyCollection<FlowAnimationInstance>(_visibleFlows);
        }

        public void Clear()
        {
            this.IsTileVisible = true;
            this._flows.Clear();
            this._visibleFlows.Clear();
        }

        public void Add(FlowAnimationInstance flowAnimationInstance)
        {
            this._flows.Add(flowAnimationInstance);

            // An overlay without transparent pixels covers all earlier ones and the tile: adding
            // transparent A, opaque B, then transparent C leaves VisibleFlows as B, C and
            // IsTileVisible false.
            if (!flowAnimationInstance.HasTransparentPixels)
            {
                this.IsTileVisible = false;
                this._visibleFlows.Clear();
            }
            this._visibleFlows.Add(flowAnimationInstance);
        }

        private List<FlowAnimationInstance> _flows = new List<FlowAnimationInstance>();
        private List<FlowAnimationInstance> _visibleFlows = new List<FlowAnimationInstance>();
    }
}
