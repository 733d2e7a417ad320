/*
 * Tests the FMOD-backed audio through its static engine and request events. Each test loads two
 * banks from in-memory text and files their tunes under MusicKind names in a library that a
 * TunePlayer reads. The test then raises cue, fade, volume and suspend requests and checks the
 * volume and paused state of the event instances that are playing. Dispose resumes the engine and
 * unloads every bank, so the next test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using FMOD.Studio;
using GalraLin;
using GalraLin.Kinds;
using GalraLin.XML;
using Microsoft.Xna.Framework;
using TalteroAudio;
using TalteroAudio.FmodEngine;
using Xunit;

namespace TalteroAudio.Tests
{
    /// <summary>
    /// The engine and the request events are static, so these tests run one after another.
    /// </summary>
    [Collection("Audio")]
    public class AudioTests : IDisposable
    {
        /// <summary>
        /// Serves banks as the content loader would: one resource a pack.
        /// </summary>
        private class BankLoader : IXMLLoader
        {
            /// <summary>
            /// Keys are the resource paths that LoadBank asks for. A key that is not listed gives a
            /// null stream, which the missing-bank test relies on.
            /// </summary>
            public Dictionary<string, string> Banks = new Dictionary<string, string>();

            /// <summary>
            /// Bank loading reads only resource streams, so the XML members return nothing.
            /// </summary>
            public XElement GetXMLAsset(string path) { return null; }
            public XElement GetXMLFile(string path) { return null; }
            public void SaveXMLFile(string path, XElement element) { }

            public Stream GetResourceStream(string resourceName)
            {
                string text;
                // A new stream is made on each call, so each load reads its text from the start.
                return Banks.TryGetValue(resourceName, out text) ? new MemoryStream(Encoding.UTF8.GetBytes(text)) : null;
            }
        }

        /// <summary>
        /// Holds the tunes by MusicKind name, as the content library does for a loaded pack.
        /// </summary>
        private class TuneLibrary : IContentLibrary
        {
            public Dictionary<string, object> Resources = new Dictionary<string, object>();

            public bool TryGetReource<T>(string name, out T resource)
            {
                object value;
                bool found = Resources.TryGetValue(name, out value);
                // A missing name gives default and false; a stored value of another type makes the
                // cast throw.
                resource = found ? (T)value : default(T);
                return found;
            }
        }

        /// <summary>
        /// Shared with the player and the sound sets, so the tests change Volume and IsEnabled here
        /// and expect the playing instances to follow.
        /// </summary>
        private VolumeSettings _volume = new VolumeSettings();
        private TunePlayer _player;
        private TuneLibrary _library = new TuneLibrary();

        public AudioTests()
        {
            var loader = new BankLoader();
            loader.Banks["Content/Banks/MainMenu.bank"] = "event:/Music/MainMenuMusic\nevent:/UI/Click\n";
            loader.Banks["Content/Banks/Field.bank"] = "event:/Music/FieldMusic\n";
            FmodEngine.FmodEngine.LoadBank("MainMenu", loader);
            FmodEngine.FmodEngine.LoadBank("Field", loader);
            // Tunes are keyed by MusicKind.ToString(), which lets a cue find its tune; Crickets is
            // left out on purpose.
            _library.Resources[MusicKind.Menu.ToString()] = FmodEngine.FmodEngine.GetTune("MainMenuMusic");
            _library.Resources[MusicKind.Level.ToString()] = FmodEngine.FmodEngine.GetTune("FieldMusic");
            _player = new TunePlayer(_volume) { TuneLibrary = _library };
        }

        public void Dispose()
        {
            _player.Dispose();
            // Resume comes before unloading, so a test that suspended the engine does not leave it
            // paused for the next one.
            FmodEngine.FmodEngine.Resume();
            FmodEngine.FmodEngine.UnloadAll();
        }

        private static EventInstance Playing(string path)
        {
            EventInstance[] instances;
            FmodEngine.FmodEngine.GetEventDescription(path).getInstanceList(out instances);
            // Array.Find gives the default value when no instance is in PLAYING state.
            return Array.Find(instances, instance =>
            {
                PLAYBACK_STATE state;
                instance.getPlaybackState(out state);
                return state == PLAYBACK_STATE.PLAYING;
            });
        }

        private static float VolumeOf(EventInstance instance)
        {
            float volume;
            instance.getVolume(out volume);
            return volume;
        }

        [Fact]
        public void MusicCueSwitchesTheTuneAndAFadeOutSilencesIt()
        {
            MusicCueRequest.Raise(MusicKind.Menu);
            Assert.NotNull(Playing("event:/Music/MainMenuMusic"));

            // Cueing another kind stops the menu tune, and the new tune starts at full volume 1.
            MusicCueRequest.Raise(MusicKind.Level);
            Assert.Null(Playing("event:/Music/MainMenuMusic"));
            var level = Playing("event:/Music/FieldMusic");
            Assert.Equal(1f, VolumeOf(level));

            MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(1));
            // The fade lasts 1 s, so 0.5 s of elapsed time leaves 1 − 0.5/1 = 0.5.
            _player.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
            Assert.Equal(0.5f, VolumeOf(level), 3);
            // A further 0.6 s brings the total to 1.1 s, past the fade's end, and the volume holds
            // at 0.
            _player.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.6)));
            Assert.Equal(0f, VolumeOf(level));

            // Cueing the same kind again, as an undo in a level does, brings the tune back.
            MusicCueRequest.Raise(MusicKind.Level, false);
            // The assertion reads the same instance, so the tune is resumed rather than started
            // again.
            Assert.Equal(1f, VolumeOf(level));
        }

        [Fact]
        public void VolumeChangesAndMuteReachThePlayingTune()
        {
            MusicCueRequest.Raise(MusicKind.Menu);
            var menu = Playing("event:/Music/MainMenuMusic");

            _volume.Volume = 0.4f;
            MusicVolumeMultiplierChangeRequest.Raise(0.5f);
            // The set volume 0.4 times the multiplier 0.5 gives 0.2, compared to three decimals.
            Assert.Equal(0.2f, VolumeOf(menu), 3);

            _volume.IsEnabled = false;
            // Disabling gives 0 without touching Volume or the multiplier, so enabling again
            // restores 0.2.
            Assert.Equal(0f, VolumeOf(menu));
            _volume.IsEnabled = true;
            Assert.Equal(0.2f, VolumeOf(menu), 3);
        }

        [Fact]
        public void SuspendPausesAndResumeRestores()
        {
            MusicCueRequest.Raise(MusicKind.Menu);
            var menu = Playing("event:/Music/MainMenuMusic");
            bool paused;

            FmodEngine.FmodEngine.Suspend();
            menu.getPaused(out paused);
            Assert.True(paused);

            FmodEngine.FmodEngine.Resume();
            menu.getPaused(out paused);
            Assert.False(paused);
        }

        [Fact]
        public void SoundSetPlaysItsEventAtTheSetVolume()
        {
            _volume.Volume = 0.5f;
            // The sound set's own volume of 0.5 times the set volume of 0.5 gives 0.25 when it
            // plays.
            var click = new FmodSoundSet(FmodEngine.FmodEngine.GetEventDescription("event:/UI/Click"), 0.5f, _volume);

            click.Play();

            Assert.Equal(0.25f, VolumeOf(Playing("event:/UI/Click")), 3);
        }

        [Fact]
        public void MissingBankOrTuneLeavesTheGameSilent()
        {
            // An empty loader returns no stream; loading, looking up and playing what is missing
            // must not throw.
            FmodEngine.FmodEngine.LoadBank("Nowhere", new BankLoader());
            Assert.Null(FmodEngine.FmodEngine.GetTune("NowhereMusic"));
            new FmodSoundSet(FmodEngine.FmodEngine.GetEventDescription("event:/Nowhere"), 1, _volume).Play();

            // Crickets has no tune in the library, so nothing becomes current or plays.
            MusicCueRequest.Raise(MusicKind.Crickets);
            Assert.Null(_player.CurrentTune);
            Assert.False(_player.IsPlaying);

            // Unloading a bank also removes its tunes from lookup.
            FmodEngine.FmodEngine.UnloadBank("MainMenu");
            Assert.Null(FmodEngine.FmodEngine.GetTune("MainMenuMusic"));
        }
    }
}
