/*
 * States an active scene can be in: Normal, Resetting, Skipping or ReturnToMainMenu.
 */
namespace Render.Scenes
{
  public enum ActiveSceneState
  {
    Normal,
    Resetting,
    Skipping,
    ReturnToMainMenu
  }
}
