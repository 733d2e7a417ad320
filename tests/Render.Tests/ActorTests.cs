/*
 * Tests that keyboard state turns into the input character's moves, that ad requests follow level
 * unlock, level start and menu events, that a snap trap actor ends on its unsnap animation, and
 * that each level element gets the actor class of its kind. The tests change shared singletons
 * (the player controller, the ad display controller and the static keyboard state) and put back
 * what later tests rely on in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraTro;
using GalraLin;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Render.Actors;
using Render.Ads;
using Render.IOControllers;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Definitions;
using World.Elements.Enemies;
using World.Elements.Player;
using World.Maps;
using Xunit;

namespace Render.Tests
{
    /// <summary>
    /// Joins the collection whose fixture creates the graphics device, the settings and the ad
    /// controller before any test here runs.
    /// </summary>
    [Collection("Render")]
    public class ActorTests
    {
        /// <summary>
        /// Records what the ad schedule asks of the ad controller.
        /// </summary>
        private class RecordingAdController : IAdController
        {
            /// <summary>
            /// Keeps the order of calls, and the ad test compares the whole list, so one call too
            /// many, too few or out of order fails it.
            /// </summary>
            public List<string> Shown { get; } = new List<string>();
            /// <summary>
            /// Always reports ads as active and never restorable; none of the events is ever
            /// raised.
            /// </summary>
            public AdsStatus AdsStatus => AdsStatus.Active;
            public bool CanRestore => false;
            public event EventHandler AdsStatusChanged;
            public event EventHandler AdsPurchasingStarted;
            public event EventHandler AdsPurchasingFinished;
            public event EventHandler AdsRestoringStarted;
            public event EventHandler<bool> AdsRestoringFinished;
            /// <summary>
            /// Initialize, pause, resume and the purchase calls do nothing, because only the
            /// requested ads are checked.
            /// </summary>
            public void Initialize(IPausable pausable) { }
            public void ShowInterstitial() => Shown.Add("Interstitial");
            public void ShowVideo() => Shown.Add("Video");
            public void ShowBanner() => Shown.Add("Banner");
            public void HideBanner() => Shown.Add("HideBanner");
            public void Pause() { }
            public void Resume() { }
            public void TryRestore() { }
            public void TryDisableAds() { }
            public void Dispose() { }
        }

        internal static void SetKeys(params Keys[] keys)
        {
            // The property is static, so the reflection call passes null as its target; the new
            // state holds exactly the given keys, and no keys means nothing is held.
            typeof(KeyboardStateHolder).GetProperty(nameof(KeyboardStateHolder.State)).SetValue(null, new KeyboardState(keys));
        }

        [Fact]
        public void ArrowKeysAndWasdBecomeTheActiveCharactersMove()
        {
            var controller = PlayerController.Instance;
            // A zero cooldown keeps the four NextMove calls below from being held back by the time
            // between moves.
            controller.CooldownToNextMove = TimeSpan.Zero;
            controller.IsInputEnabled = true;
            // Moves queued by an earlier test go first, so they are drained.
            while (controller.IsAutoPilotEnabled)
            {
                // Each call takes the next queued move, until the autopilot has none left.
                controller.NextMove(controller.InputCharacter);
            }
            // The game's movement controllers listen from their first use on.
            Assert.NotNull(CharacterMovementController.Instance.KeyboardMovement);
            try
            {
                SetKeys(Keys.W);
                Assert.Equal(Direction.North, controller.NextMove(controller.InputCharacter));
                SetKeys(Keys.Left);
                Assert.Equal(Direction.West, controller.NextMove(controller.InputCharacter));
                // With two keys held, West wins over South.
                SetKeys(Keys.S, Keys.A);
                Assert.Equal(Direction.West, controller.NextMove(controller.InputCharacter));
                // With every key released, no move is reported.
                SetKeys();
                Assert.Equal(Direction.None, controller.NextMove(controller.InputCharacter));
            }
            finally
            {
                // Releases the keys even when an assertion fails, so later tests do not start with
                // a key held.
                SetKeys();
            }
        }

        [Fact]
        public void AdsBetweenLevelsFollowTheUnlockAndStartSchedule()
        {
            var ads = new RecordingAdController();
            AdDisplayController.Instance.SetupAdController(ads);
            try
            {
                // Eight events are raised here but the assertion below expects six calls, so the
                // expected list also pins down which events must not show an ad.
                LevelUnlockingEventArgs.Raise(new SelectableLevel(2, 4, false), false);
                LevelUnlockingEventArgs.Raise(new SelectableLevel(0, 1, false), true);
                LevelUnlockingEventArgs.Raise(new SelectableLevel(1, 3, false), true);
                LevelUnlockingEventArgs.Raise(new SelectableLevel(2, 4, false), true);
                LevelRequestedStartEventArgs.Raise(new SelectableLevel(2, 4, false), true);
                LevelRequestedStartEventArgs.Raise(new SelectableLevel(1, 3, false), false);
                MenuShownStateChangedEventArgs.Raise(true, false);
                MenuShownStateChangedEventArgs.Raise(true, true);

                Assert.Equal(new[] { "Video", "Video", "Interstitial", "Interstitial", "Banner", "HideBanner" }, ads.Shown);
            }
            finally
            {
                // Puts back the same controller the fixture installs, so later events are no
                // longer recorded here.
                AdDisplayController.Instance.SetupAdController(new NoAdsController());
            }
        }

        [Fact]
        public void ASnapTrapResetsOnceAfterItsSnapAndThenRests()
        {
            // The single 8x8 frame has no texture and lasts 0.1 s; both animations share it and
            // play once.
            var frame = new AnimationFrame(new AnimationFrameSource(null, new Rectangle(0, 0, 8, 8)), TimeSpan.FromSeconds(0.1));
            var animations = new[] { GameEvent.SnapTrapped, GameEvent.Unsnap }.Select(kind =>
                new AnimationDefinition(new Cue(kind), Direction.None, AnimationBehavior.Once, AnimationUndoStateBehavior.Ignore, new[] { frame }));
            using var trap = new SnapTrap();
            using var actor = new SnapTrapActor(trap);
            actor.LoadFromDefinition(new VisualDefinition(animations, SortLayer.Middle));

            actor.Cue(new Cue(GameEvent.SnapTrapped), true);
            // Five updates of 0.1 s make 0.5 s, much longer than either one-frame animation, so
            // what is checked is the trap's state after both have had time to run.
            for (int i = 0; i < 5; i++)
            {
                actor.VisualManager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
            }
            // The trap ends on the unsnap animation, which is not started, so it does not play
            // again.
            Assert.Equal(GameEvent.Unsnap, actor.VisualManager.CurrentAnimation.Definition.Cue.Category);
            Assert.False(actor.VisualManager.CurrentAnimation.IsStarted);
        }

        [Fact]
        public void EachElementOfALevelGetsTheActorOfItsCategory()
        {
            // No game content is used; level 00 is replaced by five markers on row 5, at x 3, 4,
            // 6, 7 and 8.
            var loader = LevelTests.GroupZeroLoader(false);
            loader.Assets["Content/Levels/00.jig"] =
                "<MapData TilesetName='Field'>\n<Tiles/>\n<Elements>\n" +
                "<MapMarker Name='Wark' Kind='Veltatia' X='3' Y='5' Facing='East'/>\n" +
                "<MapMarker Name='Food' Kind='Food' X='4' Y='5'/>\n" +
                "<MapMarker Name='KeyBlock' Kind='RedKeyBlock' X='6' Y='5'/>\n" +
                "<MapMarker Name='Lock' Kind='BlueLock' X='7' Y='5'/>\n" +
                "<MapMarker Name='PowerButton' Kind='PowerButton' X='8' Y='5'/>\n" +
                "</Elements>\n</MapData>";
            var levels = new LevelGroupCollection(loader);
            var definition = new LevelRetriever(loader).LoadMapDataForPlayableLevel(levels.CurrentLevel);
            var level = new Level(definition, PlayerController.Instance, levels.CurrentLevel.PreferredCharacter, levels.CurrentLevel.LevelGoal);

            // Actors are keyed by marker name, so ToDictionary would throw if two markers shared a
            // name.
            var actors = level.LevelDefinedElements.ToDictionary(t => t.Key.Name, t => ActorFactory.CreateActor(t.Value, t.Key));

            Assert.IsType<VeltatiaActor>(actors["Wark"]);
            Assert.IsType<FoodActor>(actors["Food"]);
            Assert.IsType<KeyBlockActor>(actors["KeyBlock"]);
            Assert.IsType<LockActor>(actors["Lock"]);
            Assert.IsType<PowerButtonActor>(actors["PowerButton"]);
            // Actors are disposed before the level and the level groups they were made from.
            foreach (var actor in actors.Values)
            {
                actor.Dispose();
            }
            level.Dispose();
            levels.Dispose();
        }
    }
}
