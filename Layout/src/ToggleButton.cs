using System;
using GalraLin;

namespace Layout
{
  /// <summary>
  /// Button with a check state.
  /// </summary>
  public class ToggleButton : Button
  {
    public event EventHandler IsCheckedChanged;

    private EventHandler Checked;
    private EventHandler Unchecked;

    /// <summary>
    /// Create a new instance of a <see cref="ToggleButton"/>.
    /// </summary>
    /// <param name="name">Name of ToggleButton.</param>
    public ToggleButton(string name) : base(name) { SetCheckState(); }

    /// <summary>
    /// Toggles the check state when the button is clicked.
    /// </summary>
    internal override void OnClick()
    {
      // Setting the property raises the check cues and events before the base click handling runs.
      IsChecked = !IsChecked;
      base.OnClick();
    }

    /// <summary>
    /// Event for handling checking.
    /// </summary>
    protected virtual void OnChecked()
    {
      // The cue depends on hover, so the visual matches whether the pointer is still over the
      // button.
      if (IsMouseOver)
      {
        Cue(new Cue(GameEvent.CheckedMousedOver));
      }
      else
      {
        Cue(new Cue(GameEvent.Checked));
      }
    }

    /// <summary>
    /// Event for handling unchecking.
    /// </summary>
    protected virtual void OnUnchecked()
    {
      if (IsMouseOver)
      {
        Cue(new Cue(GameEvent.UncheckedMousedOver));
      }
      else
      {
        Cue(new Cue(GameEvent.Unchecked));
      }
    }

    /// <summary>
    /// Empty on purpose here, so the check state changes on click only and the base release
    /// handling does not run.
    /// </summary>
    internal override void OnReleased()
    {
    }

    internal override void OnMouseLeave()
    {
      base.OnMouseLeave();

      if (IsChecked)
      {
        Cue(new Cue(GameEvent.Checked));
      }
      else
      {
        Cue(new Cue(GameEvent.Unchecked));
      }
    }

    internal override void OnMouseEnter()
    {
      base.OnMouseEnter();

      if (IsChecked)
      {
        Cue(new Cue(GameEvent.CheckedMousedOver));
      }
      else
      {
        Cue(new Cue(GameEvent.UncheckedMousedOver));
      }
    }

    private void SetCheckState()
    {
      if (IsChecked)
      {
        Checked?.Invoke(this, EventArgs.Empty);
        OnChecked();
      }
      else
      {
        Unchecked?.Invoke(this, EventArgs.Empty);
        OnUnchecked();
      }

      IsCheckedChanged?.Invoke(this, EventArgs.Empty);
    }

    private bool _isChecked;

    /// <summary>
    /// Indicates whether a button is currently checked. True if the button has been checked, 
    /// false otherwise. Default value is false.
    /// </summary>
    public bool IsChecked
    {
      get { return _isChecked; }
      set
      {
        // Events and cues fire only on an actual change, not on assigning the same value.
        if (_isChecked != value)
        {
          _isChecked = value;
          SetCheckState();
        }
      }
    }
  }
}
