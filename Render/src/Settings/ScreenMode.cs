/*
 * Display mode setting: the default mode or full screen.
 */
namespace Render.Settings
{
  public enum ScreenMode
  {
    Default,
    FullScreen
  }
}
