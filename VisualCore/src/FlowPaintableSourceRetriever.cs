/*
 * Builds, for each flow type, a dictionary of flow animation definitions from the content library,
 * and returns started animation instances looked up by flow type and a flow hash code. Update
 * records the game clock and advances every definition. GetFlowAnimation uses that recorded time
 * to start each new instance at the current clock. A static table of flow-type lists is exposed
 * read-only for other code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using GalraLin;
using GalraLin.Flows;

using VisualCore.Animation;
using VisualCore.Definitions;

namespace VisualCore
{
    public class FlowPaintableSourceRetriever
    {
        #region Fields

        private static List<List<FlowType>> _flowHeirarchies;

        private IContentLibrary _textureLibrary;
        private TimeSpan _totalTime;
        private Dictionary<FlowType, FlowAnimationDefintionDictionary> _flowSourceDictionary;

        #endregion

        #region Properties

        public static ReadOnlyCollection<List<FlowType>> FlowHeirarchies { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Fixed lists of flow types, each building on Mud. Entry 0 is empty.
        /// </summary>
        static FlowPaintableSourceRetriever()
        {
            _flowHeirarchies = new List<List<FlowType>>(FlowUtilities.FlowTypes.Count);

            _flowHeirarchies.Add(new List<FlowType> { });
            _flowHeirarchies.Add(new List<FlowType> { FlowType.Mud });
            _flowHeirarchies.Add(new List<FlowType> { FlowType.Mud, FlowType.Water });
            _flowHeirarchies.Add(new List<FlowType> { FlowType.Mud, FlowType.Water, FlowType.Ice });
            _flowHeirarchies.Add(new List<FlowType> { FlowType.Mud, FlowType.Lava });

            // The wrapper stops callers from adding or removing lists, but each inner List can
            // still be changed through it.
            FlowHeirarchies = new ReadOnlyCollection<List<FlowType>>(_flowHeirarchies);
        }

        public FlowPaintableSourceRetriever(IContentLibrary textureLibrary)
        {
            _flowSourceDictionary = new Dictionary<FlowType, FlowAnimationDefintionDictionary>();
            _textureLibrary = textureLibrary;

            FlowDefinition definition;

            // Load the flow definitions, which contain the associated frame source
            foreach (var flowType in FlowUtilities.FlowTypes)
            {
                // A flow type is added only when its definition resource loads and has a frame
                // source; for any other type GetFlowAnimation returns null.
                if (textureLibrary.TryGetReource(flowType.ToString(), out definition) == true)
                {
                    var flowFrameSet = definition.FlowAnimationFrameSource;

                    if (flowFrameSet != null)
                    {
                        _flowSourceDictionary.Add(flowType, new FlowAnimationDefintionDictionary(flowType, flowFrameSet, LiquidFlowMap.Instance));
                    }
                }
            }
        }

        #endregion

        #region Methods

        public FlowAnimationInstance GetFlowAnimation(int flowHashCode, FlowType flowType)
        {
            FlowAnimationDefintionDictionary dictionary = null;
            _flowSourceDictionary.TryGetValue(flowType, out dictionary);

            // If we didn't find anything, return
            if (dictionary == null)
            {
                // No definitions were loaded for this flow type at construction.
                return null;
            }

            FlowAnimationDefinition definition = null;

            // Attemt to get the animation paintable source for the specific flow
            dictionary.TryGetValue(flowHashCode, out definition);

            if (definition == null)
            {
                // The flow type is known but has no definition for this hash code.
                return null;
            }

            var instance = definition.GetInstance() as FlowAnimationInstance;

            // Set the time to Total Elapsed Time
            if (_totalTime.Ticks > 0)
            {
                // The clock is applied only once Update has recorded a nonzero total time, so an
                // instance created mid-game is set to that time instead of starting from zero.
                instance.SetToTime(_totalTime);
            }
            
            instance.Start();

            return instance;
        }

        #endregion

        #region Updates

        /// <summary>
        /// Allow updates when new game time information comes available.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The time is stored before the definitions update so that instances created between
            // updates can use it.
            _totalTime = gameTime.TotalGameTime;

            // Update the actual instances
            foreach (var dictionary in _flowSourceDictionary.Values)
            {
                foreach (var definition in dictionary.Values)
                {
                    definition.Update(gameTime);
                }
            }
        }

        #endregion
    }
}
