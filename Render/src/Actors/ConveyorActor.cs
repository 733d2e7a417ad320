/*
 * Draws a conveyor tile and adds start and end edge stickers wherever the belt line breaks. After
 * base initialization, OnInitialized checks the tile ahead along the conveyor's facing and the
 * tile behind it. Each check that finds no same-facing conveyor there builds a TileSticker,
 * activates it, pins it to this tile and keeps it in a list. Explode plays the exploded cue and
 * deactivates every stored sticker, so the edges disappear with the belt.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using Render.Stickers;
using System.Collections.Generic;
using VisualCore;
using VisualCore.Events;
using World;
using World.Elements;
using World.Elements.Enemies;
using World.Maps;

namespace Render.Actors
{
    public class ConveyorActor : Actor, IExplodeable
    {
        #region Conveyor

        public Conveyor Conveyor { get; private set; }

        #endregion

        #region Conveyor Edges

        /// <summary>
        /// Stickers created by CheckForEdge, kept so Explode can deactivate them.
        /// </summary>
        List<TileSticker> _conveyorEdges = new List<TileSticker>();

        #endregion

        #region Constructor

        public ConveyorActor(Conveyor conveyor) :
            base(conveyor, "Conveyor")
        {
            Conveyor = conveyor;
            IsFlat = true;
        }

        #endregion

        #region Helpers - Check For Edge

        /// <summary>
        /// Adds an edge sticker unless the neighbouring tile in the given direction holds a
        /// conveyor with the same facing. A neighbour off the map always counts as a break.
        /// Example: an east-facing belt with an east-facing belt to its east and nothing to its
        /// west gets only a ConveyorStart sticker, justified to the west.
        /// </summary>
        void CheckForEdge(Direction direction)
        {
            bool enableEdge = true;
            Point checkLocation = Conveyor.MapLocation + DirectionXNAInterop.PointFromDirection(direction);

            if (Conveyor.Level.IsValidLocation(checkLocation))
            {
                Tile checkTile = Conveyor.Level[checkLocation];

                for (int i = 0; i < checkTile.Elements.Count; i++)
                {
                    if (checkTile.Elements[i] is Conveyor)
                    {
                        if ((checkTile.Elements[i] as Conveyor).Facing == Conveyor.Facing)
                        {
                            enableEdge = false;
                            break;
                        }
                    }
                }
            }

            if (enableEdge)
            {
                string layerID = string.Empty;
                Direction justificationDirection = Direction.North;
                // The direction matching the facing is the downstream side and gets the end
                // sticker; the other side gets the start sticker. Diagonal facings justify to a
                // cardinal side: Southeast puts the end on East and the start on North, while
                // Northeast puts the end on North and the start on East.
                if (Conveyor.Facing == direction)
                {
                    layerID = "ConveyorEnd";

                    if (Conveyor.Facing == Direction.Southeast)
                    {
                        justificationDirection = Direction.East;
                    }
                    else if (Conveyor.Facing == Direction.Northeast)
                    {
                        justificationDirection = Direction.North;
                    }
                    else
                    {
                        justificationDirection = Conveyor.Facing;
                    }
                }
                else
                {
                    layerID = "ConveyorStart";

                    if (Conveyor.Facing == Direction.Southeast)
                    {
                        justificationDirection = Direction.North;
                    }
                    else if (Conveyor.Facing == Direction.Northeast)
                    {
                        justificationDirection = Direction.East;
                    }
                    else
                    {
                        justificationDirection = Conveyor.Facing.GetOppositeDirection();
                    }
                }
                
                var conveyorEdge = new TileSticker(layerID, direction, SortLayer.Background, true);
                // One above the conveyor's own sort modifier, so the edge draws over the belt.
                conveyorEdge.SortModifier = SortModifier + 1;
                // The sticker is announced as created, then initialized and activated, before
                // SetToTile places it on this conveyor's tile with the chosen justification.
                PaintableCollectionObjectCreatedEventArgs.Raise(conveyorEdge, false, null, false);
                conveyorEdge.Initialize();
                conveyorEdge.Activate();
                conveyorEdge.SetToTile(Conveyor.MapLocation, 
                                       justificationDirection.GetHorizontalJustificationFromDirection(), 
                                       justificationDirection.GetVerticalJustificationFromDirection());
                _conveyorEdges.Add(conveyorEdge);
            }
        }

        #endregion

        public override void OnInitialized()
        {
            base.OnInitialized();
            CheckForEdge(Conveyor.Facing);
            CheckForEdge(Conveyor.Facing.GetOppositeDirection());
        }

        public void Explode()
        {
            // Edges are deactivated here but stay in the list.
            Cue(new Cue(GameEvent.Exploded), true);
            Floor = int.MinValue;

            for (int i = 0; i < _conveyorEdges.Count; i++)
            {
                _conveyorEdges[i].Deactivate();
            }
        }
    }
}
