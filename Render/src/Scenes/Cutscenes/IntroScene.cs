/*
 * Plays a scripted intro cutscene over a loaded level and then hands off to the next scene. Start
 * fades in from black, starts the intro music and queues the first commands for five NPCs. From
 * there the story moves on through callbacks attached to commands, so one actor reaching a step
 * starts another actor's script: green starts pink, pink starts Wimble, and the idle after gray's
 * forty moves starts the guard captain. Actors are found by their Name text in the level's
 * paintable collection, and their commanders are found again through the Director, so each lookup
 * needs that actor and its commander to exist already. The chain ends when Wimble's run west calls
 * TransitionOut, and OnTransitionEnded then picks the level or the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Render.Actors;
using Render.Scenes.Transitions;
using World.Elements;
using World.Elements.Enemies;
using World.Maps;
using GalraLin;
using GalraLin.Kinds;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using Point = Microsoft.Xna.Framework.Point;
using World.Elements.Obstacles;
using TalteroAudio;
using VisualCore;
using VisualCore.Events;
using World.Scripting;
using Render.Scenes.LevelSelection;

namespace Render.Scenes.Cutscenes
{
    /// <summary>
    /// Some actors come from the level data and the rest are created during play with CreateActor.
    /// The created ones start at column -1 on the left or at column SizeX on the right, and
    /// commanders then walk them into place.
    /// </summary>
    public class IntroScene : CutScene
    {
        //General
        private LevelGroupCollection _levelGroupCollection;

        //Actors
        private Actor _wark;
        /// <summary>
        /// Wimble is parked at column -1 by the constructor and first gets a commander in
        /// WimbleStart. BobosFlee and WarkAndWimbleComeOut add to that same commander through
        /// Director.FindCommander.
        /// </summary>
        private Actor _wimble;
        /// <summary>
        /// Set only in GaurdCaptainStart and read by GuardCaptainAdvance, so it is null until the
        /// guard captain has been created.
        /// </summary>
        private Actor _guardCaptain;
        /// <summary>
        /// Set in TurretOneStart and TurretTwoStart. The dry-fire callbacks that read them are
        /// attached only to that turret's own walks, which are queued after the field is assigned.
        /// </summary>
        private LaserTurretActor _turret1, _turret2;
        /// <summary>
        /// Each dozer subscribes Element_MovingFinished when it is created. Dispose unsubscribes
        /// through these references and skips any dozer that is still null.
        /// </summary>
        private Actor _dozer1, _dozer2;
        /// <summary>
        /// Paintables whose names contain Flowers or are exactly Nest, collected when dozer one
        /// starts. Element_MovingFinished expires the ones on the tile a dozer has just reached.
        /// The field is null until DozerOneStart runs.
        /// </summary>
        private List<PaintableObject> _flowers;

        public override SceneType SceneType
        {
            get { return SceneType.Intro; }
        }

        /// <summary>
        /// Prepares the board before Start: it keeps the collection for the end-of-scene choice,
        /// adds a cracked egg on the nest, parks Wimble at column -1 and makes Wark unpushable.
        /// First throws if the level has no paintable named Wimble or Wark, and the cast needs each
        /// to be an Actor.
        /// </summary>
        public IntroScene(LevelGroupCollection levelGroupCollection, ContentLoader contentLoader, Level level)
            : base(contentLoader, level)
        {
            _levelGroupCollection = levelGroupCollection;

            //Create the "cracked" egg
            var nest = LevelPainter.PaintableCollection.Find<NestActor>();
            // The egg shares the nest's tile, and its SortModifier of -2 sets its sort offset
            // apart from the nest there. DozerOneStart, DozerTwoStart, TreeCrush and EggPushAway
            // all find it later by the name Egg.
            var crackedEgg = CreateActor("Egg", nest.Element.MapLocation.X, nest.Element.MapLocation.Y, Direction.None, "Egg", false);
            crackedEgg.SortModifier = -2;
            
            // Where(...).First() throws InvalidOperationException when nothing matches, so the
            // level data must contain a paintable with this exact name.
            this._wimble = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Wimble").First();

            // Wimble keeps its row and only its column changes to -1, so the nine east moves
            // queued in WimbleStart bring it in along that same row.
            var offScreenLocation = new Point(-1, _wimble.Element.MapLocation.Y);
            _wimble.Element.MoveLocation(offScreenLocation, offScreenLocation, MovementType.Scripted);

            this._wark = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Wark").First();
            // Wark is made unpushable before any script runs. Red and teal, in contrast, are made
            // pushable only at the moment they are electrocuted.
            _wark.Element.IsPushable = false;
        }

        public override void Start()
        {
            // base.Start runs before the fade and the music requests, and those come before any
            // actor script is queued.
            base.Start();
            StartIntroTransition();
            MusicCueRequest.Raise(MusicKind.Intro);
            // Sets the music volume multiplier to 1.0, which leaves the intro music unscaled.
            MusicVolumeMultiplierChangeRequest.Raise(1.0f);

            // Only five scripts start here. Pink, Wimble, Wark, the guards, the turrets and the
            // dozers are all started later by callbacks. Green's first east move is the only
            // caller of PinkVeltatiaStart, and BobosFlee later needs pink's commander.
            GreenVeltatiaStart();
            // Red is created four columns east of Wark, so this step depends on the constructor
            // having found Wark.
            RedVeltatiaStart();
            // Gray's forty back-and-forth moves act as the timer for the second half of the scene,
            // because GaurdCaptainStart is attached to the idle that follows them.
            GrayVeltatiaStart();
            YellowVeltatiaStart();
            // Teal is placed relative to Wark, so RedVeltatiaStart and TealVeltatiaStart both rely on
            // Wark's position from the constructor.
            TealVeltatiaStart();
        }

        /// <summary>
        /// ClearColor stays at the level's background color for the whole scene. OnTransitionEnded
        /// switches it to black only when the closing fade ends.
        /// </summary>
        private void StartIntroTransition()
        {
            ClearColor = LevelPainter.BackgroundColor;
            FadeTransition transition = new FadeTransition();
            // A two-second FadeTransition of kind In that uses Color.Black. When it ends,
            // OnTransitionEnded sees kind In and only calls the base.
            StartTransition(transition, new TimeSpan(0, 0, 2), TransitionKind.In, Color.Black);
        }

        /// <summary>
        /// Decides where the scene goes once the closing fade of TransitionOut has ended, at the end
        /// of the script or on a skip.
        /// </summary>
        protected override void OnTransitionEnded(Transition oldTransition)
        {
            // Only the closing fade leads to a new scene. The opening fade from
            // StartIntroTransition has kind In and goes straight to the base call.
            if (oldTransition.Kind == TransitionKind.Out)
            {
                ClearColor = Color.Black;
                MusicCueRequest.Raise(MusicKind.Menu);
                // ForceShowIntro is read and then cleared, so a forced intro leads into a level
                // only once. For example, true on entry requests SceneType.Level and leaves the
                // flag false, while false requests MainMenu and leaves the flag unchanged.
                if (_levelGroupCollection.ForceShowIntro)
                {
                    RequestNewScene(SceneType.Level);
                    _levelGroupCollection.ForceShowIntro = false;
                }
                else
                {
                    RequestNewScene(SceneType.MainMenu);
                }
            }
            // The base call runs for both transition kinds, and for Out it comes after the scene
            // request.
            base.OnTransitionEnded(oldTransition);
        }

        /// <summary>
        /// Started by the Wait command in pink's script, once pink has begun eating. Wimble takes
        /// nine east steps in from column -1, then two south and one west, and finally turns
        /// horrified and starts pacing.
        /// </summary>
        private void WimbleStart()
        {
            // This is the commander that BobosFlee and WarkAndWimbleComeOut find through
            // Director.FindCommander, so it has to be registered here before either of them runs.
            var wimbleCommander = new ElementCommander(this._wimble.Element);
            this.Director.AddCommander(wimbleCommander);
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            // The fourth east step carries WarkStart, so Wark gets its commander and looks west
            // while Wimble is still walking in.
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, WarkStart));
            // Only the first and fifth steps carry a TimeSpan of one second; the other moves use
            // TimeSpan.Zero.
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.South, CommandKind.Move));
            // The second south step calls WarkLookAtWimble, which finds the commander that
            // WarkStart registered on the fourth east step.
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.South, CommandKind.Move, WarkLookAtWimble));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Horrified));
            // StartPacing is the last command queued for Wimble here. BobosFlee and
            // WarkAndWimbleComeOut later add more to this same commander.
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.StartPacing));
        }

        /// <summary>
        /// Registers Wark's only commander. WarkLookAtWimble, BobosFlee and WarkAndWimbleComeOut
        /// all add to it through FindCommander, and each of them is reached only after this
        /// callback in the chain.
        /// </summary>
        private void WarkStart()
        {
            var warkCommander = new ElementCommander(this._wark.Element);
            this.Director.AddCommander(warkCommander);
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Look));
        }

        private void TealVeltatiaStart()
        {
            // Teal is placed two columns east and two rows south of Wark. For example, Wark at
            // (10, 5) gives teal at (12, 7), facing east with one west move queued. GuardTwoStart
            // later spawns its guard on teal's row.
            var teal = CreateActor("TealTalteroNPC", this._wark.Element.MapLocation.X + 2, this._wark.Element.MapLocation.Y + 2, Direction.East, "TealTalteroNPC", false);
            var tealCommander = new ElementCommander(teal.Element);
            this.Director.AddCommander(tealCommander);
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
        }

        /// <summary>
        /// Adds an east look to the commander WarkStart made. It is called from Wimble's second
        /// south step, which comes after the fourth east step that ran WarkStart.
        /// </summary>
        private void WarkLookAtWimble()
        {
            var warkCommander = Director.FindCommander(this._wark.Element);
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Look));
        }

        /// <summary>
        /// Called from HorrifyAll during red's electrocution, and adds flee scripts to commanders
        /// made earlier. Yellow panics, pauses and moves twenty times west. Pink and green turn
        /// angry and then alternate Content and Move twenty times. Gray moves twenty times west.
        /// Wark and Wimble step west, north twice and back east. Each lookup needs that NPC's Start
        /// method to have run, including pink's, which only runs after green's first move.
        /// </summary>
        private void BobosFlee()
        {
            var yellow = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "YellowTalteroNPC").First();
            
            // These commands go on the commander that YellowVeltatiaStart registered, after the
            // ones that method queued.
            var yellowCommander = Director.FindCommander(yellow.Element);
            yellowCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Panic));
            yellowCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Idle));
            yellowCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(3), Direction.West, CommandKind.HappyIdle));
            // Twenty west moves is the count used for every fleeing NPC here. EggPushAway and
            // guards three to six use the same count.
            for (int i = 0; i < 20; i++)
                yellowCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));

            var pink = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "PinkTalteroNPC").First();

            var pinkCommander = Director.FindCommander(pink.Element);
            pinkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.Angry));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.HappyIdle));
            for (int i = 0; i < 20; i++)
            {
                pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Content));
                pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }

            var green = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "GreenTalteroNPC").First();

            var greenCommander = Director.FindCommander(green.Element);
            // Pink, green and gray differ in the TimeSpan on their Angry command (1, 1.8 and 2.5
            // seconds) and in whether Content is mixed in, which gray's loop leaves out.
            greenCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.8), Direction.West, CommandKind.Angry));
            greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.HappyIdle));
            for (int i = 0; i < 20; i++)
            {
                greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Content));
                greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }

            var gray = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "GrayTalteroNPC").First();

            var grayCommander = Director.FindCommander(gray.Element);
            grayCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2.5f), Direction.West, CommandKind.Angry));
            grayCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.HappyIdle));
            for (int i = 0; i < 20; i++)
            {
                grayCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            }
            
            // Wark goes one west, two north and one east. Wimble below goes three west, two north
            // and three east. If every move completes, each ends two rows from where it stood when
            // these were queued.
            var warkCommander = Director.FindCommander(_wark.Element);

            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2), Direction.West, CommandKind.Move));
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Move));
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Move));
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));

            var wimbleCommander = Director.FindCommander(this._wimble.Element);

            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.8), Direction.West, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
        }

        private void YellowVeltatiaStart()
        {
            // Yellow comes from the level data, unlike red, green and pink. First throws if no
            // paintable is named YellowTalteroNPC.
            var yellow = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "YellowTalteroNPC").First();
            var nest = CreateActor("Nest", yellow.Element.MapLocation.X, yellow.Element.MapLocation.Y, Direction.East, "Nest", false);
            // The nest's SortModifier is set from the NPC's own value plus one, so the pair keep
            // the same relative order whatever yellow's value is. Red does the same.
            nest.SortModifier = yellow.SortModifier + 1;

            var commander = new ElementCommander(yellow.Element);
            this.Director.AddCommander(commander);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Ascend));
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.HappyIdle));
            commander.Add(new ScriptedCommand(TimeSpan.FromSeconds(3), Direction.West, CommandKind.HappyIdle));
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Ascend));
        }

        private void GrayVeltatiaStart()
        {
            var gray = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "GrayTalteroNPC").First();
            // SuppressSounds is set only on gray, whose script is forty quick moves.
            gray.SuppressSounds = true;
            // Gray's nest is one less than gray on both X and Y. For example, gray at (8, 3) puts
            // its nest at (7, 2), whereas the yellow and red nests share their NPC's tile.
            var nest = CreateActor("Nest", gray.Element.MapLocation.X - 1, gray.Element.MapLocation.Y - 1, Direction.East, "Nest", false);
            nest.SortModifier = gray.SortModifier + 1;

            var commander = new ElementCommander(gray.Element);
            this.Director.AddCommander(commander);
            // Twenty west-then-east pairs bring gray back to its starting tile if each move
            // completes. The length of these forty moves decides when GaurdCaptainStart runs.
            for (int i = 0; i < 20; i++)
            {
                commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
                commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            }
            // The Idle after the loop carries GaurdCaptainStart, which starts the music fade and
            // the guard sequence.
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Idle, GaurdCaptainStart));
        }

        private void RedVeltatiaStart()
        {
            // Red is created on Wark's row, four columns east. For example, Wark at (10, 5) puts
            // red at (14, 5). GaurdCaptainStart and GuardOneStart take their spawn rows from red.
            var red = CreateActor("RedTalteroNPC", _wark.Element.MapLocation.X + 4, _wark.Element.MapLocation.Y, Direction.East, "RedTalteroNPC", false);

            var nest = CreateActor("Nest", red.Element.MapLocation.X, red.Element.MapLocation.Y, Direction.East, "Nest", false);
            nest.SortModifier = red.SortModifier + 1;

            // RedVeltatiaElectrocute and RedVeltatiaPushAway both find this commander again later.
            var commander = new ElementCommander(red.Element);
            this.Director.AddCommander(commander);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Ascend));
            commander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2), Direction.West, CommandKind.HappyIdle));
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Ascend));
        }

        private void PinkVeltatiaStart()
        {
            // Both green and pink are placed from the food's row: pink on it and green one row
            // below it.
            var food = LevelPainter.PaintableCollection.Find<FoodActor>();

            // Pink enters at column -1 and makes three Content-and-Move pairs east. It then starts
            // the food's Content command, starts Wimble through the Wait command, and removes the
            // food through EatFood.
            var pink = CreateActor("PinkTalteroNPC", -1, food.Element.MapLocation.Y, Direction.East, "PinkTalteroNPC", false);
            
            var pinkCommander = new ElementCommander(pink.Element);
            this.Director.AddCommander(pinkCommander);

            // The food gets a commander so BeginEatFood and EatFood can find it. GreenVeltatiaStart
            // also registers one for the same element, so the food has two.
            var foodCommander = new ElementCommander(food.Element);
            this.Director.AddCommander(foodCommander);

            pinkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Content));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Content));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Content));
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            // BeginEatFood adds a Content command to the food commander that FindCommander
            // returns.
            pinkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Content, BeginEatFood));
            // The Wait command starts Wimble's script. Wark's commander is created only from
            // Wimble's steps, so Wark also depends on this line.
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait, WimbleStart));
            // EatFood adds Remove for the food. This is pink's last command until BobosFlee adds
            // more.
            pinkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Eat, EatFood));
        }

        private void GreenVeltatiaStart()
        {
            var food = LevelPainter.PaintableCollection.Find<FoodActor>();

            // Green enters at column -1, one row below the food. For example, food on row 4 puts
            // green at (-1, 5). Six east moves bring it in, followed by two Ascend commands around
            // a half-second HappyIdle.
            var green = CreateActor("GreenTalteroNPC", -1, food.Element.MapLocation.Y + 1, Direction.East, "GreenTalteroNPC", false);

            var greenCommander = new ElementCommander(green.Element);
            this.Director.AddCommander(greenCommander);

            // Registered before green takes any step, so this food commander exists by the time
            // BeginEatFood looks one up.
            var foodCommander = new ElementCommander(food.Element);
            this.Director.AddCommander(foodCommander);

            greenCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2), Direction.East, CommandKind.Content));
            // This first east step calls PinkVeltatiaStart, the only place pink is created.
            greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, PinkVeltatiaStart));
            for (int i = 0; i < 5; i++)
            {
                greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Content));
                greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            }
            greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Ascend));
            greenCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(.5f), Direction.West, CommandKind.HappyIdle));
            greenCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Ascend));
        }
        
        /// <summary>
        /// Every paintable whose name contains "TalteroNPC" is cued, except red, which is being
        /// electrocuted at this moment. Names are matched as text, so a renamed actor drops out of
        /// the set.
        /// </summary>
        private void HorrifyAll() //all except red :)
        {
            // Wark and Wimble are cued directly, facing East, before the NPC loop runs.
            // TealVeltatiaScream and BobosFlee run after all the cues.
            _wark.Cue(new Cue(GameEvent.Horrified,Direction.East));
            _wimble.Cue(new Cue(GameEvent.Horrified, Direction.East));
            // Contains also matches actors created during play, such as green, pink and teal, so
            // they are horrified too. Only the exact name RedTalteroNPC is skipped. Select(n => n)
            // returns each item unchanged.
            foreach (var actor in LevelPainter.PaintableCollection.Paintables.Where(t => t.Name.Contains("TalteroNPC") && t.Name != "RedTalteroNPC").Select(n => n))
            {
                actor.Cue(new Cue(GameEvent.Horrified, Direction.East));
            }

            TealVeltatiaScream();
            BobosFlee();
        }

        private void BeginEatFood()
        {
            // Called from pink's Content command just before it eats. It adds a Content command to
            // the food commander found through the Director.
            var food = LevelPainter.PaintableCollection.Find<FoodActor>();
            var commander = Director.FindCommander(food.Element);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Content));
        }

        private void EatFood()
        {
            // Called from pink's Eat command. Remove is the last command this scene queues for the
            // food.
            var food = LevelPainter.PaintableCollection.Find<FoodActor>();
            var commander = Director.FindCommander(food.Element);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Remove));
        }

        private void GaurdCaptainStart()
        {
            // Starts the guard half of the scene. The music fades over
            // GlobalTimeSpans.MusicFadeOutTime, and a guard captain is created at column SizeX on
            // the row above red. It walks west twice, and the second step starts GuardOneStart. It
            // then idles and turns on its light with a one-second TimeSpan.
            MusicFadeOutRequest.Raise(GlobalTimeSpans.MusicFadeOutTime);
            var red = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "RedTalteroNPC").First();
            // The guards pass null where the NPCs pass a name string, so the captain is reached
            // later only through the _guardCaptain field.
            _guardCaptain = CreateActor("Guard", LevelPainter.Level.SizeX, red.Element.MapLocation.Y - 1, Direction.East, null, false);
            var guardCommander = new ElementCommander(_guardCaptain.Element);
            this.Director.AddCommander(guardCommander);
            guardCommander.Walk(Direction.West);
            guardCommander.Walk(Direction.West, GuardOneStart);
            guardCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.None, CommandKind.Idle));
            guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.None, CommandKind.TurnOnLight));
        }

        private void GuardCaptainAdvance()
        {
            // Called from dozer two's last slide, which comes well after GaurdCaptainStart has set
            // _guardCaptain. The captain moves one south and five west, turns its light on again,
            // then walks seven more west. The last step calls WarkAndWimbleComeOut.
            var commander = Director.FindCommander(_guardCaptain.Element);
            commander.Walk(Direction.South);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.None, CommandKind.Idle));
            commander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.None, CommandKind.TurnOnLight));
            commander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2), Direction.None, CommandKind.Idle));
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West);
            commander.Walk(Direction.West, WarkAndWimbleComeOut);
        }

        private void GuardOneStart()
        {
            // Called from the captain's second step. This guard walks in from column SizeX on
            // red's row. Its three west steps make red and yellow look east, start guard two, and
            // make Wimble look east. It then electrocutes red, steps west and back east to push
            // red away, and keeps walking east.
            var red = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "RedTalteroNPC").First();
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, red.Element.MapLocation.Y, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            guardCommander.Walk(Direction.West, RedLookBack);
            guardCommander.Walk(Direction.West, GuardTwoStart);
            guardCommander.Walk(Direction.West, WibleLookBack);

            guardCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Look));
            // The SpecialCutsceneCommand carries RedVeltatiaElectrocute, which also runs
            // HorrifyAll and through it BobosFlee, so the whole flee sequence begins from this
            // command.
            guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.SpecialCutsceneCommand, RedVeltatiaElectrocute));
            guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(.5f), Direction.West, CommandKind.Look));
            guardCommander.Wait(TimeSpan.FromSeconds(.5f));
            guardCommander.Walk(Direction.West);
            // This east step calls RedVeltatiaPushAway, which queues four east moves on red's own
            // commander.
            guardCommander.Walk(Direction.East, RedVeltatiaPushAway);

            guardCommander.Walk(Direction.East);
            guardCommander.Walk(Direction.East);
            guardCommander.Walk(Direction.East);
            guardCommander.Walk(Direction.East);
        }

        /// <summary>
        /// Guard two walks on teal's row.
        /// </summary>
        private void GuardTwoStart()
        {
            // Teal's row is read at the moment guard one's second step calls this method. The
            // guard spawns on that row at column SizeX, and First throws if there is no
            // TealTalteroNPC.
            var teal = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "TealTalteroNPC").First();
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, teal.Element.MapLocation.Y, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            guardCommander.Walk(Direction.West);
            guardCommander.Walk(Direction.West);
            guardCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Look));
            // After the two looks, two more west steps bring the guard up for
            // TealVeltatiaElectrocute.
            guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(3), Direction.West, CommandKind.Look));
            guardCommander.Walk(Direction.West);
            guardCommander.Walk(Direction.West);
            guardCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.SpecialCutsceneCommand, TealVeltatiaElectrocute));
            guardCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(.5f), Direction.West, CommandKind.Look));
            guardCommander.Wait(TimeSpan.FromSeconds(.5f));
            guardCommander.Walk(Direction.West);
            // TealVeltatiaPushAway queues teal's five east moves, and those in turn start both
            // turrets and guard three.
            guardCommander.Walk(Direction.East, TealVeltatiaPushAway);

            guardCommander.Walk(Direction.East);
            // The second and third east steps start dozer one and then dozer two. DozerOneStart
            // therefore fills _flowers before dozer two subscribes to Element_MovingFinished.
            guardCommander.Walk(Direction.East, DozerOneStart);
            guardCommander.Walk(Direction.East, DozerTwoStart);
            guardCommander.Walk(Direction.East);
        }
        private void GuardThreeStart()
        {
            // Guards three to six walk in the background: each is created at column SizeX and
            // given twenty west walks with no callbacks. Guard three uses row SizeY - 2, so a
            // 12-row level gives row 10.
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, LevelPainter.Level.SizeY - 2, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            for (int i = 0; i < 20; i++)
                guardCommander.Walk(Direction.West);
        }
        private void GuardFourStart()
        {
            // Guards four, five and six use the fixed rows 6, 7 and 4. Guard five shares row 7
            // with turret two, and guard six shares row 4 with turret one.
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, 6, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            for (int i = 0; i < 20; i++)
                guardCommander.Walk(Direction.West);
        }
        private void GuardFiveStart()
        {
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, 7, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            for (int i = 0; i < 20; i++)
                guardCommander.Walk(Direction.West);
        }
        private void GuardSixStart()
        {
            var guard = CreateActor("Guard", LevelPainter.Level.SizeX, 4, Direction.East, null, false);
            var guardCommander = new ElementCommander(guard.Element);
            this.Director.AddCommander(guardCommander);
            for (int i = 0; i < 20; i++)
                guardCommander.Walk(Direction.West);
        }

        public void TurretOneStart()
        {
            // Called from teal's second push move. The LaserTurret element is built by hand rather
            // than through CreateActor: it is registered with the level, placed from a marker at
            // column SizeX, row 4, facing west, and added as a temporary element. A
            // LaserTurretActor is made for it, announced through
            // PaintableCollectionObjectCreatedEventArgs, cued to look, initialized and activated.
            var turret = new LaserTurret();
            // With AI and turret movement switched off, the turret's steps come from the
            // commander's walks and its shots from the DryFire callbacks.
            turret.IsAIEnabled = false;
            turret.RegisterLevel(LevelPainter.Level);
            turret.SetFromMarker(new ElementMarker("Turret", LevelPainter.Level.SizeX, 4, GameObjectKind.Turret, Direction.West, 0));
            // RegisterLevel and SetFromMarker come first, so the element already has its level and
            // position when it is added to the level.
            LevelPainter.Level.AddTemporaryElement(turret);

            var turretCommander = new ElementCommander(turret);
            this.Director.AddCommander(turretCommander);

            _turret1 = new LaserTurretActor(turret, "Turret");
            _turret1.IsTurretMovingEnabled = false;
            PaintableCollectionObjectCreatedEventArgs.Raise(_turret1);
            _turret1.Cue(new Cue(GameEvent.Look));
            _turret1.Initialize();
            _turret1.Activate();

            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            // The seventh and twelfth of sixteen west walks call TurretOneDryFire.
            turretCommander.Walk(Direction.West, TurretOneDryFire);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West, TurretOneDryFire);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
        }
        public void TurretTwoStart()
        {
            // Built the same way as turret one, but on row 7.
            var turret = new LaserTurret();
            turret.IsAIEnabled = false;
            turret.RegisterLevel(LevelPainter.Level);
            turret.SetFromMarker(new ElementMarker("Turret", LevelPainter.Level.SizeX, 7, GameObjectKind.Turret, Direction.West, 0));
            LevelPainter.Level.AddTemporaryElement(turret);

            var turretCommander = new ElementCommander(turret);
            this.Director.AddCommander(turretCommander);

            _turret2 = new LaserTurretActor(turret, "Turret");
            _turret2.IsTurretMovingEnabled = false;
            PaintableCollectionObjectCreatedEventArgs.Raise(_turret2);
            _turret2.Cue(new Cue(GameEvent.Look));
            _turret2.Initialize();
            _turret2.Activate();

            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            // Turret two fires on its eighth of sixteen walks. Its tenth, eleventh and twelfth
            // walks start guards six, five and four.
            turretCommander.Walk(Direction.West, TurretTwoDryFire);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West, GuardSixStart);
            turretCommander.Walk(Direction.West, GuardFiveStart);
            turretCommander.Walk(Direction.West, GuardFourStart);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
            turretCommander.Walk(Direction.West);
        }

        public void TurretOneDryFire()
        {
            // Uses _turret1, which TurretOneStart sets before it queues the walks that call this
            // method.
            this._turret1.DryFire(Direction.West);
        }

        public void TurretTwoDryFire()
        {
            // Uses _turret2, which TurretTwoStart sets before it queues the walk that calls this
            // method.
            this._turret2.DryFire(Direction.West);
        }

        public void DozerOneStart()
        {
            // Collects the paintables a dozer can flatten: any name containing Flowers, plus the
            // exact name Nest. ToList takes a snapshot, so paintables added after this call are
            // never checked.
            _flowers = LevelPainter.PaintableCollection.Paintables.Where(t => t.Name.Contains("Flowers") || t.Name == "Nest").ToList();
            
            var egg = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Egg").First(); //cracked egg
            // Dozer one enters at column SizeX on the egg's row. The dozer and the egg both get
            // GlobalTimeSpans.SlowMoveTime.
            _dozer1 = CreateActor("Dozer", LevelPainter.Level.SizeX, egg.Element.MapLocation.Y, Direction.East, null, false);
            // Subscribed before any slide is queued, so the first move already checks the flowers.
            // Dispose removes the handler.
            _dozer1.Element.MovingFinished += Element_MovingFinished;
            var dozerCommander = new ElementCommander(_dozer1.Element);
            this.Director.AddCommander(dozerCommander);
            _dozer1.Element.MoveTime = GlobalTimeSpans.SlowMoveTime;
            egg.Element.MoveTime = GlobalTimeSpans.SlowMoveTime;
            // The egg is made pushable only now, as the dozer that will reach it is created.
            egg.Element.IsPushable = true;
            // Fourteen slides west. Track stickers are laid at the dozer's tile as horizontal
            // pieces between right-end and left-end pieces. The seventh slide calls EggPushAway.
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracks);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracks);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracksEnd);
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracksStart);
            dozerCommander.Slide(Direction.West, EggPushAway);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracks);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracks);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracks);
            dozerCommander.Slide(Direction.West, DozerOneMakeTracksEnd);
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West);
        }

        private void WarkAndWimbleComeOut()
        {
            // Called from the guard captain's last walk. Wark and Wimble each move three rows
            // south with panic turns, then look, scream and run west.
            var warkCommander = Director.FindCommander(_wark.Element);
            var wimbleCommander = Director.FindCommander(_wimble.Element);
            //Wark starts moving first
            warkCommander.Move(Direction.West);
            // Wark's route is west, south, south, then south and east. Wimble's is the mirror:
            // east, south, south, then south and west.
            warkCommander.Move(Direction.South);
            warkCommander.Move(Direction.South);
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Panic));
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Panic));
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.Panic));
            warkCommander.Move(Direction.South);
            warkCommander.Move(Direction.East);
            warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Panic));
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1.3f), Direction.West, CommandKind.Panic));
            //Wimble starts just a little bit delayed
            wimbleCommander.Wait(TimeSpan.FromSeconds(.3f));
            wimbleCommander.Move(Direction.East);
            wimbleCommander.Move(Direction.South);
            wimbleCommander.Move(Direction.South);
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Panic));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.Panic));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Panic));
            wimbleCommander.Move(Direction.South);
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Panic));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Panic));
            //Both start running once gaurd captain is done
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Look));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, CommandKind.Look));
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Scream));
            wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(3), Direction.West, CommandKind.Scream));
            warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(4), Direction.East, CommandKind.Look));

            // Wark waits one second and then makes eight west moves. Wimble waits 3.5 seconds and
            // also makes eight, and its fifth carries TransitionOut.
            warkCommander.Wait(TimeSpan.FromSeconds(1));
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            warkCommander.Move(Direction.West);
            wimbleCommander.Wait(TimeSpan.FromSeconds(3.5f));
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Move(Direction.West);
            // TransitionOut starts the closing fade that OnTransitionEnded handles. Three more
            // moves are queued after this one.
            wimbleCommander.Move(Direction.West, TransitionOut);
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Move(Direction.West);
            wimbleCommander.Move(Direction.West);
        }

        public void DozerTwoStart()
        {
            var egg = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Egg").First(); //cracked egg
            // Dozer two enters at column SizeX, one row above the egg. It makes fifteen slides
            // west: the second calls TreeCrush, tracks are laid in two runs, and the last slide
            // calls GuardCaptainAdvance.
            _dozer2 = CreateActor("Dozer", LevelPainter.Level.SizeX, egg.Element.MapLocation.Y - 1, Direction.East, null, false);
            _dozer2.Element.MovingFinished += Element_MovingFinished;
            var dozerCommander = new ElementCommander(_dozer2.Element);
            this.Director.AddCommander(dozerCommander);
            _dozer2.Element.MoveTime = GlobalTimeSpans.SlowMoveTime;
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West, TreeCrush);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracksStart);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracksEnd);
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracksStart);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracks);
            dozerCommander.Slide(Direction.West, DozerTwoMakeTracksEnd);
            dozerCommander.Slide(Direction.West, GuardCaptainAdvance);
        }

        /// <summary>
        /// Both dozers share this handler. When a dozer finishes a move, every unexpired entry in
        /// _flowers whose tile equals e.MovedToTile is expired. Each position is shifted by -1 on Y
        /// before RenderUtilities converts it to a tile. Expired entries stay in the list and are
        /// skipped. The handler needs _flowers to be set, which DozerOneStart does first.
        /// </summary>
        private void Element_MovingFinished(object sender, ElementMovingFinishedEventArgs e)
        {
            for (int i = 0; i < _flowers.Count; i++)
            {
                if (!_flowers[i].IsExpired)
                {
                    var flowerLoc = RenderUtilities.GetTileLocationFromPixelLocation(_flowers[i].Position - new Vector3(0, 1f, 0));
                    if (e.MovedToTile.MapLocation == flowerLoc)
                    {
                        _flowers[i].Expire();
                    }
                }
            }
        }

        private void TreeCrush()
        {
            // Looks at the tile two columns in from SizeX on the row above the egg, which is dozer
            // two's row. For example, SizeX 20 gives column 18. It takes the first Tree element
            // there and sets its visual's Floor to int.MinValue. First throws if that tile holds
            // no Tree.
            var egg = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Egg").First(); //cracked egg
            var tree = (Actor)LevelPainter.Level.GetTile(new Point(LevelPainter.Level.SizeX-2, egg.Element.MapLocation.Y - 1)).Elements.OfType<Tree>().First().VisualData;
            tree.Floor = int.MinValue;
        }

        private void DozerOneMakeTracksStart()
        {
            // Each track method adds a bottom-aligned FlatSticker at the dozer's current tile and
            // then re-sorts the paintable collection so the new sticker takes its place in that
            // order. TracksEndRight is right-justified, TracksEndLeft left-justified and
            // TracksHorizontal centered.
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksEndRight", GameObjectKind.FlatSticker, _dozer1.Element.MapLocation.X, _dozer1.Element.MapLocation.Y, Direction.None, HorizontalJustification.Right, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }
        private void DozerOneMakeTracksEnd()
        {
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksEndLeft", GameObjectKind.FlatSticker, _dozer1.Element.MapLocation.X, _dozer1.Element.MapLocation.Y, Direction.None, HorizontalJustification.Left, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }
        private void DozerOneMakeTracks()
        {
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksHorizontal", GameObjectKind.FlatSticker, _dozer1.Element.MapLocation.X, _dozer1.Element.MapLocation.Y, Direction.None, HorizontalJustification.Center, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }
        private void DozerTwoMakeTracksStart()
        {
            // Same three sticker kinds as dozer one, positioned from _dozer2.
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksEndRight", GameObjectKind.FlatSticker, _dozer2.Element.MapLocation.X, _dozer2.Element.MapLocation.Y, Direction.None, HorizontalJustification.Right, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }
        private void DozerTwoMakeTracksEnd()
        {
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksEndLeft", GameObjectKind.FlatSticker, _dozer2.Element.MapLocation.X, _dozer2.Element.MapLocation.Y, Direction.None, HorizontalJustification.Left, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }
        private void DozerTwoMakeTracks()
        {
            this.LevelPainter.PaintableLevel.AddSticker(new StickerMarker("TracksHorizontal", GameObjectKind.FlatSticker, _dozer2.Element.MapLocation.X, _dozer2.Element.MapLocation.Y, Direction.None, HorizontalJustification.Center, VerticalJustification.Bottom));
            this.LevelPainter.PaintableCollection.Sort();
        }

        private void WibleLookBack()
        {
            // Called from guard one's third step, and turns Wimble east with a Look cue.
            this._wimble.Cue(new Cue(GameEvent.Look, Direction.East));
        }

        private void RedVeltatiaElectrocute()
        {
            // HorrifyAll runs first, so the other NPCs' reactions and flee scripts are queued
            // before red's own cue. Red is then made pushable, and UpdateTileStates(false) is
            // called on red's tile before the Electrocuted cue, which uses red's current facing.
            HorrifyAll();
            var red = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "RedTalteroNPC").First();
            var redCommander = Director.FindCommander(red.Element);
            red.Element.IsPushable = true;
            LevelPainter.Level.GetTile(red.Element.MapLocation).UpdateTileStates(false);
            red.Cue(new Cue(GameEvent.Electrocuted, red.Element.Facing));
        }

        /// <summary>
        /// Same as RedVeltatiaElectrocute but for teal, with no horror or flee.
        /// </summary>
        private void TealVeltatiaElectrocute()
        {
            // Called from guard two's SpecialCutsceneCommand. The push that follows comes from
            // TealVeltatiaPushAway.
            var teal = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "TealTalteroNPC").First();
            var tealCommander = Director.FindCommander(teal.Element);
            teal.Element.IsPushable = true;
            LevelPainter.Level.GetTile(teal.Element.MapLocation).UpdateTileStates(false);
            teal.Cue(new Cue(GameEvent.Electrocuted, teal.Element.Facing));
        }

        private void RedVeltatiaPushAway()
        {
            // Called from guard one's east step after the electrocution. It adds four east moves
            // to the commander from RedVeltatiaStart.
            var red = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "RedTalteroNPC").First();
            var redCommander = Director.FindCommander(red.Element);
            redCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            redCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            redCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            redCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
        }

        private void RedLookBack()
        {
            // Called from guard one's first step. Red and yellow both turn east with a Look cue.
            var red = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "RedTalteroNPC").First();
            red.Cue(new Cue(GameEvent.Look, Direction.East));
            var yellow = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "YellowTalteroNPC").First();
            yellow.Cue(new Cue(GameEvent.Look, Direction.East));
        }

        private void TealVeltatiaPushAway()
        {
            // Teal's five east moves also act as triggers: the second starts turret one, the third
            // starts guard three, and the fifth starts turret two.
            var teal = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "TealTalteroNPC").First();
            var tealCommander = Director.FindCommander(teal.Element);
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, TurretOneStart));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, GuardThreeStart));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, TurretTwoStart));
        }

        private void TealVeltatiaScream()
        {
            // Called from HorrifyAll. Teal alternates Content and Move three times, moving east,
            // west and east, and then idles.
            var teal = (Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "TealTalteroNPC").First();
            var tealCommander = Director.FindCommander(teal.Element);
            tealCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1), Direction.East, CommandKind.Content));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Content));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Content));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            tealCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Idle));
        }

        private void EggPushAway()
        {
            // Called from dozer one's seventh slide. It first lays a horizontal track piece at the
            // dozer's tile, then registers the egg's first commander with twenty west moves.
            DozerOneMakeTracks();
            var eggCommander = new ElementCommander(((Actor)LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "Egg").First()).Element); //cracked egg
            Director.AddCommander(eggCommander);
            for (int i = 0; i < 20; i++)
                eggCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes Element_MovingFinished from each dozer that was created and clears its
            // field. A dozer that never started is null and is skipped. base.Dispose runs whatever
            // the value of disposing.
            if (disposing)
            {
                if (_dozer1 != null)
                {
                    _dozer1.Element.MovingFinished -= Element_MovingFinished;
                    _dozer1 = null;
                }
                if (_dozer2 != null)
                {
                    _dozer2.Element.MovingFinished -= Element_MovingFinished;
                    _dozer2 = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
