/*
 * Plays the egg ending of a level victory. When the base class's victory fade-in ends, fanfare
 * starts and the level pixel offset pans over one second to centre the player, shifted by part of
 * a tile depending on which side the egg is on. When the pan completes, auto-pilot moves toward
 * the egg are set. When auto-pilot finishes, the player starts puking and the egg starts being
 * eaten. The puke duration then counts down in UpdateScene, after which the puke finishes, the egg
 * is eaten and alpha fades from 1 to 0 over a second.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Render.Actors;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using VisualCore;
using World.Elements.Player;
using World.Maps;

namespace Render.Scenes.VictoryScenes
{
    public class EggVictoryScene : VictoryScene
    {

        #region private


        /// <summary>
        /// Zero means no countdown is running. It is set from the duration Puke returns.
        /// </summary>
        private TimeSpan _timeTilEaten;
        
        #endregion

        #region constructor

        public EggVictoryScene(LevelScene activeLevelScene, LevelGroupCollection levelGroupCollection) : base(activeLevelScene, levelGroupCollection)
        {
            // Detached again in Dispose.
            LevelPixelOffset.Completed += LevelPixelOffset_Completed;
        }

        #endregion

        #region methods

        public override void UpdateScene(GameTime gameTime)
        {
            base.UpdateScene(gameTime);

            // Clamped to zero when it runs out, so the finishing steps run once per countdown.
            if (_timeTilEaten > TimeSpan.Zero)
            {
                _timeTilEaten -= gameTime.ElapsedGameTime;
                if (_timeTilEaten <= TimeSpan.Zero)
                {
                    _timeTilEaten = TimeSpan.Zero;
                    LevelPainter.PaintableCollection.Find<VeltatiaActor>().FinishPuke();
                    LevelPainter.PaintableCollection.Find<EggActor>().Eat();
                    AlphaOverTime.Start(TimeSpan.FromSeconds(1), 1, 0, ValueOverTimeMovementType.Go, 1);
                }

            }
        }

        protected override void OnTransitionEnded(Transition oldTransition)
        {

            base.OnTransitionEnded(oldTransition);
            // Compared by reference with the base class's victory fade-in, so other transitions
            // only get the base handling.
            if (oldTransition == VictoryTransitionIn)
            {
                TalteroAudio.MusicCueRequest.Raise(GalraLin.Kinds.MusicKind.Fanfare, false);
                var player = LevelPainter.Level.Elements.Where(t => t.Category == GalraLin.GameObjectKind.Veltatia).FirstOrDefault();
                var egg = LevelPainter.Level.Elements.Where(t => t.Category == GalraLin.GameObjectKind.Egg).FirstOrDefault();
                var centerPixelLocation = RenderUtilities.GetCenterPoint(new Rectangle(0,0,RenderUtilities.CurrentEnvironment.MapWidth,RenderUtilities.CurrentEnvironment.MapHeight));

                var playerPixelLocation = RenderUtilities.GetPixelLocationFromTileLocation(player.MapLocation);

                var finalPixelOffset = centerPixelLocation - playerPixelLocation;

                // When the egg is in the same column as the player or to its left, the offset
                // moves by TileSize minus TileHalfSize; otherwise it moves by TileHalfSize.
                if (egg.MapLocation.X <= player.MapLocation.X)
                {
                    finalPixelOffset = new Point(finalPixelOffset.X - RenderUtilities.TileSize + RenderUtilities.TileHalfSize, finalPixelOffset.Y);
                }
                else
                {
                    finalPixelOffset = new Point(finalPixelOffset.X - RenderUtilities.TileHalfSize, finalPixelOffset.Y);
                }

                LevelPixelOffset.Start(new TimeSpan(0, 0, 1), LevelPainter.PixelOffset, finalPixelOffset, ValueOverTimeMovementType.Go, 2);
            }
        }

        private void LevelPixelOffset_Completed(object sender, EventArgs e)
        {

            PlayerToEggMoves.SetMoves(LevelPainter.Level);

            // The handler unsubscribes itself on its first call, so each pan completion reacts to
            // one auto-pilot finish.
            PlayerController.Instance.AutoPilotCompleted += _playerController_AutoPilotCompleted;
        }

        private void _playerController_AutoPilotCompleted(object sender, EventArgs e)
        {
            PlayerController.Instance.AutoPilotCompleted -= _playerController_AutoPilotCompleted;
            
            // The value Puke returns becomes the countdown that UpdateScene uses to finish the
            // eating.
            _timeTilEaten = LevelPainter.PaintableCollection.Find<VeltatiaActor>().Puke();
            LevelPainter.PaintableCollection.Find<EggActor>().StartEat();
        }


        protected override void Dispose(bool disposing)
        {
            // Detaches only the pan-completion handler; the auto-pilot handler removes itself when
            // it runs.
            if (disposing && LevelPixelOffset != null)
            {
                LevelPixelOffset.Completed -= LevelPixelOffset_Completed;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
