/*
 * The two screen shake strengths: Heavy and Light.
 */
namespace Render.Scenes
{
  public enum ScreenShakeType
  {
    Heavy,
    Light,
  }
}
