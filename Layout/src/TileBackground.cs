/*
 * Renders a scrolling tiled background by drawing a grid of tiles once into an offscreen render
 * target during Arrange. Draw then copies a window of that target, shifted by a scroll position.
 * Update advances that position with a speed that accelerates up to the ScrollSpeed cap. Nothing
 * appears until Arrange has run at least once. The scroll position wraps at one tile, so the
 * shifted window stays inside the extra tiles rendered around the available space.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;

namespace Layout
{
  /// <summary>
  /// Tiled background.
  /// </summary>
  public class TileBackground : LayoutElement
  {
    /// <summary>
    /// Update multiplies speeds by elapsed seconds, so this is half a tile per second on each axis.
    /// </summary>
    public static Vector2 StandardScrollSpeed { get; } =
      new Vector2(RenderUtilities.TileHalfSize, RenderUtilities.TileHalfSize);

    public Color BackgroundColor { get; set; } = new Color(37, 56, 84);

    public BasicPaintable TilePaintable { get; private set; }
    public RenderTarget2D RenderTarget { get; private set; }
    /// <summary>
    /// Lowering the cap below the current speed clamps that axis at once and stops its
    /// acceleration. Otherwise that axis resumes accelerating and ramps up to the new cap in
    /// Update.
    /// </summary>
    public Vector2 ScrollSpeed
    {
      set
      {
        _maxSpeed = value;

        float x = _currentSpeed.X;
        float y = _currentSpeed.Y;

        float accelerationX = _acceleration.X;
        float accelerationY = _acceleration.Y;

        if (_currentSpeed.X > _maxSpeed.X)
        {
          x = _maxSpeed.X;
          accelerationX = 0;
        }
        else
        {
          accelerationX = _accelarationConstant;
        }

        if (_currentSpeed.Y > _maxSpeed.Y)
        {
          y = _maxSpeed.Y;
          accelerationY = 0;
        }
        else
        {
          accelerationY = _accelarationConstant;
        }

        _acceleration = new Vector2(accelerationX, accelerationY);
        _currentSpeed = new Vector2(x, y);
      }
    }

    public Point Offset
    {
      get { return _offset; }
    }

    /// <summary>
    /// In pixels per second squared. Starting from rest, 16 px/s is reached after 0.5 s.
    /// </summary>
    private float _accelarationConstant = 32.0f;
    private Rectangle _sourceRectangle;

    private Vector2 _currentSpeed;
    private Vector2 _maxSpeed;
    private Vector2 _acceleration;
    private Vector2 _scrollPosition;
    private Point _offset;

    public TileBackground() : this("BackgroundTile") { }

    public TileBackground(string tileName)
    {
      TilePaintable = new BasicPaintable(tileName, VisualLayer.UI);
      HorizontalJustification = HorizontalJustification.Stretch;
      VerticalJustification = VerticalJustification.Stretch;
    }

    /// <summary>
    /// Int32.MinValue marks an unset Width or Height, which is reported as 0 here.
    /// </summary>
    public override void Measure()
    {
      int width = 0;
      int height = 0;

      if (Width != Int32.MinValue)
      {
        width = Width;
      }

      if (Height != Int32.MinValue)
      {
        height = Height;
      }

      DestinationRectangle = new Rectangle(0, 0, width, height);
    }

    /// <summary>
    /// Each call rebuilds the whole render target, so the tiles are redrawn only when the layout is
    /// arranged again, not every frame.
    /// </summary>
    public override void Arrange(Rectangle availableSpace)
    {
      int width = availableSpace.Width;
      int height = availableSpace.Height;

      if (Width != Int32.MinValue)
      {
        width = Width;
      }

      if (Height != Int32.MinValue)
      {
        height = Height;
      }

      // Note: Technically the size for the tile should relate to the size
      // of the original source texture, not the piece of the texture we're
      // drawing.  Otherwise scaling the animation frame won't scale the gaps,
      // you'll just have more visible elements.
      _sourceRectangle = new Rectangle(0, 0, width, height);

      // Sets the Destination rectangle for the background.
      Span xSpan = LayoutUtilities.Justify(availableSpace.X, availableSpace.Width, Padding,
        width, Margin, HorizontalJustification);

      Span ySpan = LayoutUtilities.Justify(availableSpace.Y, availableSpace.Height, Padding,
        height, Margin, VerticalJustification);

      DestinationRectangle = new Rectangle(xSpan.Position, ySpan.Position, xSpan.Length, ySpan.Length);

      // Set the render target and start drawing the background.
      int renderWidth = availableSpace.Width + TilePaintable.Width;

      if (availableSpace.Width % TilePaintable.Width != 0)
      {
        renderWidth += TilePaintable.Width;
      }

      int renderHeight = availableSpace.Height + TilePaintable.Height;

      if (availableSpace.Height % TilePaintable.Height != 0)
      {
        renderHeight += TilePaintable.Height;
      }

      // Arrange can run repeatedly, so the previous target is released before it is replaced.
      RenderTarget?.Dispose();
      RenderTarget = new RenderTarget2D(RenderUtilities.GraphicsDevice, renderWidth, renderHeight);
      RenderUtilities.GraphicsDevice.SetRenderTarget(RenderTarget);
      // PointClamp samples nearest-neighbour, so tiles keep hard pixel edges.
      RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp);
      RenderUtilities.GraphicsDevice.Clear(BackgroundColor);

      int horizontalCount = renderWidth / TilePaintable.Width;

      horizontalCount += Offset.X % TilePaintable.Width;

      int verticalCount = renderHeight / TilePaintable.Height;

      verticalCount += Offset.Y % TilePaintable.Height;

      for (int y = 0; y < verticalCount; y++)
      {
        for (int x = 0; x < horizontalCount; x++)
        {
          // Only cells accepted by IsOdd get a tile. The other cells keep the cleared
          // BackgroundColor, which gives an alternating pattern.
          if (OddityUtilities.IsOdd(y, x))
          {
            // Draws everything onto a rendertarget that can then
            // be drawn onto an actual screen.
            RenderUtilities.SpriteBatch.Draw(
              TilePaintable.VisualManager.VisualSource.GetTexture(),
              new Rectangle(
                (x * TilePaintable.Width) - Offset.X,
                (y * TilePaintable.Height) - Offset.Y,
                TilePaintable.Width,
                TilePaintable.Height),
              TilePaintable.VisualManager.CurrentAnimation.CurrentFrame.SourceRectangle,
              Color.White);
          }
        }
      }
      RenderUtilities.SpriteBatch.End();
      // Restores the back buffer so later drawing goes to the screen rather than this texture.
      RenderUtilities.GraphicsDevice.SetRenderTarget(null);
    }

    public override void Update(GameTime gameTime)
    {
      // Integrates acceleration, then clamps each axis at its cap and zeroes that axis's
      // acceleration.
      _currentSpeed += _acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;

      if (_currentSpeed.X > _maxSpeed.X)
      {
        _currentSpeed = new Vector2(_maxSpeed.X, _currentSpeed.Y);
        _acceleration = new Vector2(0, _acceleration.Y);
      }

      if (_currentSpeed.Y > _maxSpeed.Y)
      {
        _currentSpeed = new Vector2(_currentSpeed.X, _maxSpeed.Y);
        _acceleration = new Vector2(_acceleration.X, 0);
      }

      Vector2 displacementToAdd = _currentSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

      _scrollPosition += displacementToAdd;
      // Wrapping at the tile size keeps the offset below one tile. For tile 32, a position of 30
      // plus 5 becomes 3, which matches the repeating pattern.
      _scrollPosition = new Vector2(
        _scrollPosition.X % TilePaintable.Width,
        _scrollPosition.Y % TilePaintable.Height);
    }

    public override void Draw()
    {
      // Nothing is drawn before the first Arrange creates the target.
      if (RenderTarget == null)
      {
        return;
      }

      // The source window is shifted only for this draw and then shifted back, so _sourceRectangle
      // stays anchored at the origin between frames.
      _sourceRectangle.Offset(_scrollPosition);

      RenderUtilities.SpriteBatch.Draw(RenderTarget, DestinationRectangle, _sourceRectangle, Color.White);

      _sourceRectangle.Offset(-_scrollPosition.X, -_scrollPosition.Y);
    }

    protected override void Dispose(bool disposing)
    {
      // Both references are set to null after disposal, so a second Dispose call skips them.
      if (disposing && TilePaintable != null)
      {
        TilePaintable.Dispose();
        TilePaintable = null;
      }

      if (disposing && RenderTarget != null)
      {
        RenderTarget.Dispose();
        RenderTarget = null;
      }

      base.Dispose(disposing);
    }
  }
}
