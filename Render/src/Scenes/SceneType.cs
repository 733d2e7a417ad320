/*
 * Kinds of scene, from Splash and menus through levels and endings to ExitGame.
 */
namespace Render.Scenes
{
  public enum SceneType
  {
    Splash,
    Title,
    MainMenu,
    Level,
    Victory,
    Skip,
    Intro,
    EndingMontage,
    Ending,
    ExitGame
  }
}
