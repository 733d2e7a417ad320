/*
 * States a level can have on the selection screen, from Available through Disabled.
 */
namespace Render.Scenes.LevelSelection
{
  public enum LevelState
  {
    Available,
    Complete,
    Solved,
    Locked,
    Disabled
  }
}
