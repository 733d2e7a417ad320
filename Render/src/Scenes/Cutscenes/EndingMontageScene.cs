/*
 * Plays the ending as a chain of seven scripted montages, each built from map data named
 * EndingMontage1 to EndingMontage7 and filled with actors whose moves are queued on
 * ElementCommanders registered with the Director. Start loads the content sets, builds the first
 * map and fades it in. Every map is built by LoadNextLevel, which swaps the LevelPainter and then
 * calls RunMontage to queue that montage's script. Each script starts a fade-out from a command
 * callback. OnTransitionEnded reacts to the finished fade-out: it loads the next montage, or after
 * the seventh requests the Ending scene, or requests the main menu when skipping. _montageCount is
 * the shared state that picks the map name and the script branch, and decides when the chain
 * stops.
 */
using System;
using System.Linq;
using GalraLin;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalteroAudio;
using Render.Actors;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using VisualCore;
using World;
using World.Elements;
using World.Elements.Blocks;
using World.Elements.Player;
using World.Maps;
using World.Scripting;

namespace Render.Scenes.Cutscenes
{
    /// <summary>
    /// Progress is driven only by queued actor commands and by transition callbacks. The scene
    /// advances when a fade-out it started has finished.
    /// </summary>
    public class EndingMontageScene : CutScene
    {
        #region Constants and Fields

        /// <summary>
        /// Shared loader for the montage content sets and each map's tileset. LoadNextLevel unloads
        /// the previous tileset and any "Flows" dictionaries before loading the next map.
        /// </summary>
        private ContentLoader    _contentLoader;
        /// <summary>
        /// Supplies each montage's map data by name through LoadMapDataForCutScene.
        /// </summary>
        private LevelRetriever   _levelRetriever;
        /// <summary>
        /// Number of the montage now showing, 1 to 7 once Start has run. LoadNextLevel increments
        /// it before use, so the first call loads EndingMontage1. OnTransitionEnded compares it
        /// with 7 to choose between another montage and the Ending scene.
        /// </summary>
        private int              _montageCount;

        #endregion

        #region Public Properties

        public override SceneType SceneType
        {
            get { return SceneType.EndingMontage; }
        }

        #endregion

        #region Construction

        public EndingMontageScene(LevelGroupCollection levelGroupCollection, ContentLoader contentLoader,
            LevelRetriever levelRetriever) {
            // Skipping is allowed only when the current level of the passed collection is already
            // Solved. The collection itself is not kept after construction.
            CanSkip                    = levelGroupCollection.CurrentLevel.LevelState == LevelState.Solved;
            // The scripts start a fade-out and still queue steps after it, as with Wimble's last
            // walk in montages 1 and 7. This flag lets the scene keep updating while the fade
            // runs.
            UpdateSceneWhenTransitioning = true;
            _contentLoader             = contentLoader;
            _levelRetriever            = levelRetriever;
        }

        #endregion

        #region Methods

        public override void Start() {
            // These five sets are loaded with the second argument true, unlike the per-map tileset
            // loaded with false in LoadNextLevel. LoadNextLevel never unloads them.
            _contentLoader.Load("Egg", true);
            _contentLoader.Load("WimbleWorry", true);
            _contentLoader.Load("Baby", true);
            _contentLoader.Load("TalteroNPCs", true);
            _contentLoader.Load("Ending", true);
            // LoadNextLevel creates the LevelPainter, so it must run before
            // TransitionInFromLastLevel reads the painter's BackgroundColor.
            LoadNextLevel();
            TransitionInFromLastLevel();
            base.Start();
            MusicCueRequest.Raise(MusicKind.FerventAction, false);
            MusicCueRequest.Raise(MusicKind.IndustrialFinale, false);
        }

        /// <summary>
        /// Fades the first montage in from white over two seconds. ClearColor is copied from the
        /// painter's background, which LoadNextLevel has just set to black.
        /// </summary>
        private void TransitionInFromLastLevel() {
            ClearColor = LevelPainter.BackgroundColor;
            var transition = new FadeTransition();
            StartTransition(transition, new TimeSpan(0, 0, 2), TransitionKind.In, Color.White);
        }

        /// <summary>
        /// One-second fade to black, triggered at the end of the scripts for montages 1 to 6. When
        /// it ends, OnTransitionEnded loads the next montage.
        /// </summary>
        private void TransitionToNextLevel() {
            var transition = new FadeTransition();
            StartTransition(transition, TimeSpan.FromSeconds(1), TransitionKind.Out, Color.Black);
        }

        /// <summary>
        /// Final fade-out: the music fades over three seconds while the picture fades to black over
        /// the same three seconds. When it ends _montageCount is 7, so OnTransitionEnded requests
        /// the Ending scene.
        /// </summary>
        private void TransitionToEnding() {
            MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(3));
            var transition = new FadeTransition();
            StartTransition(transition, new TimeSpan(0, 0, 3), TransitionKind.Out, Color.Black);
        }

        /// <summary>
        /// One-second fade-in from black for montages 2 to 7. OnTransitionEnded starts it just
        /// before the next map is loaded.
        /// </summary>
        private void TransitionInFromLastMontage() {
            var transition = new FadeTransition();
            StartTransition(transition, new TimeSpan(0, 0, 1), TransitionKind.In, Color.Black);
        }

        protected override void OnTransitionEnded(Transition oldTransition) {
            base.OnTransitionEnded(oldTransition);
            // Only fade-outs are handled. A finished fade-in needs no action, because each
            // montage's script was already queued by LoadNextLevel.
            switch (oldTransition.Kind) {
                case TransitionKind.Out:
                    // A skip leaves for the main menu at the end of any fade-out, so neither the
                    // next montage nor the Ending scene is requested.
                    if (IsSkipping) {
                        RequestNewScene(SceneType.MainMenu);
                        return;
                    }

                    // Counts 1 to 6 load another montage. For example, after montage 6 fades out
                    // the count is 6, so montage 7 is loaded; at 7 the Ending scene follows. The
                    // fade-in starts first, and LoadNextLevel then swaps the painter beneath it.
                    if (_montageCount < 7) {
                        TransitionInFromLastMontage();
                        LoadNextLevel();
                    }
                    else {
                        RequestNewScene(SceneType.Ending);
                    }
                    break;
            }
        }

        private void LoadNextLevel() {
            // Incremented first, so the map name and the RunMontage branch both use the new
            // number.
            _montageCount++;
            // Clears the previous montage's commanders from the Director before RunMontage adds
            // this montage's ones.
            Director.Clear();
            // The painter is created at the end of each call, so from the second call on it holds
            // the previous montage's map. Its tileset, and every loaded dictionary whose name
            // contains "Flows", are unloaded before the next map loads.
            if (LevelPainter != null) {
                _contentLoader.Unload(LevelPainter.Level.LevelDefinition.MapData.TilesetName);
                // ToList fixes the list of matching names before the loop, so the loop unloads
                // from a settled list rather than from a lazy query.
                var flowsCollections = _contentLoader.ContentLibrary.GetDictionaryNames().Where(t => t.Contains("Flows")).ToList();
                for (int i = 0; i < flowsCollections.Count; i++) _contentLoader.Unload(flowsCollections[i]);
            }
            // The map name is "EndingMontage" plus the count, e.g. EndingMontage3 on the third
            // call. The level uses the shared PlayerController instance, Wimble as character and
            // no goal.
            Level level = new Level(_levelRetriever.LoadMapDataForCutScene("EndingMontage" + _montageCount), PlayerController.Instance, PreferredCharacter.Wimble, LevelGoal.None);
            _contentLoader.Load(level.LevelDefinition.MapData.TilesetName, false);
            // Recompile runs after the new tileset is loaded and before the new painter is built
            // from this loader.
            _contentLoader.Recompile();
            // The presenter is detached before the old painter is prepared for disposal and
            // disposed. It is reattached only once the new painter is initialized and configured.
            LevelPresenter.LevelPainter = null;
            LevelPainter?.PrepareForDisposal();
            LevelPainter?.Dispose();
            LevelPainter = new LevelPainter(_contentLoader, level, true);
            LevelPainter.Initialize();
            // Black background; TransitionInFromLastLevel copies this into ClearColor for the
            // first montage.
            LevelPainter.BackgroundColor = Color.Black;
            // Sounds from the map's paintables stay suppressed for the whole montage.
            LevelPainter.PaintableCollection.SuppressSoundsForAll = true;
            LevelPresenter.LevelPainter = LevelPainter;
            // Layout is arranged with the new painter attached, then RunMontage queues the script
            // on the freshly cleared Director.
            global::Layout.LayoutManager.Arrange();
            RunMontage();
        }

        /// <summary>
        /// Queues the script picked by _montageCount. Each branch places actors with
        /// CreateActor(kind, column, row, facing) or the helpers below and registers their
        /// commanders. Somewhere in its timeline each branch calls TransitionToNextLevel, or
        /// TransitionToEnding in montage 7. CreateTaltero takes the row before the column.
        /// </summary>
        private void RunMontage() {
            if (_montageCount == 1) {
                // Montage 1: three guards run off at staggered times, and the turrets enter at 7
                // s; their script calls PorblesEmerge. Wimble's entrance at 19.5 s ends the
                // montage.
                GuardFlee(3, TimeSpan.FromSeconds(4.0));
                GuardFlee(5, TimeSpan.FromSeconds(3.0));
                GuardFlee(6, TimeSpan.FromSeconds(3.4));
                Turrets(TimeSpan.FromSeconds(7.0));
                WimbleEmerge(TimeSpan.FromSeconds(19.5));
            }
            if (_montageCount == 2) {
                // Montage 2 ends through ShowWimble, whose Wimble starts the fade on reaching
                // column -1. Talteros and baby lines stream past on rows 3, 5 and 6 meanwhile.
                ShowWimble(5, TimeSpan.FromSeconds(0));
                ShowTaltero("Purple", 3, TimeSpan.FromSeconds(1));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(1.5));
                ShowTaltero("Gray", 3, TimeSpan.FromSeconds(2.3));
                ShowTaltero("Red", 5, TimeSpan.FromSeconds(2.0));
                ShowTaltero("Teal", 6, TimeSpan.FromSeconds(2.9));
                BabyLine(5, TimeSpan.FromSeconds(3));
                BabyLine(3, TimeSpan.FromSeconds(4));
                // The callback runs after the 6 s wait. It puts an egg at column 13, directly in
                // front of this taltero at column 14, in the path of its walk off.
                ShowTaltero("Gray", 3,  TimeSpan.FromSeconds(6.0), () => ShowEgg(3));
                ShowTaltero("Purple", 6, TimeSpan.FromSeconds(6.5));
                ShowTaltero("Green", 5, TimeSpan.FromSeconds(7.0));
                ShowTaltero("Gray", 3, TimeSpan.FromSeconds(7.3));
            }
            if (_montageCount == 3) {
                // Montage 3 is built around the first StoneBlock east of column 4; First throws if
                // the map has none. The positions below are offsets from the block's tile.
                StoneBlock block = (StoneBlock)LevelPainter.Level.Elements.First(t => t.Category == GameObjectKind.StoneBlock && t.MapLocation.X > 4);
                ElementCommander blockCommander = new ElementCommander(block);
                Director.AddCommander(blockCommander);
                // Row comes before column here, so Green stands two rows above and three columns
                // left of the block.
                CreateTaltero("Green", block.MapLocation.Y - 2, block.MapLocation.X - 3);
                CreateTaltero("Purple", block.MapLocation.Y - 1, block.MapLocation.X - 2);
                CreateTaltero("Red", block.MapLocation.Y + 2, block.MapLocation.X - 1);
                // Wimble starts one column east of the block, facing it.
                var wimbleActor = CreateActor("Wimble", block.MapLocation.X + 1, block.MapLocation.Y, Direction.West);
                var wimble = wimbleActor.Element;
                ElementCommander wimbleCommander = new ElementCommander(wimble);
                Director.AddCommander(wimbleCommander);
                // Five times Wimble walks west while the block's commander moves the block west,
                // so Wimble appears to push it five tiles.
                for (int i = 0; i < 5; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                    blockCommander.Move(Direction.West);
                }
                // These rows read block.MapLocation.Y now, while the commands are only being
                // queued. The egg lambda below reads it again when it runs.
                ShowTaltero("Red", block.MapLocation.Y, TimeSpan.FromSeconds(2));
                ShowTaltero("Teal", block.MapLocation.Y, TimeSpan.FromSeconds(2.5));
                BabyLine(block.MapLocation.Y, TimeSpan.FromSeconds(3.5));
                BabyLine(block.MapLocation.Y, TimeSpan.FromSeconds(5.0));
                ShowTaltero("Gray", block.MapLocation.Y,  TimeSpan.FromSeconds(7.0), () => ShowEgg(block.MapLocation.Y));
                // After the pushes Wimble steps north and turns east, and the fade-out starts 4 s
                // later.
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.WalkMove));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Move));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Wait(TimeSpan.FromSeconds(4.0), TransitionToNextLevel);
            }
            if (_montageCount == 4) {
                // Montage 4 opens with a stream of talteros, with eggs on rows 3 and 6.
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(0));
                ShowTaltero("Purple", 3, TimeSpan.FromSeconds(1));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(2));
                ShowTaltero("Gray", 3, TimeSpan.FromSeconds(3), () => ShowEgg(3));
                BabyLine(3, TimeSpan.FromSeconds(5));
                ShowTaltero("Gray", 3, TimeSpan.FromSeconds(7.0));
                ShowTaltero("Purple", 6, TimeSpan.FromSeconds(7.4));
                ShowTaltero("Green", 3, TimeSpan.FromSeconds(9));
                ShowTaltero("Gray", 3, TimeSpan.FromSeconds(11));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(12), () => ShowEgg(6));
                // Wimble starts at column 10, row 5. The Teal taltero, two columns east in the
                // same row, walks behind it step for step.
                var wimbleActor = CreateActor("Wimble", 10, 5, Direction.West);
                var wimble = wimbleActor.Element;
                ElementCommander wimbleCommander = new ElementCommander(wimble);
                Director.AddCommander(wimbleCommander);
                var fallingTaltero = CreateTaltero("Teal", wimble.MapLocation.Y, wimble.MapLocation.X + 2);
                for (int i = 0; i < 5; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                    fallingTaltero.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                    fallingTaltero.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                }
                // Wimble takes a sixth step while the taltero idles. It then falls facing east
                // and, after 2.5 s, walks four steps back east toward the taltero.
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                fallingTaltero.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Idle));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Fall));
                wimbleCommander.Wait(TimeSpan.FromSeconds(2.5));
                for (int i = 0; i < 4; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
                }
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                // This last Move's callback makes the taltero hop. It gets hop momentum, and its
                // fall, move, half-second wait and exit are appended to its queue at that moment,
                // after the Idle queued earlier.
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move, () => {
                    ((Actor)fallingTaltero.Element.VisualData).Momentum = RenderUtilities.HopMomentum;
                    fallingTaltero.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Fall));
                    fallingTaltero.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                    fallingTaltero.Wait(TimeSpan.FromSeconds(0.5));
                    MoveTalteroOffScreen(fallingTaltero);
                }));
                // The fade-out starts 3 s after Wimble's last move, and the exit walk queued next
                // keeps Wimble moving during it.
                wimbleCommander.Wait(TimeSpan.FromSeconds(3.0), TransitionToNextLevel);
                MoveTalteroOffScreen(wimbleCommander);
            }
            if (_montageCount == 5) {
                // Montage 5: Wimble stays at column 6, row 2 and only turns, with three facing
                // changes of 4 s each and then a 4 s wait before the fade-out. If those spans are
                // waits before each command, that is 16 s, filled by talteros and babies on rows 5
                // and 6.
                var wimbleActor = CreateActor("Wimble", 6, 2, Direction.East);
                var wimble = wimbleActor.Element;
                ElementCommander wimbleCommander = new ElementCommander(wimble);
                Director.AddCommander(wimbleCommander);
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(4.0), Direction.South, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(4.0), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(4.0), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Wait(TimeSpan.FromSeconds(4.0), TransitionToNextLevel);
                ShowTaltero("Green", 5, TimeSpan.FromSeconds(0.5));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(1.0));
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(4), () => ShowEgg(6));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(5.5), () => ShowEgg(5));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(6.8), () => ShowEgg(6));
                ShowTaltero("Gray", 5, TimeSpan.FromSeconds(7.5), () => ShowEgg(5));
                BabyLine(6, TimeSpan.FromSeconds(8.5));
                BabyLine(5, TimeSpan.FromSeconds(9.8));
                BabyLine(6, TimeSpan.FromSeconds(10.0));
                BabyLine(5, TimeSpan.FromSeconds(12.0));
                ShowTaltero("Green", 6, TimeSpan.FromSeconds(13));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(13.5));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(14.8));
                ShowTaltero("Red", 5, TimeSpan.FromSeconds(15.5));
            }
            if (_montageCount == 6) {
                // Montage 6: Wimble starts at column 2, row 4. It looks around, walks four steps
                // east, looks around, walks four more, looks around again, and starts the fade-out
                // after 2 s.
                var wimbleActor = CreateActor("Wimble", 2, 4, Direction.East);
                var wimble = wimbleActor.Element;
                ElementCommander wimbleCommander = new ElementCommander(wimble);
                Director.AddCommander(wimbleCommander);
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2.0), Direction.South, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.East, CommandKind.ChangeFacing));
                for (int i = 0; i < 4; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
                }
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.South, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2.0), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.West, CommandKind.ChangeFacing));
                for (int i = 0; i < 4; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
                }
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.South, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2.0), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.East, CommandKind.ChangeFacing));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.0), Direction.West, CommandKind.ChangeFacing));
                wimbleCommander.Wait(TimeSpan.FromSeconds(2.0), TransitionToNextLevel);
                // These five talteros are placed at fixed columns across rows 3 to 6 (row first,
                // then column) and leave at once. The timed stream of talteros, eggs and babies
                // follows them.
                var talteroGreenCommander = CreateTaltero("Green", 6, 3);
                var talteroTealCommander = CreateTaltero("Teal", 3, 4);
                var talteroPinkCommander = CreateTaltero("Pink", 5, 7);
                var talteroPurpleCommander = CreateTaltero("Purple", 3, 9);
                var talteroGrayCommander = CreateTaltero("Gray", 6, 11);
                MoveTalteroOffScreen(talteroGreenCommander);
                MoveTalteroOffScreen(talteroTealCommander);
                MoveTalteroOffScreen(talteroPinkCommander);
                MoveTalteroOffScreen(talteroPurpleCommander);
                MoveTalteroOffScreen(talteroGrayCommander);
                ShowTaltero("Red", 5, TimeSpan.FromSeconds(0));
                ShowTaltero("Teal", 3, TimeSpan.FromSeconds(1));
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(2), () => ShowEgg(6));
                ShowTaltero("Yellow", 3, TimeSpan.FromSeconds(3.8), () => ShowEgg(3));
                ShowTaltero("Gray", 5, TimeSpan.FromSeconds(4.5), () => ShowEgg(5));
                BabyLine(6, TimeSpan.FromSeconds(5.5));
                BabyLine(5, TimeSpan.FromSeconds(6.8));
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(7.0), () => ShowEgg(6));
                ShowTaltero("Yellow", 3, TimeSpan.FromSeconds(7.8));
                ShowTaltero("Green", 6, TimeSpan.FromSeconds(8.5));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(9.0));
                ShowTaltero("Pink", 3, TimeSpan.FromSeconds(9.5));
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(10.2));
                ShowTaltero("Gray", 5, TimeSpan.FromSeconds(11));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(11.5));
                ShowTaltero("Pink", 3, TimeSpan.FromSeconds(12));
                ShowTaltero("Red", 5, TimeSpan.FromSeconds(12.5));
                ShowTaltero("Green", 6, TimeSpan.FromSeconds(13.0));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(13.5));
                ShowTaltero("Yellow", 3, TimeSpan.FromSeconds(14.8));
                ShowTaltero("Red", 5, TimeSpan.FromSeconds(15.5));
                ShowTaltero("Red", 3, TimeSpan.FromSeconds(16.0));
                BabyLine(6, TimeSpan.FromSeconds(16.3));
                ShowTaltero("Red", 6, TimeSpan.FromSeconds(17.5), () => ShowEgg(6));
                ShowTaltero("Yellow", 3, TimeSpan.FromSeconds(18.8), () => ShowEgg(3));
                ShowTaltero("Gray", 5, TimeSpan.FromSeconds(19.5), () => ShowEgg(5));
                BabyLine(6, TimeSpan.FromSeconds(20.5));
                ShowTaltero("Green", 3, TimeSpan.FromSeconds(21.0));
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(21.5));
                ShowTaltero("Yellow", 6, TimeSpan.FromSeconds(22.0));
                ShowTaltero("Pink", 3, TimeSpan.FromSeconds(23.0));
            }
            if (_montageCount == 7) {
                // Montage 7: Wimble waits 12 s at column 6, row 4 and takes two steps west. It
                // then starts the final fade with a zero wait, and its last eight steps are queued
                // after the fade begins.
                var wimbleActor = CreateActor("Wimble", 6, 4, Direction.East);
                var wimble = wimbleActor.Element;
                ElementCommander wimbleCommander = new ElementCommander(wimble);
                Director.AddCommander(wimbleCommander);
                wimbleCommander.Wait(TimeSpan.FromSeconds(12.0));
                for (int i = 0; i < 2; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                }
                wimbleCommander.Wait(TimeSpan.FromSeconds(0.0), TransitionToEnding);
                for (int i = 0; i < 8; i ++) {
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                    wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                }
                // Same opening exit as montage 6, but Yellow stands at column 7 and Pink at column
                // 9.
                var talteroGreenCommander = CreateTaltero("Green", 6, 3);
                var talteroTealCommander = CreateTaltero("Teal", 3, 4);
                var talteroYellowCommander = CreateTaltero("Yellow", 5, 7);
                var talteroPinkCommander = CreateTaltero("Pink", 3, 9);
                var talteroGrayCommander = CreateTaltero("Gray", 6, 11);
                MoveTalteroOffScreen(talteroGreenCommander);
                MoveTalteroOffScreen(talteroTealCommander);
                MoveTalteroOffScreen(talteroYellowCommander);
                MoveTalteroOffScreen(talteroPinkCommander);
                MoveTalteroOffScreen(talteroGrayCommander);
                ShowTaltero("Purple", 5, TimeSpan.FromSeconds(0));
                ShowTaltero("Green", 3, TimeSpan.FromSeconds(1));
                ShowTaltero("Pink", 6, TimeSpan.FromSeconds(1.5));
            }
        }

        /// <summary>
        /// A guard starts at column 13 with the fast move time. It makes one Move after waitTime
        /// and 13 more with no delay, 14 moves west in all, e.g. from column 13 to column -1 if
        /// each move is one tile.
        /// </summary>
        private void GuardFlee(int yPosition, TimeSpan waitTime) {
            var guardActor = CreateActor("Guard", 13, yPosition, Direction.West, null);
            guardActor.Element.MoveTime = GlobalTimeSpans.FastMoveTime;
            var guardCommander = new ElementCommander(guardActor.Element);
            Director.AddCommander(guardCommander);
            guardCommander.Add(new ScriptedCommand(waitTime, Direction.West, CommandKind.Move));
            for (int i = 0; i < 13; i ++) guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.West, CommandKind.Move));
        }

        /// <summary>
        /// Two turrets start at column 13, rows 3 and 6, and the bottom one starts 0.1 s after the
        /// top. Each walks five tiles west; then the top turns north, the bottom turns south, and
        /// both attack facing east.
        /// </summary>
        private void Turrets(TimeSpan waitTime) {
            var turretActorTop = CreateTurret(13, 3, Direction.West);
            var turretCommanderTop = new ElementCommander(turretActorTop.Element);
            Director.AddCommander(turretCommanderTop);
            var turretActorBottom = CreateTurret(13, 6, Direction.West);
            var turretCommanderBottom = new ElementCommander(turretActorBottom.Element);
            Director.AddCommander(turretCommanderBottom);
            turretCommanderTop.Add(new ScriptedCommand(waitTime, Direction.West, CommandKind.Move));
            turretCommanderBottom.Add(new ScriptedCommand(waitTime + TimeSpan.FromSeconds(0.1), Direction.West, CommandKind.Move));
            for (int i = 0; i < 5; i++) {
                turretCommanderTop.Walk(Direction.West);
                turretCommanderBottom.Walk(Direction.West);
            }
            turretCommanderTop.Walk(Direction.North);
            turretCommanderBottom.Walk(Direction.South);
            turretCommanderTop.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Attack));
            turretCommanderBottom.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Attack));
            // A zero wait with a callback: when the top turret reaches this point, PorblesEmerge
            // starts the creature wave. That wave therefore follows the top turret's timeline, not
            // the montage start.
            turretCommanderTop.Wait(TimeSpan.FromSeconds(0), PorblesEmerge);
            // The cues then alternate. Both turrets activate after 2 s, the top deactivates after
            // 8 s and the bottom after 9 s, and the top activates again 3 s later.
            turretCommanderTop.Wait(TimeSpan.FromSeconds(2), () => turretActorTop.Cue(new Cue(GameEvent.Activated), true));
            turretCommanderBottom.Wait(TimeSpan.FromSeconds(2), () => turretActorBottom.Cue(new Cue(GameEvent.Activated), true));
            turretCommanderTop.Wait(TimeSpan.FromSeconds(8), () => turretActorTop.Cue(new Cue(GameEvent.Deactivated), true));
            turretCommanderBottom.Wait(TimeSpan.FromSeconds(9), () => turretActorBottom.Cue(new Cue(GameEvent.Deactivated), true));
            turretCommanderTop.Wait(TimeSpan.FromSeconds(3), () => turretActorTop.Cue(new Cue(GameEvent.Activated), true));
        }

        /// <summary>
        /// The default column 14 spawns the creature one tile further right than the other actors,
        /// which start at 13. The actor's kind and its second name argument are both the colour
        /// plus "TalteroNPC".
        /// </summary>
        private ElementCommander CreateTaltero(string color, int yPosition, int xPosition = 14) {
            // The commander is registered with the Director before it is returned, so callers only
            // need to queue commands on it.
            var talteroNPCActor = CreateActor(color + "TalteroNPC", xPosition, yPosition, Direction.West, color + "TalteroNPC");
            var talteroNPCCommander = new ElementCommander(talteroNPCActor.Element);
            Director.AddCommander(talteroNPCCommander);
            return talteroNPCCommander;
        }

        private ElementCommander CreateBaby(string color, int yPosition) {
            // Babies always start at column 13 facing west, and their kind is the colour plus
            // "Baby".
            var babyActor = CreateActor(color + "Baby", 13, yPosition, Direction.West);
            var babyCommander = new ElementCommander(babyActor.Element);
            Director.AddCommander(babyCommander);
            return babyCommander;
        }

        /// <summary>
        /// Wimble waits timeSpan at column 13, row 5, walks six steps west, turns east after 1 s
        /// and waits 3 s. It then takes one more step west and starts the fade-out, while 13
        /// further queued steps keep it walking.
        /// </summary>
        private void WimbleEmerge(TimeSpan timeSpan) {
            var wimbleActor = CreateActor("Wimble", 13, 5, Direction.West);
            var wimble = wimbleActor.Element;
            ElementCommander wimbleCommander = new ElementCommander(wimble);
            Director.AddCommander(wimbleCommander);
            wimbleCommander.Wait(timeSpan);
            for (int i = 0; i < 6; i ++) {
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }
            wimbleCommander.Wait(TimeSpan.FromSeconds(0.0));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.ChangeFacing));
            wimbleCommander.Wait(TimeSpan.FromSeconds(3));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            wimbleCommander.Wait(TimeSpan.Zero, TransitionToNextLevel);
            for (int i = 0; i < 13; i ++) {
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }
        }

        /// <summary>
        /// Three talteros enter from column 13 on rows 5, 3 and 6, take two, one and one steps in,
        /// pause and leave. The timed stream that follows uses rows 1, 3 and 8.
        /// </summary>
        private void PorblesEmerge() {
            var talteroNPCRedCommander = CreateTaltero("Red", 5, 13);
            talteroNPCRedCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
            talteroNPCRedCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            talteroNPCRedCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
            talteroNPCRedCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            // When the 3 s wait ends, the callback calls BabyLine with zero delay, so the babies
            // enter on Red's row right after that pause.
            talteroNPCRedCommander.Wait(TimeSpan.FromSeconds(3), () => BabyLine(5, TimeSpan.FromSeconds(0)));
            MoveTalteroOffScreen(talteroNPCRedCommander);
            var talteroNPCTealCommander = CreateTaltero("Teal", 3, 13);
            talteroNPCTealCommander.Wait(TimeSpan.FromSeconds(1));
            talteroNPCTealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
            talteroNPCTealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            talteroNPCTealCommander.Wait(TimeSpan.FromSeconds(3.5));
            MoveTalteroOffScreen(talteroNPCTealCommander);
            var talteroNPCPinkCommander = CreateTaltero("Pink", 6, 13);
            talteroNPCPinkCommander.Wait(TimeSpan.FromSeconds(1.5));
            talteroNPCPinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
            talteroNPCPinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            talteroNPCPinkCommander.Wait(TimeSpan.FromSeconds(3.8));
            MoveTalteroOffScreen(talteroNPCPinkCommander);
            ShowTaltero("Purple", 1, TimeSpan.FromSeconds(6));
            BabyLine(1, TimeSpan.FromSeconds(7.1));
            ShowTaltero("Yellow", 8, TimeSpan.FromSeconds(8), () => ShowEgg(8));
            ShowTaltero("Gray", 3, TimeSpan.FromSeconds(9));
            ShowTaltero("Red", 1, TimeSpan.FromSeconds(11));
            ShowTaltero("Teal", 8, TimeSpan.FromSeconds(13));
            BabyLine(8, TimeSpan.FromSeconds(14));
            ShowTaltero("Gray", 3, TimeSpan.FromSeconds(14.5), () => ShowEgg(3));
            ShowTaltero("Purple", 1, TimeSpan.FromSeconds(15));
            ShowTaltero("Green", 8, TimeSpan.FromSeconds(16));
            ShowTaltero("Gray", 3, TimeSpan.FromSeconds(17));
        }

        /// <summary>
        /// An egg appears at column 13 with no facing, marked pushable, then makes 18 moves west
        /// with no delay. When called from a ShowTaltero callback, the taltero stands at column 14
        /// in the same row, so the egg starts one tile ahead of it.
        /// </summary>
        private void ShowEgg(int yPosition) {
            var eggActor = CreateActor("Egg", 13, yPosition, Direction.None);
            eggActor.Element.IsPushable = true;
            var eggCommander = new ElementCommander(eggActor.Element);
            Director.AddCommander(eggCommander);
            for (int i = 0; i < 18; i ++) eggCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
        }

        /// <summary>
        /// Talteros enter at the default column 14, wait timeSpan and run the given action, then
        /// walk 18 steps west, e.g. from column 14 to -4 if each step is one tile.
        /// </summary>
        private void ShowTaltero(string color, int yPosition, TimeSpan timeSpan, Action action = null) {
            var talteroNPCCommander = CreateTaltero(color, yPosition);
            talteroNPCCommander.Wait(timeSpan, action);
            MoveTalteroOffScreen(talteroNPCCommander);
        }

        /// <summary>
        /// Wimble enters at column 13, row 5 and walks 18 steps west. After each Move the callback
        /// checks for column -1 and then starts the fade-out; from column 13 that is the 14th move,
        /// if each step is one tile.
        /// </summary>
        private void ShowWimble(int yPosition, TimeSpan timeSpan) {
            var wimbleActor = CreateActor("Wimble", 13, 5, Direction.West);
            var wimble = wimbleActor.Element;
            ElementCommander wimbleCommander = new ElementCommander(wimble);
            Director.AddCommander(wimbleCommander);
            for (int i = 0; i < 18; i ++) {
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove));
                wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move, () => {
                    if (wimbleActor.Element.MapLocation.X == -1) TransitionToNextLevel();
                }));
            }
        }

        /// <summary>
        /// Green, Yellow and Pink babies all start at column 13 in the same row and leave 0, 0.5
        /// and 1 s after timeSpan, so they cross as a spaced line.
        /// </summary>
        private void BabyLine(int yPosition, TimeSpan timeSpan) {
            var babyCommanderGreen = CreateBaby("Green", yPosition);
            babyCommanderGreen.Wait(timeSpan + TimeSpan.FromSeconds(0.0));
            MoveTalteroOffScreen(babyCommanderGreen);
            var babyCommanderYellow = CreateBaby("Yellow", yPosition);
            babyCommanderYellow.Wait(timeSpan + TimeSpan.FromSeconds(0.5));
            MoveTalteroOffScreen(babyCommanderYellow);
            var babyCommanderPink = CreateBaby("Pink", yPosition);
            babyCommanderPink.Wait(timeSpan + TimeSpan.FromSeconds(1));
            MoveTalteroOffScreen(babyCommanderPink);
        }

        /// <summary>
        /// Queues 18 walk-and-move pairs heading west, and is also used for babies and for Wimble
        /// in montage 4. Each WalkMove callback reads the element's location when it runs and calls
        /// Push on the tile one column west of it, passing the element and west.
        /// </summary>
        private void MoveTalteroOffScreen(ElementCommander elementCommander) {
            for (int i = 0; i < 18; i ++) {
                elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WalkMove,
                   () => elementCommander.Element.Level.GetTile(new Point(elementCommander.Element.MapLocation.X - 1, elementCommander.Element.MapLocation.Y)).Push(elementCommander.Element, Direction.West)));
                elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }
        }

        #endregion
    }
}
