/*
 * Owns the four input controllers for character movement as one shared instance. It reapplies
 * their enabled states whenever GameSettings raises TouchControlsChanged. Keyboard and gamepad are
 * always enabled. GameSettings.TouchControl picks either swipe touch or the four-button pad, never
 * both.
 */
using System;
using World.Elements.Player;
using Render.Settings;

namespace Render.IOControllers
{
	public class CharacterMovementController : IDisposable
    {
		private GameSettings _gameSettings;
		private KeyboardMovementController _keyboardMovement = new KeyboardMovementController();
		private GamePadMovementController _gamePadMovement = new GamePadMovementController();
		private TouchMovementController _touchMovement = new TouchMovementController();
		private FourButtonMovementController _fourButtonMovement = new FourButtonMovementController();

        private CharacterMovementController()
        {
            // The instance subscribes to the settings singleton for its whole lifetime, until
            // Dispose.
            _gameSettings = GameSettings.Instance;
            _gameSettings.TouchControlsChanged += _gameSettings_TouchControlsChanged;
            SetControllerIsEnabledStates();
        }

		private void SetControllerIsEnabledStates()
		{
			// Field initializers run before the constructor body, so the controllers already exist
			// when the constructor calls this.
			if (TouchMovement == null) { return; }
			KeyboardMovement.IsEnabled = true;
			GamePadMovement.IsEnabled = true;
			// Swipe enables touch and disables the buttons, and Dpad and DpadPlus do the reverse.
			// Any other value leaves both unchanged.
			switch (_gameSettings.TouchControl)
			{
				case Settings.TouchControl.Swipe:
					TouchMovement.IsEnabled = true;
					FourButtonMovement.IsEnabled = false;
					break;
				case Settings.TouchControl.Dpad:
				case Settings.TouchControl.DpadPlus:
					TouchMovement.IsEnabled = false;
					FourButtonMovement.IsEnabled = true;
					break;
			}
		}

        /// <summary>
        /// The static initializer builds the only instance. The private constructor prevents
        /// others.
        /// </summary>
        static CharacterMovementController instance = new CharacterMovementController();
        public static CharacterMovementController Instance
        {
            get
            {
                return instance;
            }
        }

		void _gameSettings_TouchControlsChanged (object sender, System.EventArgs e)
		{
			SetControllerIsEnabledStates();
		}

		#region Properties

		public KeyboardMovementController KeyboardMovement
		{
            get
            {
                return _keyboardMovement;
            }
        }

		public GamePadMovementController GamePadMovement
		{
            get
            {
                return _gamePadMovement;
            }
        }

		public TouchMovementController TouchMovement
		{
			get
			{
				return _touchMovement;
			}
		}

		public FourButtonMovementController FourButtonMovement
		{
			get
			{
				return _fourButtonMovement;
			}
		}

		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the settings subscription is released, and the four controllers keep their
			// current enabled states.
			if (_gameSettings != null)
			{
				_gameSettings.TouchControlsChanged -= _gameSettings_TouchControlsChanged;
				_gameSettings = null;
			}
		}

		#endregion
    }
}
