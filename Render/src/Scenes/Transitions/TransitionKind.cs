/*
 * Which way a scene transition runs: Out or In.
 */
namespace Render.Scenes.Transitions
{
  public enum TransitionKind
  {
    Out,
    In,
  }
}
