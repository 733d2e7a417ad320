using GalraLin;
using VisualCore;

namespace Layout
{
  /// <summary>
  /// An element for the v2 GUI navigator that can be selected for interaction (<see cref="ButtonBase"/>).
  /// </summary>
  public interface IButtonNavigable
  {
    Positionable Positionable { get; }
    bool IsVisible { get; }
    /// <summary>
    /// Set-only: the navigator sets focus and does not read it back through this contract.
    /// </summary>
    bool IsFocused { set; }
    /// <summary>
    /// Whether gaining focus also presses the element.
    /// </summary>
    bool AllowPressOnFocus { get; }

    /// <summary>
    /// Move to the next position.
    /// </summary>
    /// <param name="direction">A direction to move.</param>
    void Move(Direction direction);

    /// <summary>
    /// Press a uniquely identifiable element.
    /// </summary>
    void Press();

    /// <summary>
    /// Release a uniquely identifiable element.
    /// </summary>
    void Release();
  }
}
