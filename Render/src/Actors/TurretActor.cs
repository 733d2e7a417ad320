/*
 * Animates a turret element that sits on a separate base actor. The base actor's animation changes
 * set this actor's Floor. While idle, Update waits 2 to 4 seconds, then steps a look ring 2 to 6
 * times in a random spin direction, once every 100 ms, cueing the ring's animation at each step.
 * When the turret reports a target one tile away, the shortest signed turn is taken at 50 ms steps
 * and ChargingUp is cued on arrival. A firing event snaps the ring to the target, plays Firing and
 * returns to idle watching. While Firing plays, no rotation happens.
 */
using GalraLin;
using GalraLin.Turret;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;
using VisualCore.Particles;
using VisualCore.Random;
using World;
using World.Elements;
using World.Elements.Enemies;
using World.Scripting;
using static GalraLin.Turret.TurretLookRing;

namespace Render.Actors
{
  public abstract class TurretActor : Actor, IExplodeable
  {
    #region Control Variables



    /// <summary>
    /// Interval between look ring steps: 100 ms when idle, 50 ms when turning toward a target.
    /// </summary>
    public static TimeSpan TurretIdleRotateSpeed { get; } = new TimeSpan(0, 0, 0, 0, 100);
    public static TimeSpan TurretFastRotateSpeed { get; } = new TimeSpan(0, 0, 0, 0, 50);

    /// <summary>
    /// Pause before each idle sweep, drawn between 2 and 4 seconds.
    /// </summary>
    public static RandomTimeSpan IdleWatchRandomTimeSpan { get; } = new RandomTimeSpan(new TimeSpan(0, 0, 2), new TimeSpan(0, 0, 4));
    public static RandomInt TurretDirectionRandomInt { get; } = new RandomInt(0, 1);
    /// <summary>
    /// Number of ring steps in one idle sweep, drawn between 2 and 6.
    /// </summary>
    public static RandomInt TurretRotateMovesRandomInt { get; } = new RandomInt(2, 6);


    #endregion

    #region Real Time Variables

    protected TurretBase Turret { get; private set; }
    public Actor Base { get; private set; }

    public TurretLookRingInstance TurretLookRingInstance { get; private set; }
    /// <summary>
    /// When false, Update skips all rotation logic but still calls base.Update.
    /// </summary>
    public bool IsTurretMovingEnabled { get; set; } = true;


    /// <summary>
    /// Counts down each frame. Steps add the interval instead of setting it, so overshoot carries
    /// over: at -20 ms, adding 100 ms gives 80 ms.
    /// </summary>
    private TimeSpan _turretTimeTilRotate;

    private TurretSpinDirection _rotationDirection;
    /// <summary>
    /// Steps left in the current turn. Reaching zero either starts a new idle sweep or, when
    /// turning toward a target, marks the target as reached.
    /// </summary>
    private int _rotateMovesRemaining;
    /// <summary>
    /// While true, Update does nothing until a firing event or a NotSeen status clears it.
    /// </summary>
    private bool _isLookingAtTarget;

    private bool _rotatingToTarget;

    #endregion


    public TurretActor(TurretBase turretBase, string name) : base(turretBase, name)
    {
      Turret = turretBase;
      TurretLookRingInstance = new TurretLookRingInstance();

      Turret.TargetStatusChanged += Turret_TargetStatusChanged;

      Turret.TurretFiring += Turret_TurretFiring;
      

      // The base actor's name depends on whether the base is stationary or wheeled.
      if (Turret.TurretBaseKind == TurretBaseKind.Stationary)
      {
        Base = new TurretBaseActor(Turret, "TurretBase");
      }
      else
      {
        Base = new TurretBaseActor(Turret, "WheeledBase");
      }

      //raise the event for the base so it gets initialized properlyp
      PaintableCollectionObjectCreatedEventArgs.Raise(Base, true);
      // The base is announced and initialized before its AnimationChanged is hooked, so Floor
      // tracking starts with a ready base.
      Base.Initialize();
      Base.VisualManager.AnimationChanged += TurretBase_AnimationChanged;
    }

    /// <summary>
    /// Does nothing once the turret is destroyed. Otherwise it cues Exploded, drops the base's
    /// Floor to int.MinValue and expires this actor.
    /// </summary>
    public void Explode()
    {
      if (Turret.IsDestroyed)
      {
        return;
      }

      Cue(new Cue(GameEvent.Exploded), this, Element.MapLocation, true);
      Base.Floor = int.MinValue; // Remove turret wheels
      Expire();
    }

    public override void OnRecycled()
    {
      // Floor is kept across the base recycle and restored afterwards.
      int floor = Floor;

      base.OnRecycled();

      Floor = floor;
    }

    public override void OnActivated()
    {
      Base.Activate();
      base.OnActivated();
    }

    public override void OnInitialized()
    {
      // Floor is taken from the base height before base initialization runs.
      Floor = Base.Height;
      base.OnInitialized();
      // The look ring starts facing the same way as the element.
      TurretLookRingInstance.MoveTo(CardinalDirectionToTurretLookRingDirection[Element.Facing]);
      _rotationDirection = TurretSpinDirection.Clockwise;
      _rotateMovesRemaining = 0;
      _isLookingAtTarget = false;
      _rotatingToTarget = false;
      _rotationDirection = TurretSpinDirection.Counterclockwise;

      // With zero moves left and no target, the first eligible Update begins an idle sweep, which
      // replaces this timer with 2 to 4 seconds.
      _turretTimeTilRotate = TurretIdleRotateSpeed;
    }


    /// <summary>
    /// Example: a sweep of 3 moves with a 3 second wait steps at 3.0, 3.1 and 3.2 seconds. The next
    /// frame, with zero moves left, draws a new sweep.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
      if (IsTurretMovingEnabled)
      {
        //if were in the middle of the firing anim dont do any movement.
        if (VisualManager.CurrentAnimation.Definition.Cue.Category != GameEvent.Firing && !_isLookingAtTarget)
        {
          _turretTimeTilRotate -= gameTime.ElapsedGameTime;

          if (_rotateMovesRemaining <= 0)
          {
            // A finished turn toward a target stops movement and cues ChargingUp in the ring's
            // current direction.
            if (_rotatingToTarget)
            {
              _isLookingAtTarget = true;
              Cue(new Cue(GameEvent.ChargingUp, TurretLookRingInstance.Direction), this, Element.MapLocation);
            }
            else
            {
              _turretTimeTilRotate = IdleWatchRandomTimeSpan.GetValue();
              _rotationDirection = (TurretSpinDirection)TurretDirectionRandomInt.GetValue();
              _rotateMovesRemaining = TurretRotateMovesRandomInt.GetValue();
            }
          }
          else if (_turretTimeTilRotate <= TimeSpan.Zero)
          {
            _rotateMovesRemaining--;
            
            if (_rotatingToTarget)
            {
              _turretTimeTilRotate += TurretFastRotateSpeed;
            }
            else
            {
              _turretTimeTilRotate += TurretIdleRotateSpeed;
            }

            // Spins in _rotationDirection, which is either the random idle choice or the shortest
            // turn set by Turret_TargetStatusChanged.
            TurretLookRingInstance.Move(_rotationDirection);
            VisualManager.CueAnimation(new Cue(TurretLookRingInstance.GameEvent, TurretLookRingInstance.Direction), true);
          }
        }
      }
      base.Update(gameTime);
    }

    protected override void RaiseInitializationCue()
    {
      Cue(new Cue(GameEvent.Initialized), new Cue(GameEvent.Initialized), new Cue(GameEvent.Idle), this, Element.MapLocation, true);
    }

    /// <summary>
    /// The base is not called. Only the end of Firing matters here, and it restores the ring's idle
    /// animation.
    /// </summary>
    protected override void OnAnimationEnded(AnimationEndedEventArgs e)
    {
      if (e.Cue.Category == GameEvent.Firing)
      {
        VisualManager.CueAnimation(new Cue(TurretLookRingInstance.GameEvent, TurretLookRingInstance.Direction), true);
      }
    }

    private void Turret_TurretFiring(object sender, TurretTargetState e)
    {
      OnTurretFiring(e);
    }

    public void DryFire(Direction direction)
    {
      // Fires without a turret event; the distance is set to the level's SizeX.
      OnTurretFiring(new TurretTargetState { TargetSightState = TargetSightState.Sighted, DirectionToTarget = direction, DistanceToTarget = Element.Level.SizeX });
    }

    protected virtual void OnTurretFiring(TurretTargetState e)
    {
      // Snaps the ring to the target direction, cues Firing, clears both tracking flags and
      // restarts the idle wait.
      TurretLookRingInstance.MoveTo(CardinalDirectionToTurretLookRingDirection[e.DirectionToTarget]);


      Cue(new Cue(GameEvent.Firing, e.DirectionToTarget), true);
      _isLookingAtTarget = false;
      _rotatingToTarget = false;

      _turretTimeTilRotate = IdleWatchRandomTimeSpan.GetValue();
    }


    protected override void OnLanded()
    {
    }

    /// <summary>
    /// Keeps the turret resting on top of its base as the base rises or falls. A destroyed turret's
    /// Floor becomes int.MinValue.
    /// </summary>
    private void TurretBase_AnimationChanged(object sender, EventArgs e)
    {
      if (Turret.IsDestroyed)
      {
        Floor = int.MinValue;
        return;
      }
      Floor = Base.Height + (int)Base.Position.Z;
    }

    /// <summary>
    /// Analyze where target is so we can send turret into proper state
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Turret_TargetStatusChanged(object sender, TurretTargetState e)
    {
      // Status changes arriving during Firing are dropped. Only OneTileAway and NotSeen cause any
      // change.
      if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Firing)
      {
        return;
      }


      if (e.TargetSightState == TargetSightState.OneTileAway)
      {
        //Need to spin the turret to the right
        _turretTimeTilRotate = TurretFastRotateSpeed;
        // The step count is signed, and a negative count means counterclockwise is shorter. For
        // example, -2 becomes 2 counterclockwise steps.
        _rotateMovesRemaining = FindTurretTicksForDirection(TurretLookRingInstance.CurrentIndex, CardinalDirectionToIndexMap[e.DirectionToTarget]);
        if (_rotateMovesRemaining < 0)
        {
          //if the distnace was negative the shortest turn is counter clockwise.
          _rotateMovesRemaining = Math.Abs(_rotateMovesRemaining);
          _rotationDirection = TurretSpinDirection.Counterclockwise;
        }
        else
        {
          _rotationDirection = TurretSpinDirection.Clockwise;
        }

        // A count of zero means the turret already faces the target, so it charges up at once
        // instead of turning.
        if (_rotateMovesRemaining != 0)
        {
          _rotatingToTarget = true;
          _isLookingAtTarget = false;
        }
        //we ended up not needing to move
        else
        {
          _rotatingToTarget = false;
          _isLookingAtTarget = true;
          Cue(new Cue(GameEvent.ChargingUp, TurretLookRingInstance.Direction), this, Element.MapLocation);
        }
      }
      else if (e.TargetSightState == TargetSightState.NotSeen)
      {
        //if we were tracking, go back to the idle cue
        if (_isLookingAtTarget || _rotatingToTarget)
        {
          // The ring's idle animation is restored only when the turret was tracking a target.
          VisualManager.CueAnimation(new Cue(TurretLookRingInstance.GameEvent, TurretLookRingInstance.Direction), true);
        }

        _rotatingToTarget = false;
        _isLookingAtTarget = false;

      }
    }


    internal override void OnElementScriptedCommandOccurred(ScriptedCommand command)
    {
      base.OnElementScriptedCommandOccurred(command);
      // Scripted commands also reach the base actor.
      Base.OnElementScriptedCommandOccurred(command);

    }

    protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
    {
    }

    /// <summary>
    /// Detaches from both turret events and the base's AnimationChanged, then drops both
    /// references.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (Turret != null)
        {
          Turret.TargetStatusChanged -= Turret_TargetStatusChanged;
          Turret.TurretFiring -= Turret_TurretFiring;
          Turret = null;
        }
        if (Base != null)
        {
          Base.VisualManager.AnimationChanged -= TurretBase_AnimationChanged;
          Base = null;
        }
      }

      base.Dispose(disposing);
    }
  }
}
