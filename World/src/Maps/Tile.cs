/*
 * Represents one map cell holding a list of elements and a flow type. Any change to either
 * recomputes the cached TileProperties and, unless quiet, raises TileUpdated and then
 * PrioritizedTileUpdated. Push hands a push to the first pushable element. Recycle empties the
 * tile for reuse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalraLin;
using GalraLin.DataStructures;
using GalraLin.Events;
using GalraLin.Flows;
using Microsoft.Xna.Framework;
using World.Elements;


namespace World.Maps
{
    public class Tile
    {
        private List<Element> _elements;
        private FlowType _flowType;

        private bool _isOdd;

        public FlowType FlowType
        {
            get { return _flowType; }
            set
            {
                // Assigning the current value does nothing, so no recompute or events happen.
                if (_flowType != value)
                {
                    _flowType = value;
                    UpdateTileStates();
                }
            }
        }

        public Point MapLocation { get; protected set; }
        
        
        private bool IsOdd
        {
            set { _isOdd = value; }
        }
        

        public TileProperties TileProperties { get; private set; }

        public ReadOnlyCollection<Element> Elements { get; private set; }

        public object VisualData { get; set; }

        public event EventHandler TileUpdated;
        
        
        public PrioritizedEvent<EventArgs> PrioritizedTileUpdated { get; private set; }
        
        
        public PrioritizedEvent<EventArgs> PrioritizedElementFinishedMovingToTile { get; private set; }

        public Tile(int mapLocationX, int mapLocationY, FlowType flowType = FlowType.None)
        {
            TileProperties = new TileProperties();

            MapLocation = new Point(mapLocationX, mapLocationY);

            IsOdd = OddityUtilities.IsOdd(MapLocation.X, MapLocation.Y);

            _elements = new List<Element>();
            Elements = new ReadOnlyCollection<Element>(_elements);

            // Created before FlowType is set, since a flow other than None recomputes the tile and
            // raises these events.
            PrioritizedTileUpdated = new PrioritizedEvent<EventArgs>(this);
            PrioritizedElementFinishedMovingToTile = new PrioritizedEvent<EventArgs>(this);

            // Goes through the property setter; since the default FlowType differs from None only
            // if the enum says so, the first recompute may be skipped here, which is harmless
            // because TileProperties starts all false.
            FlowType = flowType;
        }
        
        /// <summary>
        /// This relies on the cached HasPushable flag, so it finds nothing if the properties are
        /// stale. It returns the result of the first pushable element in list order, or None.
        /// </summary>
        public Direction Push(Element pushingElemnt, Direction direction)
        {
            if(TileProperties.HasPushable)
            {
                for (int i = 0; i < _elements.Count; i++)
                {
                    if (_elements[i].IsPushable)
                    {
                        return _elements[i].Push(direction, pushingElemnt, null);
                    }
                }
            }
            return Direction.None;
        }


        /// <summary>
        /// When quiet is true, the properties are still recomputed; only the events are suppressed.
        /// </summary>
        public virtual void RegisterElement(Element element, bool quiet = false)
        {
            _elements.Add(element);
            UpdateTileStates(quiet);
        }

        public virtual void UnregisterElement(Element element, bool quiet = false)
        {
            // Removing an element that is not present still recomputes the properties and raises
            // the events.
            _elements.Remove(element);
            UpdateTileStates(quiet);
        }


        /// <summary>
        /// If the flow was not None, the setter already recomputes and raises events, so listeners
        /// may see two updates. The explicit call handles a flow that was already None.
        /// </summary>
        public void Recycle()
        {
            _elements.Clear();
            FlowType = FlowType.None;

            UpdateTileStates();
        }


        /// <summary>
        /// The properties are rebuilt before either event fires, so listeners read current flags.
        /// </summary>
        public virtual void UpdateTileStates(bool quiet = false)
        {
            TileProperties.SetFromTile(this);

            if (!quiet)
            {
                TileUpdated?.Invoke(this, EventArgs.Empty);
                PrioritizedTileUpdated.Invoke(EventArgs.Empty);
            }
        }


        /// <summary>
        /// Listeners receive only EventArgs.Empty; the element itself is not passed on.
        /// </summary>
        public virtual void ElementFinishedMovingToTile(Element element)
        {
            PrioritizedElementFinishedMovingToTile.Invoke(EventArgs.Empty);
        }
    }
}
