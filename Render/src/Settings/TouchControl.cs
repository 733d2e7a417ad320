/*
 * Touch control schemes: Swipe, Dpad, DpadPlus or None.
 */
namespace Render.Settings
{
  public enum TouchControl
  {
    Swipe,
    Dpad,
    DpadPlus,
    None
  }
}
