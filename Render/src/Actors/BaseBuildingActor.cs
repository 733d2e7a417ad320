/*
 * Shows a base building element, mapping each HeatLevelChanged event to one of four cues,
 * HeatLevel0 through HeatLevel3. Through IExplodeable, Explode plays the Exploded cue and drops
 * the Floor so the actor falls away. Dispose unsubscribes from the heat event and clears the
 * building reference before the base class disposes.
 */
using System;
using GalraLin;
using World.Elements.Enemies;

namespace Render.Actors
{
	public class BaseBuildingActor : Actor, IExplodeable
	{
		public BaseBuilding BaseBuilding { get; private set; }

		public BaseBuildingActor(BaseBuilding baseBuilding, string name)
			: base(baseBuilding, name)
		{
			BaseBuilding = baseBuilding;

			BaseBuilding.HeatLevelChanged += BaseBuilding_HeatLevelChanged;
		}

		public override void OnInitialized()
		{
			base.OnInitialized();

			// A new building starts with the cold, fully packed look, matching HeatLevel.None.
			Cue(new Cue(GameEvent.HeatLevel0, Element.Facing));
		}

		private void BaseBuilding_HeatLevelChanged(object sender, EventArgs e)
		{
			// Each of the four heat levels maps to its own cue; any other value plays nothing and
			// leaves the current animation in place.
			if (BaseBuilding.HeatLevel == HeatLevel.None)
			{
				Cue(new Cue(GameEvent.HeatLevel0, Element.Facing));
			}
			else if (BaseBuilding.HeatLevel == HeatLevel.Warm)
			{
				Cue(new Cue(GameEvent.HeatLevel1, Element.Facing));
			}
			else if (BaseBuilding.HeatLevel == HeatLevel.Hot)
			{
				Cue(new Cue(GameEvent.HeatLevel2, Element.Facing));
			}
			else if(BaseBuilding.HeatLevel == HeatLevel.VeryHot)
			{
				Cue(new Cue(GameEvent.HeatLevel3, Element.Facing));
			}
		}

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (BaseBuilding != null)
				{
					BaseBuilding.HeatLevelChanged -= BaseBuilding_HeatLevelChanged;
					// Cleared after unsubscribing, so a second Dispose call skips this block.
					BaseBuilding = null;
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		#region IExplodeable

		public void Explode()
		{
            Cue(new Cue(GameEvent.Exploded));
            // As with a RemoveFloor command, Floor is dropped to int.MinValue so nothing holds the
            // actor up after the explosion.
            Floor = int.MinValue;
		}
		#endregion
	}
}
