using System;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using Render.TextWriter;

namespace Render.Scenes.UIs
{
  /// <summary>
  /// Shows beside a button the key (while a keyboard navigates) or the gamepad button (while a
  /// gamepad navigates) that presses it. Nothing shows under touch, for a button without that
  /// hotkey, for a null button, or while suppressed.
  /// </summary>
  public class HotkeyReminder : IDisposable
  {
    private Button _button;
    private TextBlock _reminderTextBlock;
    private bool _isShowingReminders;

    /// <summary>
    /// While true, ShowReminders shows nothing.
    /// </summary>
    public bool IsSuppressed { get; set; }

    public HotkeyReminder(Button button)
    {
      _button = button;
      ButtonNavigationState.ButtonNavigationDetected += ButtonNavigationState_ButtonNavigationDetected;
    }

    public void ShowReminders()
    {
      _isShowingReminders = true;
      RemoveReminder();

      if (IsSuppressed || _button == null)
        return;

      string hotkeyName = null;
      if (ButtonNavigationState.LastButtonNavigationKind == ButtonNavigationKind.Keyboard && _button.Hotkey.HasValue)
        hotkeyName = _button.Hotkey.Value.ToString();
      else if (ButtonNavigationState.LastButtonNavigationKind == ButtonNavigationKind.Gamepad && _button.HotButton.HasValue)
        hotkeyName = _button.HotButton.Value.ToString();

      if (hotkeyName == null)
        return;

      // The reminder takes the button's corner and is pushed past the button, below it on the top
      // edge and above it elsewhere.
      _reminderTextBlock = TextWriterFactory.GetTextBlock(hotkeyName);
      _reminderTextBlock.TextColor = Color.White;
      _reminderTextBlock.IsClickable = false;
      _reminderTextBlock.HorizontalJustification = _button.HorizontalJustification;
      _reminderTextBlock.VerticalJustification = _button.VerticalJustification;
      _reminderTextBlock.Margin = _button.Margin;
      int offset = _button.VerticalJustification == GalraLin.VerticalJustification.Top ? _button.ActualHeight : -_button.ActualHeight;
      _reminderTextBlock.Translation = new Point(_button.Translation.X, _button.Translation.Y + offset);
      LayoutManager.CorePanel.AddChild(_reminderTextBlock);
    }

    public void HideReminders()
    {
      _isShowingReminders = false;
      RemoveReminder();
    }

    private void RemoveReminder()
    {
      if (_reminderTextBlock != null)
      {
        LayoutManager.CorePanel?.RemoveChild(_reminderTextBlock);
        _reminderTextBlock.Dispose();
        _reminderTextBlock = null;
      }
    }

    private void ButtonNavigationState_ButtonNavigationDetected(object sender, EventArgs e)
    {
      // A change of input device swaps the reminder shown.
      if (_isShowingReminders)
        ShowReminders();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        ButtonNavigationState.ButtonNavigationDetected -= ButtonNavigationState_ButtonNavigationDetected;
        RemoveReminder();
        _button = null;
      }
    }
  }
}
