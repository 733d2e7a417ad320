/*
 * This test starts GameSettings on a loader with no save, changes and saves several settings, then
 * starts them again on the same loader. It checks that the new instance reads back the saved
 * values.
 */
using Render.Settings;
using Xunit;

namespace Render.Tests
{
    [Collection("Render")]
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAreReadOnTheNextStart()
        {
            var loader = new TestXMLLoader();
            // The same two flags and touch scheme are passed again on the second start, and the
            // loaded instance reports AllowFullscreen true and AllowExit false.
            GameSettings.Initialize(true, false, TouchControl.Dpad, loader);
            // With no save file the start values hold.
            Assert.Equal(TouchControl.Dpad, GameSettings.Instance.TouchControl);
            Assert.Equal(1.0f, GameSettings.Instance.MusicVolumeSettings.Volume);

            var settings = GameSettings.Instance;
            int touchChanges = 0;
            // The handler is attached to the first instance only, so it counts the one touch
            // scheme change from Dpad to Swipe.
            settings.TouchControlsChanged += (s, e) => touchChanges++;
            settings.TouchControl = TouchControl.Swipe;
            settings.ScreenMode = ScreenMode.FullScreen;
            settings.MusicVolumeSettings.Volume = 0.25f;
            // The music is disabled after its volume is set to 0.25, and the reload checks
            // RawVolume for that 0.25.
            settings.MusicVolumeSettings.IsEnabled = false;
            // The SFX volume is set to zero but not disabled, and on reload IsEnabled still reads
            // true.
            settings.SFXVolumeSettings.Volume = 0.0f;
            settings.Save();
            Assert.Equal(1, touchChanges);

            // The second start builds a new instance, which reads the settings save from the
            // loader's Files.
            GameSettings.Initialize(true, false, TouchControl.Dpad, loader);
            var loaded = GameSettings.Instance;
            Assert.NotSame(settings, loaded);
            Assert.Equal(TouchControl.Swipe, loaded.TouchControl);
            Assert.Equal(ScreenMode.FullScreen, loaded.ScreenMode);
            Assert.False(loaded.MusicVolumeSettings.IsEnabled);
            Assert.Equal(0.25f, loaded.MusicVolumeSettings.RawVolume);
            Assert.True(loaded.SFXVolumeSettings.IsEnabled);
            Assert.Equal(0.0f, loaded.SFXVolumeSettings.Volume);
            Assert.True(loaded.AllowFullscreen);
            Assert.False(loaded.AllowExit);
        }
    }
}
