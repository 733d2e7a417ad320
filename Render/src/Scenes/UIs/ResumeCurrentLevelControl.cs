/*
 * Shows a resume button beside a level label made of three digit presenters: the current group
 * number, a fixed digit value and the current level number. The group and level numbers are read
 * once in the constructor from the LevelGroupCollection, so the label shows the level that was
 * current when the control was built. The button runs the caller's resume command and can also be
 * triggered with the gamepad Start button.
 */
using System;
using GalraLin;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Render.Scenes.LevelSelection;
using VisualCore;

namespace Render.Scenes.UIs
{
	public class ResumeCurrentLevelControl : Container
	{
		private LevelGroupCollection _levelGroupCollection;

		private BasicPanel _panel;
		public Button ResumeButton { get; private set; }

		private StackPanel _currentLevelStackPanel;
		private DigitPresenter _groupNumberDigit, _dashNumberDigit, _levelNumberDigit;

		public ResumeCurrentLevelControl(LevelGroupCollection levelGroupCollection, Action resumeCommand) : base("BigCircleButtonBorder")
		{
			_levelGroupCollection = levelGroupCollection;
			
			_panel = new BasicPanel();
			Child = _panel;

			ResumeButton = new Button("BigCircleButton", "ResumeButton");
			ResumeButton.HotButton = Buttons.Start;
			ResumeButton.HorizontalJustification = HorizontalJustification.Left;
			ResumeButton.Margin = RenderUtilities.TileHalfSize;
			ResumeButton.Command = resumeCommand;
			_panel.AddChild(ResumeButton);

			_currentLevelStackPanel = new StackPanel();
			_currentLevelStackPanel.HorizontalJustification = HorizontalJustification.Right;
			_currentLevelStackPanel.VerticalJustification = VerticalJustification.Center;
			_currentLevelStackPanel.Margin = RenderUtilities.TileQuarterSize;
			_currentLevelStackPanel.Orientation = Orientation.Horizontal;
			_panel.AddChild(_currentLevelStackPanel);

			_groupNumberDigit = new DigitPresenter(FontSize.Big);
			_groupNumberDigit.Paintable.Tint = new Color(51, 51, 51);
			_groupNumberDigit.VerticalJustification = VerticalJustification.Center;
			// Indices are zero-based and shown one-based; for example, group index 2 and level
			// index 4 display as 3 and 5.
			_groupNumberDigit.Digit = levelGroupCollection.CurrentGroupIndex + 1;
			_currentLevelStackPanel.AddChild(_groupNumberDigit);

			_dashNumberDigit = new DigitPresenter(FontSize.Big);
			_dashNumberDigit.Paintable.Tint = new Color(51, 51, 51);
			_dashNumberDigit.VerticalJustification = VerticalJustification.Center;
			_dashNumberDigit.Digit = 11;
			_currentLevelStackPanel.AddChild(_dashNumberDigit);

			_levelNumberDigit = new DigitPresenter(FontSize.Big);
			_levelNumberDigit.Paintable.Tint = new Color(51, 51, 51);
			_levelNumberDigit.VerticalJustification = VerticalJustification.Center;
			_levelNumberDigit.Digit = levelGroupCollection.CurrentLevelIndex + 1;
			// UseAlpha is turned on for the level digit only when the current level is a bonus
			// level.
			_levelNumberDigit.UseAlpha = levelGroupCollection.CurrentLevel.IsBonusLevel;
			_currentLevelStackPanel.AddChild(_levelNumberDigit);
		}

		protected override void Dispose(bool disposing)
		{
			// Children are disposed only when disposing is true, but the base Dispose runs in both
			// cases; each field is set to null after disposal, so a repeated call skips it.
			if (disposing)
			{
				if (_panel != null)
				{
					_panel.Dispose();
					_panel = null;
				}
				if (ResumeButton != null)
				{
					ResumeButton.Dispose();
					ResumeButton = null;
				}

				if (_currentLevelStackPanel != null)
				{
					_currentLevelStackPanel.Dispose();
					_currentLevelStackPanel = null;
				}
				if (_groupNumberDigit != null)
				{
					_groupNumberDigit.Dispose();
					_groupNumberDigit = null;
				}
				if (_dashNumberDigit != null)
				{
					_dashNumberDigit.Dispose();
					_dashNumberDigit = null;
				}
				if (_levelNumberDigit != null)
				{
					_levelNumberDigit.Dispose();
					_levelNumberDigit = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
