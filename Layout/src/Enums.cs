using System;

namespace Layout
{
  /// <summary>
  /// Determines how an element is aligned with respect to the container element.
  /// </summary>
  public enum Justification
  {
    Near,
    Center,
    Far,
    Stretch
  }

  /// <summary>
  /// Source of event to be handled.
  /// </summary>
  [Flags]
  public enum InteractionSource
  {
    None = 0,
    Mouse = 1,
    Focus = 2,
    Hotkey = 4,
    HotButton = 8
  }
}
