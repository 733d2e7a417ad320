/*
 * Paintable whose size along one axis is a computed Length, so the Fill stretch draws it as a bar
 * between two points. The constructor fixes Orientation from the given direction and starts
 * Direction at West or North. FindLength later replaces Direction using the sign of the gap
 * between origin and destination and sets the justification. When visuals load, a Firing animation
 * is cued in whatever Direction is current at that moment.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;

namespace Render.Actors.StretchPaintables
{
  public abstract class StretchPaintable : PaintableObject
  {
    public int Length { get; protected set; }
    public Orientation Orientation { get; private set; }
    public Direction Direction { get; private set; }

    /// <summary>
    /// Along the orientation axis the size is Length; across it, the base size is kept.
    /// </summary>
    public override int Width
    {
      get
      {
        if (Orientation == Orientation.Vertical)
        {
          return base.Width;
        }

        return Length;
      }
    }

    public override int Height
    {
      get
      {
        if (Orientation == Orientation.Horizontal)
        {
          return base.Height;
        }

        return Length;
      }
    }

    /// <summary>
    /// The direction argument only chooses the orientation. Direction stays West or North until
    /// FindLength sets it from the actual endpoints.
    /// </summary>
    public StretchPaintable(string name, Direction direction) : base(name)
    {
      Orientation = DirectionUtilities.GetOrientationFromDirection(direction);
      if (Orientation == Orientation.Horizontal)
      {
        Direction = Direction.West;
      }
      else
      {
        Direction = Direction.North;
      }

      VisualManager.Loaded += VisualManager_Loaded;


    }

    public override void OnInitialized()
    {
      base.OnInitialized();
      // Fills its rectangle, so Length stretches the sprite along either axis.
      WarpingOptions.Stretch = Stretch.Fill;
    }


    /// <summary>
    /// Truncates the gap to an int, and its sign picks the direction. Example: horizontal, origin X
    /// 100, destination X 40 gives Length -60, so Direction becomes West with Right justification,
    /// and Length then becomes 60. Vertical gaps always use Bottom justification.
    /// </summary>
    protected virtual void FindLength(Vector3 origin, Vector3 destination)
    {
      if (Orientation == Orientation.Horizontal)
      {
        Length = (int)(destination.X - origin.X);

        if (Length >= 0)
        {
          Direction = Direction.East;
          HorizontalJustification = HorizontalJustification.Left;
        }
        else
        {
          Direction = Direction.West;
          HorizontalJustification = HorizontalJustification.Right;
        }
      }
      else
      {
        Length = (int)(destination.Y - origin.Y);

        if (Length >= 0)
        {
          Direction = Direction.South;
        }
        else
        {
          Direction = Direction.North;
        }

        VerticalJustification = VerticalJustification.Bottom;
      }

      // Length is always stored as a positive value; the sign survives only in Direction.
      if (Length < 0)
      {
        Length = Math.Abs(Length);
      }
    }

    private void VisualManager_Loaded(object sender, EventArgs e)
    {
      // Loops the Firing animation in the Direction current when loading finishes.
      VisualManager.CueAnimation(new Cue(GameEvent.Firing, Direction), true);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (VisualManager != null)
        {
          VisualManager.Loaded -= VisualManager_Loaded;
        }
      }
      base.Dispose(disposing);
    }
  }

}
