/*
 * Switches the game between scenes and manages the content each scene needs. Scenes raise
 * NewSceneRequested, the handler stores the request, and the next unpaused Update passes it to
 * SetScene. SetScene builds the new scene for the requested SceneType. It keeps the current
 * ContentLoader when the content set named in currentTileSet still matches; otherwise it disposes
 * the loader, unloads the XNA content and text writers, and loads afresh. The old scene is torn
 * down only after the new one is built, and the tune player is then pointed at whichever loader is
 * current.
 */
namespace Render.Scenes
{
    #region References

    using System;
    using GalraLin;
    using GalraLin.Events;
    using GalraLin.Kinds;
    using GalraLin.XML;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Input;
    using TalteroAudio;
    using TalteroAudio.FmodEngine;
    using Render.ContentManagement;
    using Render.Scenes.Cutscenes;
    using Render.Scenes.Events;
    using Render.Scenes.LevelSelection;
    using Render.Scenes.Layout;
    using Render.Scenes.UIs;
    using Render.Scenes.VictoryScenes;
    using Render.Settings;
    using Render.TextWriter;
    using World.Elements.Player;
    using World.Maps;
    using global::Layout;

    #endregion

    /// <summary>
    /// This manages the current scene.
    /// </summary>
    public class SceneManager : IDisposable, IPausable
    {
        #region Fields

        int nextSceneId;

        /// <summary>
        /// Name of the content set loaded into contentLoader; MainMenu and Level compare it to
        /// decide whether the loader can be reused, and EndingMontage sets it empty so the next
        /// such scene reloads.
        /// </summary>
        string currentTileSet;

        ContentManager xnaContentManager;
        ContentLoader contentLoader;
        IXMLLoader xmlLoader;
        TunePlayer tunePlayer;
        LevelGroupCollection levelGroups;
        LevelRetriever levelRetriever;
        /// <summary>
        /// Request stored by Scene_NewSceneRequested and applied at the start of the next unpaused
        /// Update, then cleared.
        /// </summary>
        NewSceneRequestedArgs newSceneRequestedArgs;

        bool isPaused;

        #endregion

        #region Properties

        public Scene CurrentScene { get; private set; }

        /// <summary>
        /// Raised only for SceneType.ExitGame; no scene change happens in that case.
        /// </summary>
        public event EventHandler GameExitRequested;

        public bool IsPaused
        {
            get { return isPaused; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Loads the level groups straight away and gives the static LayoutManager its root panel,
        /// which SetScene resets and rearranges for every scene.
        /// </summary>
        public SceneManager(ContentManager contentManager, LevelGroupCollection levelGroupCollection, IXMLLoader xmlLoader)
        {
            this.levelGroups = levelGroupCollection;
            this.levelGroups.Load();
            this.xnaContentManager = contentManager;
            this.xmlLoader = xmlLoader;
            this.levelRetriever = new LevelRetriever(xmlLoader);
            this.tunePlayer = new TunePlayer(GameSettings.Instance.MusicVolumeSettings);
            LayoutManager.Initialize(new CorePanelWithParticles());
        }

        /// <summary>
        /// The new scene is built while CurrentScene still refers to the old one, because several
        /// branches read it; the old scene is unsubscribed and disposed only afterwards.
        /// </summary>
        public void SetScene(NewSceneRequestedArgs newSceneRequestedArgs)
        {
            LayoutManager.Reset();
            var newScene = default(Scene);
            this.nextSceneId++;

            // Returns before any teardown, so the current scene and content stay in place while
            // listeners handle the exit.
            if (newSceneRequestedArgs.SceneType == SceneType.ExitGame)
            {
                if (this.GameExitRequested != null)
                    this.GameExitRequested(this, EventArgs.Empty);
                return;
            }

            if (newSceneRequestedArgs.SceneType == SceneType.Splash)
            {
                // Creates a loader unconditionally; it is treated as the first content set, and it
                // also gives the later branches an existing loader to compare against.
                this.contentLoader = new ContentLoader(this.xmlLoader);
                this.contentLoader.Load("SplashScreen", true);
                this.currentTileSet = "SplashScreen";
                newScene = new SplashScene();
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Title)
            {
                // Holds the Menu tune taken out of the old library, so the music survives the
                // loader being disposed. Unlike the other switching branches, this one does not
                // call FmodEngine.UnloadAll.
                ITune tune = null;

                if (this.contentLoader != null && this.currentTileSet != "TitleScreen")
                {
                    tune = this.contentLoader.ContentLibrary.RemoveResource<ITune>(MusicKind.Menu.ToString());
                    this.contentLoader.Dispose();
                    this.contentLoader = null;
                    this.xnaContentManager.Unload();
                    TextWriterFactory.Unload();
                }
                // Always builds and loads a fresh TitleScreen loader, even when the current set
                // already matches.
                this.contentLoader = new ContentLoader(this.xmlLoader);
                this.contentLoader.Load("TitleScreen", true);

                if (tune != null)
                {
                    // The salvaged tune is re-added under the same Menu key, inside a dictionary
                    // named BGMusic, so lookups by MusicKind.Menu still find it.
                    var dictionary = new ContentDictionary("BGMusic");
                    dictionary.Add(tune, MusicKind.Menu.ToString());
                    this.contentLoader.ContentLibrary.AddDictionary(dictionary);
                }

                this.currentTileSet = "TitleScreen";
                newScene = new TitleScene();
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.MainMenu)
            {
                // A loader already holding MainMenu content is kept, which skips the reload when
                // returning from a menu-based scene.
                if (this.contentLoader != null && this.currentTileSet != "MainMenu")
                {
                    FmodEngine.UnloadAll();
                    this.contentLoader.Dispose();
                    this.contentLoader = null;
                    this.xnaContentManager.Unload();
                    TextWriterFactory.Unload();
                }

                if (this.contentLoader == null)
                {
                    this.contentLoader = new ContentLoader(this.xmlLoader);
                    this.contentLoader.Load("MainMenu", true);
                }

                this.currentTileSet = "MainMenu";
                // MainMenuScene is given the type of the scene being left, so a scene must already
                // be current here.
                newScene = new MainMenuScene(this.levelGroups, this.CurrentScene.SceneType);
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Level)
            {
                this.CurrentScene.PrepareForDisposal();
                // The level is built before content is chosen, because its map data supplies the
                // tileset name used as the content set key.
                var level = new Level(this.levelRetriever.LoadMapDataForPlayableLevel(this.levelGroups.CurrentLevel), PlayerController.Instance, this.levelGroups.CurrentLevel.PreferredCharacter, this.levelGroups.CurrentLevel.LevelGoal);

                // Example: going from a level on tileset A to another on A keeps the loader; going
                // to tileset B disposes it and unloads everything first.
                if (this.contentLoader != null && this.currentTileSet != level.LevelDefinition.MapData.TilesetName)
                {
                    FmodEngine.UnloadAll();
                    this.contentLoader.Dispose();
                    this.contentLoader = null;
                    this.xnaContentManager.Unload();
                    TextWriterFactory.Unload();
                }

                if (this.contentLoader == null)
                {
                    this.contentLoader = new ContentLoader(this.xmlLoader);
                    this.contentLoader.Load(level.LevelDefinition.MapData.TilesetName, true);
                }

                // Goal-specific content and each active character's bundle are loaded on top of
                // the tileset, whether or not the loader was reused.
                LevelGoalResourceMapManager.ManageContent(level.LevelGoal, this.contentLoader);

                var activeCharacterNames = PlayerCharacterUtilities.GetActivePlayerCharacterNames(this.levelGroups.CurrentLevel.PreferredCharacter);
                for (int i = 0; i < activeCharacterNames.Length; ++i)
                    this.contentLoader.Load(activeCharacterNames[i], true);

                this.currentTileSet = level.LevelDefinition.MapData.TilesetName;
                newScene = new ActiveLevelScene(this.contentLoader, level, this.levelGroups);
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Victory)
            {
                // Victory reuses the finished LevelScene and its loaded content instead of loading
                // anything. EndingScene is checked before the goal; otherwise Egg, Jailbreak and
                // Sabotage get their own scenes, and any other goal gets LastLevelFinishScene.
                if (this.CurrentScene is LevelScene)
                {
                    if (this.CurrentScene is EndingScene)
                        newScene = new EndingVictoryScene(this.CurrentScene as LevelScene, this.levelGroups);
                    else if (((LevelScene)this.CurrentScene).LevelPainter.Level.LevelGoal == LevelGoal.Egg)
                        newScene = new EggVictoryScene(this.CurrentScene as LevelScene, this.levelGroups);
                    else if (((LevelScene)this.CurrentScene).LevelPainter.Level.LevelGoal == LevelGoal.Jailbreak)
                        newScene = new JailbreakVictoryScene(this.CurrentScene as LevelScene, this.levelGroups);
                    else if (((LevelScene)this.CurrentScene).LevelPainter.Level.LevelGoal == LevelGoal.Sabotage)
                        newScene = new SabotageVictoryScene(this.CurrentScene as LevelScene, this.levelGroups);
                    else
                        newScene = new LastLevelFinishScene(this.CurrentScene as LevelScene, this.levelGroups);
                }
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Skip)
            {
                // A skip is built only from an ActiveLevelScene and wraps it, keeping its content.
                if (this.CurrentScene is ActiveLevelScene)
                {
                    newScene = new LevelSkipScene(this.CurrentScene as ActiveLevelScene, this.levelGroups);
                }
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Intro)
            {
                this.CurrentScene.PrepareForDisposal();
                var level = new Level(this.levelRetriever.LoadMapDataForCutScene("Intro"), PlayerController.Instance, this.levelGroups.CurrentLevel.PreferredCharacter, this.levelGroups.CurrentLevel.LevelGoal);

                // Intro always does a full unload and reload regardless of currentTileSet. It
                // loads the cutscene tileset, the fixed cast bundles and the active characters.
                FmodEngine.UnloadAll();
                this.contentLoader.Dispose();
                this.xnaContentManager.Unload();
                TextWriterFactory.Unload();
                this.contentLoader = new ContentLoader(this.xmlLoader);

                this.contentLoader.Load(level.LevelDefinition.MapData.TilesetName, true);
                this.contentLoader.Load("Intro", true);
                this.contentLoader.Load("Egg", true);
                this.contentLoader.Load("Wark", true);
                this.contentLoader.Load("Wimble", true);
                this.contentLoader.Load("TalteroNPCs", true);

                var activeCharacterNames = PlayerCharacterUtilities.GetActivePlayerCharacterNames(this.levelGroups.CurrentLevel.PreferredCharacter);
                for (int i = 0; i < activeCharacterNames.Length; ++i)
                    this.contentLoader.Load(activeCharacterNames[i], true);

                this.currentTileSet = level.LevelDefinition.MapData.TilesetName;
                newScene = new IntroScene(this.levelGroups, this.contentLoader, level);
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.EndingMontage)
            {
                // The new loader is handed to EndingMontageScene without anything loaded into it,
                // along with the level retriever.
                FmodEngine.UnloadAll();
                this.contentLoader.Dispose();
                this.xnaContentManager.Unload();
                TextWriterFactory.Unload();
                this.contentLoader = new ContentLoader(this.xmlLoader);

                this.currentTileSet = string.Empty;
                newScene = new EndingMontageScene(this.levelGroups, this.contentLoader, this.levelRetriever);
            }
            else if (newSceneRequestedArgs.SceneType == SceneType.Ending)
            {
                this.CurrentScene.PrepareForDisposal();
                var level = new Level(this.levelRetriever.LoadMapDataForCutScene("Ending"), PlayerController.Instance, this.levelGroups.CurrentLevel.PreferredCharacter, this.levelGroups.CurrentLevel.LevelGoal);
                // Ending records the tileset before reloading and loads the same fixed bundles as
                // Intro, but not the active characters.
                this.currentTileSet = level.LevelDefinition.MapData.TilesetName;

                FmodEngine.UnloadAll();
                this.contentLoader.Dispose();
                this.xnaContentManager.Unload();
                TextWriterFactory.Unload();
                this.contentLoader = new ContentLoader(this.xmlLoader);
                this.contentLoader.Load(level.LevelDefinition.MapData.TilesetName, true);
                this.contentLoader.Load("Intro", true);
                this.contentLoader.Load("Egg", true);
                this.contentLoader.Load("Wark", true);
                this.contentLoader.Load("Wimble", true);
                this.contentLoader.Load("TalteroNPCs", true);

                newScene = new EndingScene(this.levelGroups, this.contentLoader, level);
            }

            // The handler is removed before disposal so a late request from the old scene cannot
            // overwrite the pending one.
            if (this.CurrentScene != null)
            {
                this.CurrentScene.NewSceneRequested -= this.Scene_NewSceneRequested;
                this.CurrentScene.PrepareForDisposal();
                this.CurrentScene.Dispose();
                this.CurrentScene = null;
            }

            // Repointed on every switch because the branches above may have replaced the loader
            // and its library.
            this.tunePlayer.TuneLibrary = this.contentLoader.ContentLibrary;

            this.CurrentScene = newScene;
            this.CurrentScene.NewSceneRequested += this.Scene_NewSceneRequested;

            // Layout is arranged after the scene constructor has added its elements. The starting
            // event and button navigation are set up before Start runs.
            LayoutManager.Arrange();
            SceneStartingEventArgs.Raise(newSceneRequestedArgs.SceneType);
            ButtonNavigator.Instance.Initialize();
            this.CurrentScene.Start();
        }

        /// <summary>
        /// A pending request is applied before anything updates, so the new scene gets its first
        /// Update in the same frame. While paused, requests wait.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (this.IsPaused)
                return;

            if (this.newSceneRequestedArgs != null)
            {
                this.SetScene(this.newSceneRequestedArgs);
                this.newSceneRequestedArgs = null;
            }

            LayoutManager.Update(gameTime);
            this.CurrentScene.Update(gameTime);
            this.tunePlayer.Update(gameTime);
            PlayerController.Instance.Update(gameTime);
        }

        public void Draw()
        {
            this.CurrentScene.Draw();
        }

        /// <summary>
        /// Only records the request; switching here would dispose the scene while it is still
        /// raising the event.
        /// </summary>
        void Scene_NewSceneRequested(object sender, NewSceneRequestedArgs e)
        {
            this.newSceneRequestedArgs = e;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the scene, tune player, loader and level groups, then the shared LayoutManager.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CurrentScene != null)
                {
                    CurrentScene.NewSceneRequested -= this.Scene_NewSceneRequested;
                    CurrentScene.Dispose();
                    CurrentScene = null;
                }

                if (this.tunePlayer != null)
                {
                    this.tunePlayer.Dispose();
                    this.tunePlayer = null;
                }

                // The loader stays subscribed to content requests until it is disposed.
                if (this.contentLoader != null)
                {
                    this.contentLoader.Dispose();
                    this.contentLoader = null;
                }

                if (this.levelGroups != null)
                {
                    this.levelGroups.Dispose();
                    this.levelGroups = null;
                }

                LayoutManager.Dispose();
            }
        }

        #endregion
    }
}
