using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Render.Actors.StretchPaintables
{
  public class GribTongue : TargetToTargetStretchPaintable
  {
    public GribTongue(string name, Direction direction) : base(name, direction)
    {

    }

    /// <summary>
    /// Zero gravity keeps the tongue fixed between its targets. The -100 sort modifier draws it
    /// behind the objects it joins.
    /// </summary>
    public override void OnInitialized()
    {
      base.OnInitialized();
      VisualManager.CueAnimation(new Cue(GameEvent.Extending, Direction), true);
      Gravity = Vector3.Zero;

      SortModifier = -100;
    }

    /// <summary>
    /// Vertical tongues measure from tile positions, so they are lengthened by half a tile going up
    /// and shortened by half a tile going down to meet the target.
    /// </summary>
    protected override void FindLength(Vector3 origin, Vector3 destination)
    {
      base.FindLength(origin, destination);

      //if its going up, we want to tack on half a tile
      if (Direction == Direction.North)
      {
        Length += RenderUtilities.TileHalfSize;
      }
      //if its going down, we want to tack off half a tile
      else if (Direction == Direction.South)
      {
        Length -= RenderUtilities.TileHalfSize;
      }
    }

    protected override void FindPosition()
    {
      base.FindPosition();

      if (Direction == Direction.South)
      {
        // Shifts the tongue up by half a tile so it lines up with the shortened downward length.
        Position -= new Vector3(0, RenderUtilities.TileHalfSize, 0);
      }
    }
  }
}
