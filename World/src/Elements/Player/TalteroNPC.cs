/*
 * An NPC that, while IsWatchingPlayer is set, turns to face each player after every move that
 * player finishes. It subscribes to the players' MovingFinished events when the level loads and
 * removes those subscriptions on dispose.
 */
namespace World.Elements.Player
{
    using System;
    using Events;
    using GalraLin;
    using GalraLin.Events;
    using Microsoft.Xna.Framework;
    using Undo;

    public class TalteroNPC : Element
    {
        public override GameObjectKind Category => GameObjectKind.TalteroNPC;
        public bool IsWatchingPlayer { get; set; }

        public TalteroNPC() : base(false)
        {
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
            // The NPC starts out facing west.
            Facing = Direction.West;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsFlammable = false;
        }

        public void FacePoint(Point point)
        {
            // The NPC faces along the dominant axis of the offset, and ties go to the Y axis. For
            // example, an offset of (-4, 2) gives West, while (3, -3) gives North, since a
            // negative Y counts as up.
            if (Math.Abs(point.X) > Math.Abs(point.Y))
            {
                // X faced
                if (point.X < 0)
                {
                    // left
                    Facing = Direction.West;
                }
                else
                {
                    // right
                    Facing = Direction.East;
                }
            }
            else
            {
                // y faced
                if (point.Y < 0)
                {
                    // Up
                    Facing = Direction.North;
                }
                else
                {
                    // down
                    Facing = Direction.South;
                }
            }
        }

        #region Event handlers

        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            // Subscribe to both players.
            for (int i = 0; i < Level.Players.Count; i++)
            {
                // Every player in the level is watched, and the NPC's current state decides later
                // whether it reacts.
                Level.Players[i].MovingFinished += (
                    Player_MovingFinished);
            }
        }

        private void Player_MovingFinished(
            object sender, ElementMovingFinishedEventArgs e)
        {
            if (!IsWatchingPlayer)
            {
                return;
            }

            // The offset runs from the NPC to the tile the player just reached.
            FacePoint(e.MovedToTile.MapLocation - MapLocation);
        }

        #endregion

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);

                // The player unsubscribes need Level, so they are skipped when it is null.
                if (Level != null)
                {
                    for (int i = 0; i < Level.Players.Count; i++)
                    {
                        Level.Players[i].MovingFinished -= Player_MovingFinished;
                    }
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
