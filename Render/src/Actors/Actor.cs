/*
 * Binds a world Element to its on-screen representation. The constructor registers the actor as
 * the element's VisualData and subscribes to the element's destroy, move, location and
 * scripted-command events, to the visual manager's animation events and to global events. Each
 * handler turns those events into animation cues, hops, or changes to Floor, Momentum, Gravity and
 * Position. For elements that can undo, an UndoStateManager is created: OnUndoStateRequested
 * writes a keyed snapshot of activity, animation cue and timing, and physics values, and OnUndoing
 * reads the same keys back to restore them. Dispose removes the subscriptions and releases the
 * undo manager.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using VisualCore;
using VisualCore.Events;
using World.Elements;
using World.Elements.Events;
using VisualCore.Particles;
using World.Scripting;
using World.Undo;
using VisualCore.Animation;

namespace Render.Actors
{
	public class Actor : PaintableObject, IDisposable
	{
		public Element Element { get; private set; }
		/// <summary>
		/// Stays null unless the element reports CanUndo, so derived classes must check it before
		/// use.
		/// </summary>
		protected UndoStateManager UndoStateManager { get; private set; }
		/// <summary>
		/// Read live from the element each time rather than cached, so it always matches the
		/// element's current tile.
		/// </summary>
		public Point TilePosition { get { return Element.MapLocation; } }

		public Actor(Element element, string name) : base(name)
		{
			Element = element;
			// Lets code holding only the Element reach this actor.
			Element.VisualData = this;
			Element.Destroyed += Element_Destroyed;
			Element.MovingStarted += Element_MovingStarted;
			Element.MovingFinished += Element_MovingFinished;
			Element.LocationMoved += Element_LocationMoved;
			Element.ScriptedCommandOccurred += Element_ScriptedCommandOccurred;

			VisualManager.AnimationEnded += VisualManager_AnimationEnded;
			VisualManager.AnimationChanged += VisualManager_AnimationChanged;
			// Every global event reaches this actor; OnGlobalEventOccurred filters them by tile.
			EventAggregator.Subscribe<GlobalEventArgs>(OnGlobalEventOccurred);

			// The two undo handlers are only wired here, so OnUndoing and OnUndoStateRequested can
			// only run through this manager, and their unchecked UndoStateManager uses are reached
			// only when it exists.
			if (element.CanUndo)
			{
				UndoStateManager = new UndoStateManager();
				UndoStateManager.UndoStateAddRequested += UndoStateManager_UndoStateAddRequested;
				UndoStateManager.Undoing += UndoStateManager_Undoing;
			}
		}

		private void Element_LocationMoved(object sender, EventArgs e)
		{
			// The position is recomputed from the new tile before Invalidate, so the redraw uses
			// it.
			FindPosition();
			Invalidate();
		}

		/// <summary>
		/// Maps each scripted command kind onto a cue in the element's current facing; kinds not
		/// listed here do nothing. Hop and Spin use the command's own Direction for the hop, and
		/// Spin plays both a hop and a Spin cue.
		/// </summary>
		internal virtual void OnElementScriptedCommandOccurred(ScriptedCommand command)
		{
			//simple cases - boolean drawable states

			if(command.CommandKind == CommandKind.RestoreFloor)
			{
				// RestoreFloor puts the floor back at ground level, zero; RemoveFloor drops it to
				// int.MinValue so nothing can stand on it.
				Floor = 0;
			}
			else if(command.CommandKind == CommandKind.RemoveFloor)
			{
				Floor = int.MinValue;
			}

			//we could check for state here or something, but it feels cleanest to pull the logic out to state observers

			else if(command.CommandKind == CommandKind.Unpause)
			{
				Cue(new Cue(GameEvent.Unpause, Element.Facing));
			}
			else if(command.CommandKind == CommandKind.Pause)
			{
                Cue(new Cue(GameEvent.Pause, Element.Facing));
			}
            else if (command.CommandKind == CommandKind.Hop)
            {
                Hop(command.Direction);
            }
			else if (command.CommandKind == CommandKind.Alert)
            {
                Cue(new Cue(GameEvent.Threatened, Element.Facing));
            }
            else if (command.CommandKind == CommandKind.Attack)
			{
				Cue(new Cue(GameEvent.Attacking, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Idle)
			{
				Cue(new Cue(GameEvent.Idle, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Rest)
            {
                Cue(new Cue(GameEvent.Sleeping, Element.Facing));
            }
			else if(command.CommandKind == CommandKind.Spin)
			{
				Hop(command.Direction);
				Cue(new Cue(GameEvent.Spin, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Yawn)
			{
				Cue(new Cue(GameEvent.Waking, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Repel)
			{
				Cue(new Cue(GameEvent.Repel, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Writhe)
			{
				Cue(new Cue(GameEvent.Panic, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Bounce)
			{
				Cue(new Cue(GameEvent.Bounced, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Trigger)
			{
				Cue(new Cue(GameEvent.Activated, Element.Facing));
            }
			else if (command.CommandKind == CommandKind.Look)
            {
                Cue(new Cue(GameEvent.Look, Element.Facing));
            }
			else if (command.CommandKind == CommandKind.ChargingUp)
            {
                Cue(new Cue(GameEvent.ChargingUp, Element.Facing));
            }
			else if(command.CommandKind == CommandKind.Launch)
			{
                Cue(new Cue(GameEvent.FlyingAway, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Fall)
			{
				Cue(new Cue(GameEvent.Fall, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Flip)
			{
                Cue(new Cue(GameEvent.Flip, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Remove)
			{
				Cue(new Cue(GameEvent.Destroyed, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Explode)
			{
				// Explode is shown with the WalkStarted cue, not a cue of its own.
				Cue(new Cue(GameEvent.WalkStarted, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Stomp)
			{
				Cue(new Cue(GameEvent.Stomp, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Celebrate)
			{
				Cue(new Cue(GameEvent.Celebrate, Element.Facing));
			}
			else if (command.CommandKind == CommandKind.Horrified)
			{
				Cue(new Cue(GameEvent.Horrified, Element.Facing));
			}

		}

		private void Element_ScriptedCommandOccurred(object sender, ScriptedCommand e)
		{
			OnElementScriptedCommandOccurred(e);
		}

		void UndoStateManager_UndoStateAddRequested(object sender, EventArgs e)
		{
			OnUndoStateRequested();
		}

		void UndoStateManager_Undoing(object sender, EventArgs e)
		{
			OnUndoing();
		}

		protected virtual void OnUndoing()
		{
			// Each key read here must have been written by OnUndoStateRequested; the conditional
			// Cue and CurrentAnimationTime reads below mirror the conditional writes there.
			var newIsExpired = UndoStateManager.Undo<bool>("IsExpired");
			// Expire or Recycle runs only when the stored flag differs from the current one, so an
			// unchanged actor is not expired or recycled again.
			if(IsExpired != newIsExpired)
			{
				if(newIsExpired)
				{
					Expire();
				}
				else
				{
					Recycle();
				}
			}

			var newAlive = UndoStateManager.Undo<bool>("IsActive");
			if(IsActive != newAlive)
			{
				if(newAlive)
				{
					Activate();
				}
				else
				{
					Deactivate();
				}
			}

			// The UndoMoved cue is raised at the element's tile before Position is reset, so the
			// effect starts from where the actor stood.
			var newPosition = UndoStateManager.Undo<Vector3>("Position");
			if(newPosition != Position)
			{
                Cue(new Cue(GameEvent.UndoMoved, Element.Facing), this, Element.MapLocation);
				Position = newPosition;
			}

			var indicatorBehavior = UndoStateManager.Undo<AnimationUndoStateBehavior>("AnimationUndoStateBehavior");

			// Ignore means no "Cue" key was stored, so reading one here would not match the
			// snapshot.
			if(indicatorBehavior != AnimationUndoStateBehavior.Ignore)
			{
				var newCue = UndoStateManager.Undo<Cue>("Cue");

				// The cue is replayed only if it differs, so an animation that already matches
				// keeps running without a restart.
				if(!VisualManager.CurrentAnimation.Definition.Cue.Equals(newCue))
				{
					Cue(newCue);
				}

				// Only Reset and SaveCueAndTime stored a time. SaveCue and
				// GoIdle keep the animation's own timing.
				if(indicatorBehavior == AnimationUndoStateBehavior.Reset || indicatorBehavior == AnimationUndoStateBehavior.SaveCueAndTime)
				{
					// The restored time is applied first and Start follows, so playback resumes
					// from that point. For Reset the stored time is TimeSpan.Zero, which restarts
					// the animation.
					VisualManager.CurrentAnimation.SetToTime(UndoStateManager.Undo<TimeSpan>("CurrentAnimationTime"));

					VisualManager.CurrentAnimation.Start();
				}
			}

			//retrieve any undo state here
			Floor = UndoStateManager.Undo<int>("Floor");
			Friction = UndoStateManager.Undo<float>("Friction");
			Momentum = UndoStateManager.Undo<Vector3>("Momentum");
			Gravity = UndoStateManager.Undo<Vector3>("Gravity");
            // Raised after Position and Floor are restored, so draw order reflects the restored
            // state.
            RaiseSortPositionChanged();
        }

		/// <summary>
		/// The behaviour of the current animation decides which keys are written. For example, a
		/// walking animation facing left whose behaviour is GoIdle stores an Idle cue facing left
		/// and no time.
		/// </summary>
		protected virtual void OnUndoStateRequested()
		{
			UndoStateManager.AddUndoState(IsActive, "IsActive");
			UndoStateManager.AddUndoState(IsExpired, "IsExpired");

			var behaviorUsed = VisualManager.CurrentAnimation.Definition.AnimationUndoStateBehavior;
			// The behaviour is stored ahead of the cue keys so OnUndoing knows which of them to
			// read back.
			UndoStateManager.AddUndoState(behaviorUsed, "AnimationUndoStateBehavior");

			if(behaviorUsed != AnimationUndoStateBehavior.Ignore)
			{
				if(behaviorUsed == AnimationUndoStateBehavior.GoIdle)
				{
					// GoIdle stores an idle cue in the current animation's
					// direction, not the running cue.
					UndoStateManager.AddUndoState(new Cue(GameEvent.Idle, VisualManager.CurrentAnimation.Definition.Cue.Direction), "Cue");
				}
				else
				{
					var cue = VisualManager.CurrentAnimation.Definition.Cue;
					UndoStateManager.AddUndoState(cue, "Cue");

					if(behaviorUsed == AnimationUndoStateBehavior.Reset)
					{
						// Reset restarts from zero, while SaveCueAndTime resumes at
						// the exact time the snapshot was taken.
						UndoStateManager.AddUndoState(TimeSpan.Zero, "CurrentAnimationTime");
					}
					else if(behaviorUsed == AnimationUndoStateBehavior.SaveCueAndTime)
					{
						UndoStateManager.AddUndoState(VisualManager.CurrentAnimation.CurrentAnimationTime, "CurrentAnimationTime");
					}
				}
			}

			//snapshot any state here
			UndoStateManager.AddUndoState(Floor, "Floor");
			UndoStateManager.AddUndoState(Friction, "Friction");
			UndoStateManager.AddUndoState(Momentum, "Momentum");
			UndoStateManager.AddUndoState(Gravity, "Gravity");
			UndoStateManager.AddUndoState(Position, "Position");		
		}

		/// <summary>
		/// Sets the idle animation, places the actor on its tile, lifts Z to Floor, then sets
		/// gravity and raises the initialization cue. For example, with Floor 0 and a computed Z of
		/// -5, Z becomes 0.
		/// </summary>
		public override void OnInitialized()
		{
            VisualManager.SetToAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
			FindPosition();

			//default spawn point is ground level
			if(Position.Z <= Floor)
			{
				Position = new Vector3(Position.X, Position.Y, Floor);
			}

			Invalidate();

			//go back to a stopped state
			VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);


			Gravity = RenderUtilities.Gravity;
            RaiseInitializationCue();
            VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
        }

        protected virtual void RaiseInitializationCue()
        {
            // The same Initialized cue is passed in all three cue slots, aimed at the element's
            // current tile.
            Cue(new Cue(GameEvent.Initialized), new Cue(GameEvent.Initialized),
                new Cue(GameEvent.Initialized), this, Element.MapLocation);
        }

		/// <summary>
		/// An element already destroyed is deactivated at once. Otherwise ExpireWhenBelowFloor is
		/// cleared, undoing the flag that OnElementDestroyed sets for liquid deaths.
		/// </summary>
		public override void OnActivated()
		{
			base.OnActivated();
			if(Element.IsDestroyed)
			{
				IsActive = false;
			}
			else
			{
				ExpireWhenBelowFloor = false;
			}
		}

		protected override void FindPosition()
		{
			base.FindPosition();
			// Anchors the actor at the horizontal centre and bottom edge of its tile in pixels,
			// keeping the current height Z.
			Position = new Vector3(RenderUtilities.GetPixelLocationFromTileLocation(TilePosition.X) + RenderUtilities.TileHalfSize, RenderUtilities.GetPixelLocationFromTileLocation(TilePosition.Y) + RenderUtilities.TileSize, Position.Z);
			// Adds an offset from the element's CurrentMovementRatio, so an element in mid-move is
			// drawn partway toward its next tile.
			Position += new Vector3(RenderUtilities.PositionRatio(Element.CurrentMovementRatio.X), RenderUtilities.PositionRatio(Element.CurrentMovementRatio.Y), 0);

		}

		/// <summary>
		/// Position.Z is subtracted from the screen Y, so height shows as vertical lift. For
		/// example, Z of 10 draws the actor 10 pixels higher than at Z of 0.
		/// </summary>
		public override void FindDestinationRectangle()
		{
			//this is a fairly complex "fake" 3d-ish projection calculation
			DestinationRectangle = new Rectangle(GetDestinationRectangleX(), GetDestinationRectangleY() - (int)Position.Z, Width, GetDestinationHeight());
		}
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
        }

		public override void OnRecycled()
		{
			base.OnRecycled();
		}

		/// <summary>
		/// While the element is moving, the GroundTouched cue goes to the destination tile, so
		/// landing effects appear where it is heading.
		/// </summary>
		protected override void OnLanded()
		{
			if(Element.IsMoving)
			{
                Cue(new Cue(GameEvent.GroundTouched, Element.Facing), this, Element.MovingToMapLocation);
			}
			else
			{
                Cue(new Cue(GameEvent.GroundTouched, Element.Facing), this, Element.MapLocation);
			}
		}

		public virtual void Hop(Direction direction = Direction.None)
		{
            // An inactive actor returns here without touching Momentum.
            if (!IsActive)
                return; //don't play if we are destroyed

            // Momentum is replaced, not added to, so repeated hops do not stack.
            Momentum = RenderUtilities.HopMomentum;
            Cue(new Cue(GameEvent.HopStarted, direction), this, Element.MapLocation);
		}

		protected virtual void OnAnimationEnded(AnimationEndedEventArgs e)
		{
			// When an Idle animation ends, idle is cued again in the current facing, so idle loops
			// and follows facing changes.
			if(e.Cue.Category == GameEvent.Idle)
			{
				VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
			}
		}

		protected virtual void OnAnimationChanged()
		{
		}

		/// <summary>
		/// A move onto liquid becomes a hop, and onto lava the Floor is also dropped so the actor
		/// falls through. A move onto a tile holding a Conveyor element plays no walk cues at all.
		/// Any other move plays WalkStarted on the actor itself and on both tiles.
		/// </summary>
		protected virtual void OnElementMovingStarted(ElementMovingStartedEventArgs e)
		{
			if (e.MovingToTile.TileProperties.IsLiquid)
			{
				Hop();

				//if we're walking off a falling tile, BOLT.
				if (e.MovingToTile.FlowType == FlowType.Lava)
				{
					Floor = int.MinValue;
				}
			}
            //i don't like this hack but we don't need to know what it is in abstraction
			else if (!e.MovingToTile.Elements.Where(t => t.Category == GameObjectKind.Conveyor).Any())
			{
				//best place i can think of to do this right now? render cue of the form GameEvent, Move, Direction to our result object?
				VisualManager.CueEventResponse(new Cue(GameEvent.WalkStarted, e.DirectionMoving), this, SuppressSounds);
                // WalkStarted plays at the target tile and at the source tile, so both tiles
                // react.
                Cue(new Cue(GameEvent.WalkStarted, e.DirectionMoving), new Cue(GameEvent.WalkStarted, e.DirectionMoving), new Cue(GameEvent.WalkStarted, e.DirectionMoving), this, e.MovingToTile.MapLocation);
                Cue(new Cue(GameEvent.WalkStarted, e.DirectionMoving), new Cue(GameEvent.WalkStarted, e.DirectionMoving), new Cue(GameEvent.WalkStarted, e.DirectionMoving), this, e.MovingFromTile.MapLocation);
            }
		}

		protected virtual void OnElementMovingFinished(ElementMovingFinishedEventArgs e)
		{
			// Arriving on liquid plays Sunken at the element's tile. Otherwise WalkEnded plays on
			// the actor and is raised for the destination tile, both respecting SuppressSounds.
			if (e.MovedToTile.TileProperties.IsLiquid)
			{
                Cue(new Cue(GameEvent.Sunken, Element.Facing), this, Element.MapLocation);
			}
			else
			{
				VisualManager.CueEventResponse(new Cue(GameEvent.WalkEnded, e.DirectionMovedFrom), this, SuppressSounds);
                TileCueEventArgs.Raise(new Cue(GameEvent.WalkEnded, e.DirectionMovedFrom), this, e.MovedToTile.MapLocation, SuppressSounds);
			}
		}

		/// <summary>
		/// The actor is repositioned before the Destroyed cue so effects play at its current tile.
		/// </summary>
		protected virtual void OnElementDestroyed(DestroyedEventArgs e)
		{
			FindPosition();
            Cue(new Cue(GameEvent.Destroyed, Element.Facing), this, Element.MapLocation);

			// A liquid death keeps the actor alive and lets it sink by dropping Floor, marking it
			// to expire below the floor. On lava it is also stopped at Z 0 with one twelfth of
			// normal gravity, so it sinks slowly. Any other reason expires the actor at once.
			if (e.Reason == DestroyReason.Liquid)
			{
				ExpireWhenBelowFloor = true;
				Floor = int.MinValue;
				if (e.DestroyedElement.Level[e.DestroyedElement.MapLocation].FlowType == FlowType.Lava)
				{
					Momentum = Vector3.Zero;
					Position = new Vector3(Position.X, Position.Y, 0);
					Gravity = RenderUtilities.Gravity / 12;
				}
                Cue(new Cue(GameEvent.LiquidTouched, Element.Facing), this, Element.MapLocation);
			}
			else
			{
				Expire();
			}
		}

        private void OnGlobalEventOccurred(GlobalEventArgs e)
        {
            // Only cues aimed at this element's current tile are played.
            if(e.Location == Element.MapLocation)
            {
                Cue(e.Cue);
            }
        }

		#region Event Handling
		void VisualManager_AnimationEnded(object sender, AnimationEndedEventArgs e)
		{
			OnAnimationEnded(e);
		}

		void VisualManager_AnimationChanged(object sender, EventArgs e)
		{
			OnAnimationChanged();
		}

		void Element_Destroyed(object sender, DestroyedEventArgs e)
		{
			OnElementDestroyed(e);
		}

		void Element_MovingStarted(object sender, ElementMovingStartedEventArgs e)
		{
			OnElementMovingStarted(e);
		}

		void Element_MovingFinished(object sender, ElementMovingFinishedEventArgs e)
		{
			OnElementMovingFinished(e);
		}

		#endregion

		#region IDispose
		/// <summary>
		/// Undo handlers are detached before the manager is disposed and nulled. Element and
		/// global-event subscriptions are removed before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(UndoStateManager != null)
				{
					UndoStateManager.UndoStateAddRequested -= UndoStateManager_UndoStateAddRequested;
					UndoStateManager.Undoing -= UndoStateManager_Undoing;
					UndoStateManager.Dispose();
					UndoStateManager = null;
				}

				if(Element != null)
				{
                    Element.Destroyed -= Element_Destroyed;
                    Element.MovingStarted -= Element_MovingStarted;
                    Element.MovingFinished -= Element_MovingFinished;
                    Element.LocationMoved -= Element_LocationMoved;
                    Element.ScriptedCommandOccurred -= Element_ScriptedCommandOccurred;
				}

				if(VisualManager != null)
				{
					VisualManager.AnimationEnded -= VisualManager_AnimationEnded;
				}

				EventAggregator.Unsubscribe<GlobalEventArgs>(OnGlobalEventOccurred);
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
