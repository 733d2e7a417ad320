/*
 * Provides the base for UI elements: layout settings, an optional solid fill, and mouse handling.
 * Changing Width, Height, Margin, Padding or either justification forwards to
 * LayoutManager.Invalidate, and Fill does not. CheckMouse runs each update with a shared handled
 * flag and a pointer position. It turns the hit test and PokeStateHolder state into mouse-over
 * changes and interaction sources. When the last interaction source is released on an enabled
 * element, Clicked is raised, unless the release was marked to ignore clicks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using VisualCore;

using GalraLin;
using FenraTro;

namespace Layout
{
	/// <seealso cref="VisualCore.Positionable" />
	/// <seealso cref="System.IDisposable" />
	public abstract class LayoutElement : Positionable, IDisposable
	{
		public bool IsClickable { get; set; } = true;
		/// <summary>
		/// When true, an element under the pointer marks the mouse as handled even while it is not
		/// pressed, so later elements in the same pass see isHandled set.
		/// </summary>
		public bool HandlesMouseWithMouseOver = true;
		public bool IsVisible { get; set; } = true;

		private bool _isEnabled;

		public virtual Point Translation { get; set; }

		private bool _isMouseOver;

		#region Rectangle
		private Rectangle _destinationRectangle;
		#endregion //Rectangle

		#region Margin
		private int _margin;
		#endregion //Margin

		#region Padding
		private int _padding;
		#endregion //Padding

		#region HorizontalJustification
		private HorizontalJustification _horizontalJustification;
		#endregion //HorizontalJustification

		#region VerticalJustification
		private VerticalJustification _verticalJustification;
		#endregion //VerticalJustification

		#region IsPressed
		private bool _isPressed;
		#endregion //IsPressed

		#region Fill
		private Color? _fill;
		#endregion //Fill
		
		public override VisualLayer VisualLayer
		{
			get
			{
				return VisualLayer.UI;
			}
		}

		public LayoutElement()
		{
			_isEnabled = true;
			// Invalidate is called here so that creating an element also goes through
			// LayoutManager.Invalidate.
			IsFlat = true;
			Invalidate();
		}

		public void Invalidate()
		{
			LayoutManager.Invalidate();
		}

		public abstract void Measure();
		public abstract void Arrange(Rectangle availableSpace);
		public abstract void Update(GameTime gameTime);

		public virtual void Cue(Cue cue)
		{
		}
		
		public virtual void Draw()
		{
			// The fill is drawn by stretching RenderUtilities.PointTexture over the destination
			// rectangle, shifted by Translation.
			if (Fill != null && IsVisible)
			{
				Rectangle fillRectangle = DestinationRectangle;
				fillRectangle.Offset(Translation);
				RenderUtilities.SpriteBatch.Draw(RenderUtilities.PointTexture, fillRectangle, _fill.Value);
			}
		}

		/// <summary>
		/// OnEnabled and OnDisabled run only when the value actually changes, so setting the same
		/// value twice gives no second callback.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					if (_isEnabled)
					{
						OnEnabled();
					}
					else
					{
						OnDisabled();
					}
				}
			}
		}

		/// <summary>
		/// Only AddInteractingSource and RemoveInteractingSource change this. OnPressed and
		/// OnReleased fire on real transitions only.
		/// </summary>
		public bool IsPressed
		{
			get
			{
				return _isPressed;
			}
			private set
			{
				if (_isPressed != value)
				{
					_isPressed = value;
					if (value)
					{
						OnPressed();
					}
					else
					{
						OnReleased();
					}
				}
			}
		}

		public bool IsMouseOver
		{
			get
			{
				return _isMouseOver;
			}
			protected set
			{
				if (_isMouseOver != value)
				{
					_isMouseOver = value;
					if (_isMouseOver)
					{
						OnMouseEnter();
					}
					else
					{
						OnMouseLeave();
					}
				}
			}
		}

		/// <summary>
		/// This is a flag set, so several sources can hold the element pressed at the same time. It
		/// counts as released only when all of them are gone.
		/// </summary>
		public InteractionSource InteractingSources { get; private set; }

		/// <summary>
		/// Adding a source that is already held changes nothing. Adding the first source sets
		/// IsPressed and runs OnPressed.
		/// </summary>
		public void AddInteractingSource(InteractionSource interactionSource)
		{
			if (interactionSource == InteractionSource.None)
			{
				return;
			}
			if ((InteractingSources & interactionSource) == 0)
			{
				InteractingSources |= interactionSource;
				IsPressed = true;
			}
		}

		/// <summary>
		/// Example: with only Mouse held, removing Mouse clears the flags and sets IsPressed to
		/// false. If the element is enabled and ignoreClick is false, it then raises Clicked. If
		/// another source is still held, the element stays pressed and no click occurs.
		/// </summary>
		public void RemoveInteractingSource(InteractionSource interactionSource, bool ignoreClick = false)
		{
			if (interactionSource == InteractionSource.None)
			{
				return;
			}
			if (InteractingSources.HasFlag(interactionSource))
			{
				InteractingSources &= ~interactionSource;
				if (InteractingSources == InteractionSource.None)
				{
					IsPressed = false;
					if (IsEnabled && !ignoreClick)
					{
						OnClick();
					}
				}
			}
		}

		public bool IsInteracting(InteractionSource interactionSource)
		{
			return (InteractingSources & interactionSource) != 0;
		}

		public event EventHandler Clicked;

		public override Rectangle DestinationRectangle
		{
			get
			{
				return _destinationRectangle;
			}
			set
			{
				_destinationRectangle = value;
			}
		}

		public override Vector3 Position
		{
			get
			{
				// X is GetDestinationCenterX plus Translation.X, and Y is the rectangle's Bottom
				// plus Translation.Y. This anchors the position at the bottom centre, and Z is
				// always 0.
				return new Vector3(GetDestinationCenterX() + this.Translation.X, DestinationRectangle.Bottom + this.Translation.Y, 0);
			}
			set
			{
				DestinationRectangle = new Rectangle(DestinationRectangle.Location, DestinationRectangle.Size);
			}
		}

		public int ActualWidth
		{
			get
			{
				return DestinationRectangle.Width;
			}
		}

		public int ActualHeight
		{
			get
			{
				return DestinationRectangle.Height;
			}
		}

		/// <summary>
		/// Width and Height start at Int32.MinValue. Their setters invalidate only when the value
		/// changes.
		/// </summary>
		int _width = Int32.MinValue;
		public int Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (_width != value)
				{
					_width = value;
					Invalidate();
				}
			}
		}

		int _height = Int32.MinValue;
		public int Height
		{
			get
			{
				return _height;
			}
			set
			{
				if (_height != value)
				{
					_height = value;
					Invalidate();
				}
			}
		}

		public HorizontalJustification HorizontalJustification
		{
			get
			{
				return _horizontalJustification;
			}
			set
			{
				if (_horizontalJustification != value)
				{
					_horizontalJustification = value;
					Invalidate();
				}
			}
		}

		public VerticalJustification VerticalJustification
		{
			get
			{
				return _verticalJustification;
			}
			set
			{
				if (_verticalJustification != value)
				{
					_verticalJustification = value;
					Invalidate();
				}
			}
		}

		public int Margin
		{
			get
			{
				return _margin;
			}
			set
			{
				if (_margin != value)
				{
					_margin = value;
					Invalidate();
				}
			}
		}

		public int Padding
		{
			get
			{
				return _padding;
			}
			set
			{
				if (_padding != value)
				{
					_padding = value;
					Invalidate();
				}
			}
		}

		public Color? Fill
		{
			get
			{
				return _fill;
			}
			set
			{
				if (_fill != value)
				{
					_fill = value;
				}
			}
		}

		public void CapturePoke()
		{
			PokeStateHolder.CaptureObject(this);
		}

		public void ReleasePoke()
		{
			PokeStateHolder.ReleaseCapture();
		}

		/// <summary>
		/// Example: DestinationRectangle at (100,50) with Translation (10,0) gives a hit box at
		/// (110,50). The position (130,70) then maps to (20,20).
		/// </summary>
		public Point GetRelativePoint(Point position)
		{
			Rectangle hitBox = DestinationRectangle;
			hitBox.Offset(Translation);
			return position - hitBox.Location;
		}

		/// <summary>
		/// isHandled is shared across the elements checked in one pass. Once one element sets it,
		/// later elements fail the hit test unless they hold the poke capture.
		/// </summary>
		public virtual void CheckMouse(ref bool isHandled, ref Point position)
		{
			if (!IsClickable || !IsVisible)
			{
				return;
			}
			Rectangle hitBox = DestinationRectangle;
			hitBox.Offset(Translation);
			// Because && binds tighter than ||, the capturing element passes on capture alone,
			// even outside its hit box or when isHandled is already set.
			if ((PokeStateHolder.CapturedObject == this) || IsVisible && IsEnabled && !isHandled && hitBox.Contains(position) && !PokeStateHolder.IsLockedOut(this))
			{
				IsMouseOver = true;
				// The poke has ended while the mouse was still interacting, so the mouse source is
				// removed. This can raise Clicked.
				if (IsInteracting(InteractionSource.Mouse) && !PokeStateHolder.IsPoking)
				{
					RemoveInteractingSource(InteractionSource.Mouse);
				}
				else if (!IsPressed && PokeStateHolder.IsPoking)
				{
					AddInteractingSource(InteractionSource.Mouse);
				}
				if (IsPressed || HandlesMouseWithMouseOver)
				{
					isHandled = true;
				}
			}
			else
			{
				IsMouseOver = false;
				// ignoreClick is true, so moving off the element drops the press without clicking.
				RemoveInteractingSource(InteractionSource.Mouse, true);
			}
		}

		internal virtual void OnClick() => Clicked?.Invoke(this, EventArgs.Empty);
		internal virtual void OnPressed()
		{
		}
		internal virtual void OnReleased()
		{
		}
		internal virtual void OnMouseLeave()
		{
		}
		internal virtual void OnMouseEnter()
		{
		}
		internal virtual void OnEnabled()
		{
		}
		internal virtual void OnDisabled()
		{
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion IDisposable
	}
}
