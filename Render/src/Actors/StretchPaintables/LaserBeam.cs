/*
 * Draws a stretched beam between two positionables that lives for one play of its Firing
 * animation. The constructor aims the beam at both targets, which measures and activates it, and
 * subscribes to animation end; any animation ending then expires the beam.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;

namespace Render.Actors.StretchPaintables
{
  public class LaserBeam : TargetToTargetStretchPaintable
  {
    Vector3 _previousTurretPosition;

    public LaserBeam(string name, Positionable target1, Positionable target2, Direction direction) : base(name, direction)
    {
      // Sorts the beam behind its neighbours. SetTargetPositions leaves this value alone, unlike
      // SetTargets, which would replace it.
      SortModifier = -100;

      _previousTurretPosition = target1.Position;

      SetTargetPositions(target1, target2);

      // Every AnimationEnded expires the beam, so its lifetime is one run of the Firing cue from
      // OnInitialized. Dispose removes this handler.
      VisualManager.AnimationEnded += VisualManager_AnimationEnded;
    }

    public override void OnInitialized()
    {
      base.OnInitialized();
      VisualManager.CueAnimation(new Cue(GameEvent.Firing, Direction), true);

      Gravity = Vector3.Zero;
      Tint = Color.White;
    }

    protected override void FindLength(Vector3 origin, Vector3 destination)
    {
      base.FindLength(origin, destination);

      

      // After the base sets Length to the absolute Y distance, vertical beams gain half a tile.
      // For example, a 64 unit gap becomes 64 plus TileHalfSize.
      if (DirectionUtilities.IsVerticalDirection(Direction))
      {
        Length += RenderUtilities.TileHalfSize;
      }
    }

    private void VisualManager_AnimationEnded(object sender, EventArgs e)
    {
      Expire();
    }


    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {


        if (VisualManager != null)
        {
          VisualManager.AnimationEnded -= VisualManager_AnimationEnded;
        }
      }

      base.Dispose(disposing);
    }

  }
}
