using System;
using System.Xml.Linq;
using GalraLin.XML;
using TalteroAudio;

namespace Render.Settings
{
    /// <summary>
    /// The player's settings: touch scheme, screen mode and the music and SFX volumes. Initialize
    /// reads them from "Settings.ini" and Save writes them back; with no file the defaults hold.
    /// </summary>
    public class GameSettings
    {
        private const string SettingsFileName = "Settings.ini";

        private IXMLLoader _xmlLoader;
        private TouchControl _touchControl;
        private ScreenMode _screenMode;

        public static GameSettings Instance { get; private set; }

        public event EventHandler TouchControlsChanged;
        public event EventHandler ScreenModeChanged;

        public bool AllowFullscreen { get; private set; }
        public bool AllowExit { get; private set; }
        public VolumeSettings MusicVolumeSettings { get; private set; }
        public VolumeSettings SFXVolumeSettings { get; private set; }

        public TouchControl TouchControl
        {
            get { return _touchControl; }
            set
            {
                if (_touchControl != value)
                {
                    _touchControl = value;
                    TouchControlsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ScreenMode ScreenMode
        {
            get { return _screenMode; }
            set
            {
                if (_screenMode != value)
                {
                    _screenMode = value;
                    ScreenModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private GameSettings(bool allowFullscreen, bool allowExit, TouchControl touchControl, IXMLLoader xmlLoader)
        {
            AllowFullscreen = allowFullscreen;
            AllowExit = allowExit;
            _touchControl = touchControl;
            _xmlLoader = xmlLoader;
            MusicVolumeSettings = new VolumeSettings();
            SFXVolumeSettings = new VolumeSettings();
        }

        /// <summary>
        /// Must run before anything reads Instance. touchControl is the scheme used until the
        /// player saves another.
        /// </summary>
        public static void Initialize(bool allowFullscreen, bool allowExit, TouchControl touchControl, IXMLLoader xmlLoader)
        {
            Instance = new GameSettings(allowFullscreen, allowExit, touchControl, xmlLoader);
            Instance.Load();
        }

        private void Load()
        {
            XElement root = _xmlLoader.GetXMLFile(SettingsFileName);
            if (root == null)
            {
                return;
            }
            _touchControl = root.ReadAttribute<TouchControl>("TouchControl");
            _screenMode = root.ReadAttribute<ScreenMode>("ScreenMode");
            // Muted rather than enabled is stored, so a missing attribute reads back as enabled.
            MusicVolumeSettings.IsEnabled = !root.ReadAttribute<bool>("MusicMuted");
            MusicVolumeSettings.Volume = root.ReadAttribute<float>("MusicVolume");
            SFXVolumeSettings.IsEnabled = !root.ReadAttribute<bool>("SFXMuted");
            SFXVolumeSettings.Volume = root.ReadAttribute<float>("SFXVolume");
        }

        /// <summary>
        /// Default values are left out of the file, as WriteAttribute does, and read back the same.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("GameSettings");
            root.WriteAttribute<TouchControl>("TouchControl", TouchControl);
            root.WriteAttribute<ScreenMode>("ScreenMode", ScreenMode);
            root.WriteAttribute<bool>("MusicMuted", !MusicVolumeSettings.IsEnabled);
            root.WriteAttribute<float>("MusicVolume", MusicVolumeSettings.RawVolume);
            root.WriteAttribute<bool>("SFXMuted", !SFXVolumeSettings.IsEnabled);
            root.WriteAttribute<float>("SFXVolume", SFXVolumeSettings.RawVolume);
            _xmlLoader.SaveXMLFile(SettingsFileName, root);
        }
    }
}
