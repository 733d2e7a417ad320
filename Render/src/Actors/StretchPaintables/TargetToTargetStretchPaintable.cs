using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore;
using World.Elements;

namespace Render.Actors.StretchPaintables
{
  /// <summary>
  /// A stretch sprite spanning two positionables, re-measured every time its position is computed
  /// so it follows targets that move.
  /// </summary>
  public class TargetToTargetStretchPaintable : StretchPaintable
  {
    public Positionable Target1 { get; private set; }
    public Positionable Target2 { get; private set; }

    public TargetToTargetStretchPaintable(string name, Direction direction) : base(name, direction)
    {

    }

    public void SetTargets(PaintableObject target1, PaintableObject target2)
    {
      // Sorts one step below the lower of the two targets so it draws beneath both.
      SortModifier = Math.Min(target1.SortModifier, target2.SortModifier) - 1;
      SetTargetPositions(target1, target2);
    }

    /// <summary>
    /// Sets the source and destination of the stretched sprite. Also finds the direction and stuff.
    /// </summary>
    /// <param name="target1"></param>
    /// <param name="target2"></param>
    public void SetTargetPositions(Positionable target1, Positionable target2)
    {
      //the scene didnt properly recycle it last time so we have to reset manually.
      if (IsExpired)
      {
        Recycle();
        Initialize();
      }
      Target1 = target1;
      Target2 = target2;


      FindLength(Target1.Position, Target2.Position);

      Activate();
    }

    public override void OnActivated()
    {
      //only doo the activation stuff if we have targets set
      if (Target1 != null && Target2 != null)
      {
        base.OnActivated();
      }
    }

    public override void OnRecycled()
    {
      base.OnRecycled();
      Target1 = Target2 = null;
    }

    protected override void FindPosition()
    {
      // Inactive instances may have null targets, so positioning stops here.
      if (!IsActive)
        return;

      Position = Target1.Position;

      // A downward sprite is anchored at the lower target so its bottom-justified span covers the
      // gap.
      if (Direction == Direction.South)
      {
        Position = new Vector3(Position.X, Target2.Position.Y, Position.Z);
      }

      FindLength(Target1.Position, Target2.Position);

      base.FindPosition();

      if (Direction == Direction.South)
      {
        // A quarter-tile lift is applied after the base positioning, so it is not overwritten.
        Position = new Vector3(Position.X, Position.Y - RenderUtilities.TileQuarterSize, Position.Z);
      }
    }
  }

}
