/*
 * Base for input controllers that receive PlayerController move requests only while enabled. The
 * IsEnabled setter subscribes to or unsubscribes from PlayerController.MoveRequested and forwards
 * each request to the subclass's OnMoveRequested. A new controller starts disabled.
 */
using System;
using World.Elements.Player;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Render.Settings;

namespace Render.IOControllers
{
	public abstract class MovementController : IDisposable
	{
		/// <summary>
		/// Starts false, so nothing is subscribed until IsEnabled is set to true.
		/// </summary>
		private bool _isEnabled;

		public MovementController ()
		{
			// The player controller is captured once at construction and used for every later
			// subscribe and unsubscribe.
			this.PlayerController = PlayerController.Instance;
		}

		protected PlayerController PlayerController { get; private set; }

		void PlayerController_MoveRequested(object sender, World.Elements.Player.PlayerMoveRequestedEventArgs e)
		{
			this.OnMoveRequested(e);
		}

		protected abstract void OnMoveRequested(PlayerMoveRequestedEventArgs e);

		public bool IsEnabled
		{
			set
			{
				// Without this check, setting true twice would subscribe twice, and
				// OnMoveRequested would then run twice per request.
				if (this._isEnabled != value)
				{
					this._isEnabled = value;
					if (this._isEnabled)
					{
						this.PlayerController.MoveRequested += PlayerController_MoveRequested;
					}
					else
					{
						this.PlayerController.MoveRequested -= PlayerController_MoveRequested;
					}
				}
			}
		}

		#region IDisposable implementation

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (PlayerController != null)
			{
				// Disabling has to happen before the reference is nulled, because the setter needs
				// PlayerController to unsubscribe.
				this.IsEnabled = false;
				this.PlayerController = null;
			}
		}

		#endregion
	}
}
