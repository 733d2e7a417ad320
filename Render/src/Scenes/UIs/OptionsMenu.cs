/*
 * Builds an options panel whose rows depend on the device: touch-control choices appear only when
 * a touch panel is connected, a fullscreen/windowed choice only when settings allow fullscreen,
 * and a restore-purchases button only when the ad controller can restore. Radio-button change
 * handlers write the selection straight into the shared GameSettings instance, and the volume
 * sliders are given that instance's volume settings objects. The close button saves the settings
 * and then raises Closed. The constructor links navigation nodes north and south in the order of
 * the rows that exist, so controller navigation skips absent rows.
 */
using System;
using GalraLin;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using TalteroAudio;
using Render.Ads;
using Render.IOControllers;
using Render.Scenes.LevelSelection;
using Render.Settings;
using Render.TextWriter;
using Strings;
using VisualCore;

namespace Render.Scenes.UIs
{
	public class OptionsMenu : BasicPanel
	{
		private GameSettings _gameSettings;
		private StackPanel _mainStackPanel;
		/// <summary>
		/// Stays null when the touch row is not built; SetInitialTouchControls and the margin logic
		/// test it to learn whether that row exists.
		/// </summary>
		private RadioButtonWithContentStackPanel _touchControlsStackPanel;
		/// <summary>
		/// Stays null when fullscreen is not allowed; SetInitialScreenControls and the margin logic
		/// test it to learn whether that row exists.
		/// </summary>
		private RadioButtonWithContentStackPanel _windowedOrFullscreenStackPanel;
		/// <summary>
		/// The three touch buttons share the first group and the two screen buttons share the
		/// second; each change handler reads IsChecked across its group's buttons to decide which
		/// setting to store.
		/// </summary>
		private RadioButtonGroup _touchControlTypeRadioButtonGroup, _windowedOrFullscreenRadioButtonGroup;

		private NineSliceBorder _touchControlBorder;

		private RadioButtonWithContent _swipeControl, _dpadRegularControl, _dpadPlusControl;

		private NineSliceBorder _fullscreenOrWindowedBorder;

		private RadioButtonWithContent _windowedControl, _fullscreenControl;

		private NineSliceBorder _soundSettingsBorder;
		private StackPanel _soundSettingsStackPanel;
		private VolumeSlider _sfxVolumeSlider, _musicVolumeSlider;

		private StackPanel _restorePurchasesStackPanel;
		private Button _restorePurchasesButton;
		private TextBlock _restorePurchasesTextBlock;

		private Button _cancelButton;

		public event EventHandler Closed;

		/// <summary>
		/// TouchControlNavigationNode, FullscreenOrWindowedNavigationNode and RestoreNavigationNode
		/// stay null when their rows are not built, so outside code that links to them must check
		/// for null.
		/// </summary>
		public ButtonNavigationNode TouchControlNavigationNode { get; private set; }
		public ButtonNavigationNode FullscreenOrWindowedNavigationNode { get; private set; }
		public ButtonNavigationNode SFXSliderNavigationNode { get; private set; }
		public ButtonNavigationNode MusicSliderNavigationNode { get; private set; }
		public ButtonNavigationNode CancelButtonNavigationNode { get; private set; } 
		public ButtonNavigationNode RestoreNavigationNode { get; private set; }
		public OptionsMenu()
		{
			_mainStackPanel = new StackPanel();
			_mainStackPanel.Orientation = Orientation.Vertical;
			_mainStackPanel.VerticalJustification = VerticalJustification.Center;
			_mainStackPanel.HorizontalJustification = HorizontalJustification.Center;
			AddChild(_mainStackPanel);

			// GameSettings.Instance is shared, so every change the handlers make lands on the same
			// object that the close button later saves.
			_gameSettings = GameSettings.Instance;

			_touchControlTypeRadioButtonGroup = new RadioButtonGroup();
			_windowedOrFullscreenRadioButtonGroup = new RadioButtonGroup();

			// The touch row is built only when the framework reports a connected touch panel;
			// otherwise its buttons, panel and navigation node stay null.
			if (TouchPanel.GetCapabilities().IsConnected)
			{
				_touchControlBorder = new NineSliceBorder();
				_touchControlBorder.HorizontalJustification = HorizontalJustification.Stretch;
				_mainStackPanel.AddChild(_touchControlBorder);

				_touchControlsStackPanel = new RadioButtonWithContentStackPanel();
				_touchControlsStackPanel.HorizontalJustification = HorizontalJustification.Left;
				_touchControlsStackPanel.VerticalJustification = VerticalJustification.Center;
				_touchControlBorder.Content = _touchControlsStackPanel;

				_swipeControl = new RadioButtonWithContent("SwipeButton", _touchControlTypeRadioButtonGroup);
				// All three touch buttons share this one handler, which ignores the sender and
				// re-reads every button in the group.
				_swipeControl.IsCheckedChanged += TouchControlToggleButton_Clicked;
				_touchControlsStackPanel.AddChild(_swipeControl);

				_dpadRegularControl = new RadioButtonWithContent("DpadButton", _touchControlTypeRadioButtonGroup);
				_dpadRegularControl.IsCheckedChanged += TouchControlToggleButton_Clicked;
				_touchControlsStackPanel.AddChild(_dpadRegularControl);

				_dpadPlusControl = new RadioButtonWithContent("DpadPlusButton", _touchControlTypeRadioButtonGroup);
				_dpadPlusControl.IsCheckedChanged += TouchControlToggleButton_Clicked;
				_touchControlsStackPanel.AddChild(_dpadPlusControl);

				// The node wraps the whole row, so the touch choices count as one stop in
				// north/south navigation.
				TouchControlNavigationNode = new ButtonNavigationNode(_touchControlsStackPanel);
			}

			if (GameSettings.Instance.AllowFullscreen)
			{
				_fullscreenOrWindowedBorder = new NineSliceBorder();
				_fullscreenOrWindowedBorder.HorizontalJustification = HorizontalJustification.Stretch;
				_mainStackPanel.AddChild(_fullscreenOrWindowedBorder);

				_windowedOrFullscreenStackPanel = new RadioButtonWithContentStackPanel();
				_windowedOrFullscreenStackPanel.HorizontalJustification = HorizontalJustification.Left;
				_windowedOrFullscreenStackPanel.VerticalJustification = VerticalJustification.Center;
				_fullscreenOrWindowedBorder.Content = _windowedOrFullscreenStackPanel;

				// Fullscreen is added before Windowed, so it appears first in the row.
				_fullscreenControl = new RadioButtonWithContent("Fullscreen", _windowedOrFullscreenRadioButtonGroup);
				_fullscreenControl.IsCheckedChanged += WindowedOrFullscreenToggleButton_Clicked;
				_windowedOrFullscreenStackPanel.AddChild(_fullscreenControl);

				_windowedControl = new RadioButtonWithContent("Windowed", _windowedOrFullscreenRadioButtonGroup);
				_windowedControl.IsCheckedChanged += WindowedOrFullscreenToggleButton_Clicked;
				_windowedOrFullscreenStackPanel.AddChild(_windowedControl);

				FullscreenOrWindowedNavigationNode = new ButtonNavigationNode(_windowedOrFullscreenStackPanel);
			}

			_soundSettingsBorder = new NineSliceBorder();
			_mainStackPanel.AddChild(_soundSettingsBorder);

			_soundSettingsStackPanel = new StackPanel();
			_soundSettingsStackPanel.Orientation = Orientation.Vertical;
			_soundSettingsStackPanel.HorizontalJustification = HorizontalJustification.Stretch;
			_soundSettingsStackPanel.VerticalJustification = VerticalJustification.Center;
			_soundSettingsBorder.HorizontalJustification = HorizontalJustification.Stretch;
			_soundSettingsBorder.Content = _soundSettingsStackPanel;

			// Each slider is bound to the matching volume settings object held by GameSettings.
			_sfxVolumeSlider = new VolumeSlider("SFXVolumeButton", _gameSettings.SFXVolumeSettings);
			_sfxVolumeSlider.HorizontalJustification = HorizontalJustification.Center;
			_soundSettingsStackPanel.AddChild(_sfxVolumeSlider);

			_musicVolumeSlider = new VolumeSlider("MusicVolumeButton", _gameSettings.MusicVolumeSettings);
			_musicVolumeSlider.HorizontalJustification = HorizontalJustification.Center;
			_soundSettingsStackPanel.AddChild(_musicVolumeSlider);

			_restorePurchasesStackPanel = new StackPanel();
			_restorePurchasesStackPanel.HorizontalJustification = HorizontalJustification.Center;
			_restorePurchasesStackPanel.Orientation = Orientation.Horizontal;
			// The restore row sits inside the sound panel, below the music slider, and is added
			// even when no restore button goes into it.
			_soundSettingsStackPanel.AddChild(_restorePurchasesStackPanel);

			// The ad controller is subscribed to only here; both handlers use
			// _restorePurchasesButton, which exists only when this branch runs.
			if (AdDisplayController.Instance.AdController.CanRestore)
			{
				AdDisplayController.Instance.AdController.AdsRestoringStarted += AdController_AdsRestoringStarted;
				AdDisplayController.Instance.AdController.AdsRestoringFinished += AdController_AdsRestoringFinished;

				_restorePurchasesButton = new Button("MiniCircleButton", "ResetButton");
				// The command only starts a restore; the button's enabled state and cues change
				// later through the Started and Finished events.
				_restorePurchasesButton.Command = () =>
				{
					AdDisplayController.Instance.AdController.TryRestore();
				};
				_restorePurchasesStackPanel.AddChild(_restorePurchasesButton);

				_restorePurchasesTextBlock = TextWriterFactory.GetTextBlock(VeltatiaStringsGetter.GetString(AdStringsType.Restore));
				_restorePurchasesTextBlock.VerticalJustification = VerticalJustification.Center;
				_restorePurchasesTextBlock.TextColor = new Color(73, 35, 18);
				_restorePurchasesTextBlock.Margin = RenderUtilities.TileQuarterSize;
				_restorePurchasesStackPanel.AddChild(_restorePurchasesTextBlock);
			}

			// Margins are adjusted only when there is no restore row; with neither optional row
			// the sound panel gets a full tile of margin, and with exactly one optional row that
			// row and the sound panel each get half a tile. When both rows exist, this block sets
			// no margin.
			if (!AdDisplayController.Instance.AdController.CanRestore)
			{
				if (_windowedOrFullscreenStackPanel == null && _touchControlsStackPanel == null)
				{
					_soundSettingsStackPanel.Margin = RenderUtilities.TileSize;
				}
				else if (_windowedOrFullscreenStackPanel != null && _touchControlsStackPanel == null)
				{
					_soundSettingsStackPanel.Margin = RenderUtilities.TileHalfSize;
					_windowedOrFullscreenStackPanel.Margin = RenderUtilities.TileHalfSize;
				}
				else if (_windowedOrFullscreenStackPanel == null && _touchControlsStackPanel != null)
				{
					_soundSettingsStackPanel.Margin = RenderUtilities.TileHalfSize;
					_touchControlsStackPanel.Margin = RenderUtilities.TileHalfSize;
				}
			}

			_cancelButton = new Button("MiniCircleButton", "Cancel");
			_cancelButton.Hotkey = Keys.Escape;
			_cancelButton.HotButton = Buttons.Y;
			_cancelButton.HorizontalJustification = HorizontalJustification.Right;
			_cancelButton.VerticalJustification = VerticalJustification.Top;
			// A negative margin of half the background's width pulls the button outward; for a
			// background 64 wide the margin is -32, so the button overlaps the panel's top-right
			// corner by half its size.
			_cancelButton.Margin = -((BackAndFrontPaintablePresenter)_cancelButton.Content).Background.Paintable.Width / 2;
			_cancelButton.Command = () =>
			{
				// Saving comes before raising Closed, so any listener that disposes the menu acts
				// after the settings are saved.
				_gameSettings.Save();
				Closed?.Invoke(this, EventArgs.Empty);
			};
			AddChild(_cancelButton);

			// These run after the change handlers are attached, so setting IsChecked here may run
			// the handlers and write the current setting back to GameSettings.
			SetInitialTouchControls();
			SetInitialScreenControls();

			//navigation nodes
			CancelButtonNavigationNode = new ButtonNavigationNode(_cancelButton);
			// The cancel button and both sliders always get nodes; from north to south the chain
			// runs cancel, touch row, screen row, SFX slider, music slider, restore button, with
			// any row that was not built left out.
			SFXSliderNavigationNode = new ButtonNavigationNode(_sfxVolumeSlider);
			MusicSliderNavigationNode = new ButtonNavigationNode(_musicVolumeSlider);

			// Every link is made in both directions, so moving south and then north returns to the
			// node you started from.
			if (TouchControlNavigationNode != null)
			{
				CancelButtonNavigationNode.Attach(TouchControlNavigationNode, Direction.South);
				TouchControlNavigationNode.Attach(CancelButtonNavigationNode, Direction.North);

				if (FullscreenOrWindowedNavigationNode != null)
				{
					TouchControlNavigationNode.Attach(FullscreenOrWindowedNavigationNode, Direction.South);
					FullscreenOrWindowedNavigationNode.Attach(TouchControlNavigationNode, Direction.North);
					FullscreenOrWindowedNavigationNode.Attach(SFXSliderNavigationNode, Direction.South);
					SFXSliderNavigationNode.Attach(FullscreenOrWindowedNavigationNode, Direction.North);
				}
				else
				{
					TouchControlNavigationNode.Attach(SFXSliderNavigationNode, Direction.South);
					SFXSliderNavigationNode.Attach(TouchControlNavigationNode, Direction.North);
				}
			}
			else if (FullscreenOrWindowedNavigationNode != null)
			{
				CancelButtonNavigationNode.Attach(FullscreenOrWindowedNavigationNode, Direction.South);
				FullscreenOrWindowedNavigationNode.Attach(CancelButtonNavigationNode, Direction.North);
				FullscreenOrWindowedNavigationNode.Attach(SFXSliderNavigationNode, Direction.South);
				SFXSliderNavigationNode.Attach(FullscreenOrWindowedNavigationNode, Direction.North);
			}
			else
			{
				CancelButtonNavigationNode.Attach(SFXSliderNavigationNode, Direction.South);
				SFXSliderNavigationNode.Attach(CancelButtonNavigationNode, Direction.North);
			}

			SFXSliderNavigationNode.Attach(MusicSliderNavigationNode, Direction.South);
			MusicSliderNavigationNode.Attach(SFXSliderNavigationNode, Direction.North);

			if (_restorePurchasesButton != null)
			{
				RestoreNavigationNode = new ButtonNavigationNode(_restorePurchasesButton);
				// The restore button, when present, is the southernmost node.
				MusicSliderNavigationNode.Attach(RestoreNavigationNode, Direction.South);
				RestoreNavigationNode.Attach(MusicSliderNavigationNode, Direction.North);
			}
		}

		/// <summary>
		/// On success the button gets the finished cue and stays disabled, because only the failure
		/// branch turns IsEnabled back on; on failure it is re-enabled and gets an error cue.
		/// </summary>
		private void AdController_AdsRestoringFinished(object sender, bool success)
		{
			if (success)
			{
				_restorePurchasesButton.Cue(new Cue(GameEvent.Finished));
			}
			else
			{
				_restorePurchasesButton.IsEnabled = true;
				_restorePurchasesButton.Cue(new Cue(GameEvent.GenericError));
			}
		}

		private void AdController_AdsRestoringStarted(object sender, EventArgs e)
		{
			_restorePurchasesButton.IsEnabled = false;
			// The busy cue goes to the button's content, whereas the finished and error cues in
			// the other handler go to the button itself.
			_restorePurchasesButton.Content.Cue(new Cue(GameEvent.Busy));
		}

		private void SetInitialTouchControls()
		{
			// Returns early when there is no touch movement or no touch row; a TouchControl value
			// other than the three handled here leaves every touch button unchecked.
			if (CharacterMovementController.Instance.TouchMovement == null || _touchControlsStackPanel == null)
			{
				return;
			}

			if (_gameSettings.TouchControl == Settings.TouchControl.Swipe)
			{
				_swipeControl.IsChecked = true;
			}
			else if (_gameSettings.TouchControl == Settings.TouchControl.Dpad)
			{
				_dpadRegularControl.IsChecked = true;
			}
			else if (_gameSettings.TouchControl == Settings.TouchControl.DpadPlus)
			{
				_dpadPlusControl.IsChecked = true;
			}
		}

		private void SetInitialScreenControls()
		{
			if (_windowedOrFullscreenStackPanel == null)
			{
				return;
			}

			// ScreenMode.Default checks Windowed, and any other ScreenMode value checks
			// Fullscreen.
			if (_gameSettings.ScreenMode == ScreenMode.Default)
			{
				_windowedControl.IsChecked = true;
			}
			else
			{
				_fullscreenControl.IsChecked = true;
			}
		}

		private void WindowedOrFullscreenToggleButton_Clicked(object sender, EventArgs e)
		{
			// Runs for a change on either button; FullScreen is stored only when the fullscreen
			// button is checked, and Default in every other case.
			if (_fullscreenControl.IsChecked)
			{
				_gameSettings.ScreenMode = ScreenMode.FullScreen;
			}
			else
			{
				_gameSettings.ScreenMode = ScreenMode.Default;
			}
		}

		private void TouchControlToggleButton_Clicked(object sender, EventArgs e)
		{
			// When none of the three buttons is checked, GameSettings.TouchControl is left
			// unchanged.
			if (_swipeControl.IsChecked)
			{
				_gameSettings.TouchControl = Settings.TouchControl.Swipe;
			}
			else if (_dpadRegularControl.IsChecked)
			{
				_gameSettings.TouchControl = Settings.TouchControl.Dpad;
			}
			else if (_dpadPlusControl.IsChecked)
			{
				_gameSettings.TouchControl = Settings.TouchControl.DpadPlus;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes from the ad controller whether or not the restore branch subscribed,
			// then detaches each radio button's handler before disposing that button.
			AdDisplayController.Instance.AdController.AdsRestoringStarted -= AdController_AdsRestoringStarted;
			AdDisplayController.Instance.AdController.AdsRestoringFinished -= AdController_AdsRestoringFinished;

			if (_touchControlTypeRadioButtonGroup != null)
			{
				_touchControlTypeRadioButtonGroup.Dispose();
				_touchControlTypeRadioButtonGroup = null;
			}
			if (_swipeControl != null)
			{
				_swipeControl.IsCheckedChanged -= TouchControlToggleButton_Clicked;
				_swipeControl.Dispose();
				_swipeControl = null;
			}
			if (_dpadRegularControl != null)
			{
				_dpadRegularControl.IsCheckedChanged -= TouchControlToggleButton_Clicked;
				_dpadRegularControl.Dispose();
				_dpadRegularControl = null;
			}
			if (_dpadPlusControl != null)
			{
				_dpadPlusControl.IsCheckedChanged -= TouchControlToggleButton_Clicked;
				_dpadPlusControl.Dispose();
				_dpadPlusControl = null;
			}

			if (_windowedControl != null)
			{
				_windowedControl.IsCheckedChanged -= WindowedOrFullscreenToggleButton_Clicked;
				_windowedControl.Dispose();
				_windowedControl = null;
			}
			if (_fullscreenControl != null)
			{
				_fullscreenControl.IsCheckedChanged -= WindowedOrFullscreenToggleButton_Clicked;
				_fullscreenControl.Dispose();
				_fullscreenControl = null;
			}

			if (_sfxVolumeSlider != null)
			{
				_sfxVolumeSlider.Dispose();
				_sfxVolumeSlider = null;
			}
			if (_musicVolumeSlider != null)
			{
				_musicVolumeSlider.Dispose();
				_musicVolumeSlider = null;
			}

			if (_cancelButton != null)
			{
				_cancelButton.Dispose();
				_cancelButton = null;
			}

			// Each field is set to null after it is disposed, so the null checks make a second
			// Dispose call skip these children.
			if (_mainStackPanel != null)
			{
				_mainStackPanel.Dispose();
				_mainStackPanel = null;
			}

			if (_soundSettingsBorder != null)
			{
				_soundSettingsBorder.Dispose();
				_soundSettingsBorder = null;
			}

			if (_soundSettingsStackPanel != null)
			{
				_soundSettingsStackPanel.Dispose();
				_soundSettingsStackPanel = null;
			}
			base.Dispose(disposing);
		}
	}
}
