/*
 * Whether a value only moves to its target or goes and then returns.
 */
namespace Render.Scenes.Transitions
{
  public enum ValueOverTimeMovementType
  {
    Go,
    GoAndReturn
  }
}
