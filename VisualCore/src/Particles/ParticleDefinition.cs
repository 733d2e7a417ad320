/*
 * Holds the settings for one kind of particle, several of them as random ranges, and turns them
 * into live particles. Activate draws how many particles to make, gets each one from the factory,
 * configures it in ActivateParticle and optionally hands it to a ParticleKiller. ActivateParticle
 * applies settings in a fixed order: visuals and initialization first, then lifetime, size,
 * animation, position, target and motion, then activation, and sticking last.
 * GetAttachmentPosition picks the spawn point from the target's destination rectangle. A spawned
 * particle keeps a reference to this definition and calls GetGravity and reads ColorOverride and
 * RestartIdleAnimationOnFinish from it later.
 */
using System;
using System.Collections.Generic;
using GalraLin;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Functions;
using VisualCore.Random;

namespace VisualCore.Particles
{
    /// <summary>
    /// Data describing a particle kind and its random ranges; Activate spawns particles from it,
    /// drawing each random value per particle.
    /// </summary>
    public class ParticleDefinition : VisualDefinition
    {
        /// <summary>
        /// Passed to the factory for every particle this definition creates.
        /// </summary>
        public string Name { get; set; }
        public ParticleKind Kind { get; set; }
        /// <summary>
        /// Selects the branch of GetAttachmentPosition that places the spawn point; a direction
        /// with no branch there falls through to the center of the target.
        /// </summary>
        public Direction AttachmentLocation { get; set; }
        /// <summary>
        /// Read by a spawned particle when its Idle animation ends, to cue Idle again.
        /// </summary>
        public bool RestartIdleAnimationOnFinish { get; set; }
        public RandomInt ParticleCount { get; set; }
        /// <summary>
        /// Drawn only for the Bounce kind; a drawn value of zero or less leaves the particle with
        /// no floor and no bounciness.
        /// </summary>
        public RandomInt BounceCount { get; set; }
        /// <summary>
        /// When the kind is Static and both bounds are zero, the particle ignores the drawn
        /// lifetime and lasts until its animation ends.
        /// </summary>
        public RandomTimeSpan LifeTime { get; set; }
        public RandomTimeSpan BeginDelay { get; set; }
        public RandomTimeSpan TimeToFade { get; set; }
        public RandomFloat Friction { get; set; }
        /// <summary>
        /// Applied only to Bounce particles; Jump particles get a computed vertical momentum
        /// instead.
        /// </summary>
        public RandomTileSizeScaledVector3XZOnly Momentum { get; set; }
        /// <summary>
        /// Drawn only when UseCustomGravity is set; otherwise GetGravity returns the default
        /// gravity.
        /// </summary>
        public RandomTileSizeScaledVector3XZOnly Gravity { get; set; }
        public RandomTileLength XOffset { get; set; }
        public RandomTileLength YOffset { get; set; }
        public RandomTileLength ZOffset { get; set; }
        /// <summary>
        /// Given in degrees and converted to radians when a particle is spawned.
        /// </summary>
        public RandomFloat Rotation { get; set; }
        /// <summary>
        /// A particle adds this times elapsed seconds to its rotation each frame, unless
        /// AngleTowardsMomentum is set, which takes precedence.
        /// </summary>
        public RandomFloat RotationMomentum { get; set; }
        public RandomInt RepeatCount { get; set; }
        public RandomTimeSpan TimeTilRepeat { get; set; }
        public bool AngleTowardsMomentum { get; set; }
        /// <summary>
        /// When set, the particle follows the target's XY position each frame after spawning.
        /// </summary>
        public bool StickToTarget { get; set; }
        /// <summary>
        /// Rounds only the spawn point's Y to a tile edge; X and Z are left as computed.
        /// </summary>
        public bool RoundPositionToTile { get; set; }
        public bool IsBuoyant { get; set; }
        public bool CanSpawnParticles { get; set; }
        public bool UseCustomGravity { get; set; }
        /// <summary>
        /// Sets the floor to zero, but Bounce and Jump particles then have the floor reset by
        /// SetBounceCount, so it holds for those only when a positive bounce count is drawn.
        /// </summary>
        public bool UseGroundAsFloor { get; set; }
        public bool IsFlat { get; set; }
        public ParticleUndoBehavior ParticleUndoBehavior { get; set; }
        /// <summary>
        /// When set, the spawn height starts from zero instead of the target's Z.
        /// </summary>
        public bool IgnoreTargetZ { get; set; }
        /// <summary>
        /// Takes effect only when the target is a PaintableBase; other targets leave the particle's
        /// own visuals.
        /// </summary>
        public bool UseTargetVisual { get; set; }
        public Color? ColorOverride { get; set; }
        /// <summary>
        /// The animation cued on each particle at spawn; Idle unless changed.
        /// </summary>
        public Cue Cue { get; set; } = new Cue(GameEvent.Idle);
        public ParticleLifeTimeEndedAction ParticleLifeTimeEndedAction { get; set; }
        public ParticleSizeFunction WidthFunction { get; set; }
        /// <summary>
        /// Width has no initializer, so it starts at the enum's default value while height starts
        /// at Height.
        /// </summary>
        public ParticleSizeFunction HeightFunction { get; set; } = ParticleSizeFunction.Height;
        public int SortModifier { get; set; }
        /// <summary>
        /// A factory, so each spawned particle gets its own function set from
        /// GetVector3FunctionSet.
        /// </summary>
        public Vector3FunctionFactorySet Force { get; set; } = ZeroFunctionFactorySet.Instance;
        public Vector3FunctionFactorySet PositionOffset { get; set; } = ZeroFunctionFactorySet.Instance;
        /// <summary>
        /// One map per definition, shared by reference with every particle it spawns, so changes to
        /// it reach particles already alive.
        /// </summary>
        public GameEventToGameActionMap GameEventToGameActionMap { get; private set; }
        
        /// <summary>
        /// The particle-specific settings are not copied from other; Initialize gives them fresh
        /// default ranges.
        /// </summary>
        public ParticleDefinition(ParticleKind particleKind, VisualDefinition other) : base(other)
        {
            Initialize(particleKind);
        }

        public ParticleDefinition(ParticleKind particleKind, IEnumerable<VisualCore.Animation.AnimationDefinition> animations, SortLayer sortLayer) : base(animations, sortLayer)
        {
            Initialize(particleKind);
        }

        /// <summary>
        /// Every random range starts with its default instance, so an unset field never has a null
        /// range.
        /// </summary>
        private void Initialize(ParticleKind particleKind)
        {
            Kind = particleKind;
            ParticleCount = new RandomInt();
            BounceCount = new RandomInt();
            LifeTime = new RandomTimeSpan();
            BeginDelay = new RandomTimeSpan();
            TimeToFade = new RandomTimeSpan();
            Friction = new RandomFloat();
            Momentum = new RandomTileSizeScaledVector3XZOnly();
            Gravity = new RandomTileSizeScaledVector3XZOnly();
            XOffset = new RandomTileLength();
            YOffset = new RandomTileLength();
            ZOffset = new RandomTileLength();
            Rotation = new RandomFloat();
            RotationMomentum = new RandomFloat();
            RepeatCount = new RandomInt();
            TimeTilRepeat = new RandomTimeSpan();
            // Created empty here and filled by whoever configures the definition, since the setter
            // is private.
            GameEventToGameActionMap = new GameEventToGameActionMap();
        }
        
        /// <summary>
        /// The particle count is drawn once per activation; zero spawns nothing.
        /// </summary>
        public void Activate(Positionable target, IParticleFactory factory, ParticleKiller particleKiller)
        {
            int particlesToCreate = ParticleCount.GetValue();

            for (int i = 0; i < particlesToCreate; i++)
            {
                // The particle is configured before it is added to the killer, so the killer only
                // sees fully set-up particles.
                PaintableParticle particle = factory.CreateNewParticle(Name);
                ActivateParticle(target, particle);

                // A null killer simply skips registration.
                if (particleKiller != null)
                {
                    particleKiller.Add(particle);
                }
            }
        }

        private void ActivateParticle(Positionable target, PaintableParticle particle)
        {
            // Copies the target's visuals before Initialize so the particle is drawn like its
            // target.
            if (UseTargetVisual)
            {
                if (target is PaintableBase paintableBase)
                {
                    particle.VisualManager.Load(paintableBase.VisualManager);
                }
            }
            // Runs after the visual load so initialization works on the copied visuals.
            particle.Initialize();
            // Set early because later steps and the particle's own handlers read settings through
            // the definition.
            particle.SetDefinition(this);
            // A Static particle with both lifetime bounds zero lasts until its animation ends
            // instead of timing out.
            particle.SetTimes(Kind == ParticleKind.Static && 
                              LifeTime.LowerBound == TimeSpan.Zero && LifeTime.UpperBound == TimeSpan.Zero,
                LifeTime.GetValue(), BeginDelay.GetValue());
            // Size delegates must be set before FindDestinationRectangle, which relies on Width
            // and Height.
            particle.WidthDelegate = ParticleSizeFunctionUtilities.GetParticleSizeDelegate(WidthFunction);
            particle.HeightDelegate = ParticleSizeFunctionUtilities.GetParticleSizeDelegate(HeightFunction);
            // The animation is cued and the destination rectangle computed before positioning,
            // because the size delegates and justification depend on it.
            particle.VisualManager.CueAnimation(Cue, true);
            particle.FindDestinationRectangle();
            // Needs the target's destination rectangle and position to be current, since the
            // attachment point is built from them.
            particle.SetPosition(GetAttachmentPosition(target, IgnoreTargetZ), RoundPositionToTile);
            // A Positionable that is not a PaintableBase becomes null here, so the particle stays
            // untargeted and gets no target cues.
            particle.SetTarget(target as PaintableBase);
            particle.SetGameEventToGameActionMap(GameEventToGameActionMap);
            particle.SetBuoyancy(IsBuoyant);
            particle.SetCanSpawnParticles(CanSpawnParticles);
            particle.SetParticleLifeTimeEndedAction(ParticleLifeTimeEndedAction);
            // Without an override the particle's tint is left as it is.
            if (ColorOverride.HasValue)
            {
                particle.SetColorOverride(ColorOverride.Value);
            }

            // Applied before the kind-specific steps, which can replace this floor.
            if (UseGroundAsFloor)
            {
                particle.Floor = 0;
            }

            // Static particles sit on their bottom edge without gravity; the others take the
            // definition's gravity.
            if (Kind == ParticleKind.Static)
            {
                particle.VerticalJustification = VerticalJustification.Bottom;
                // Gravity is zero only until lifetime ends; with the Drop action the particle's
                // Update then applies GetGravity.
                particle.SetGravity(Vector3.Zero);
            }
            else
            {
                // GetGravity draws a new random value on each call, so particles can fall
                // differently.
                particle.Gravity = GetGravity();
            }

            if (Kind == ParticleKind.Bounce)
            {
                // A bounce count of three, for example, lets the particle bounce three times
                // before the floor is removed.
                particle.SetBounceCount(BounceCount.GetValue());
                particle.SetMomentum(Momentum.GetValue());
            }
            else if (Kind == ParticleKind.Jump)
            {
                particle.VerticalJustification = VerticalJustification.Bottom;
                // Zero bounces removes the floor so the particle can start below ground.
                particle.SetBounceCount(0);
                // Starting one particle height below ground, the jump momentum is derived from
                // that height and the Z gravity so the particle rises just out of the ground.
                particle.SetHeight(-(particle.Height));
                // Height and Gravity.Z are read after the size delegates and gravity are set, so
                // both must already be in place.
                particle.SetMomentum(new Vector3(Vector2.Zero, RenderUtilities.GetJumpHeight(particle.Height, particle.Gravity.Z)));
            }

            // A fresh function set per particle so none share motion state.
            particle.SetForce(Force.GetVector3FunctionSet());
            particle.SetPositionFunctionSet(PositionOffset.GetVector3FunctionSet());
            particle.SetFriction(Friction.GetValue());
            particle.SetAngleTowardsMomentum(AngleTowardsMomentum);
            // The drawn value is treated as degrees, so 90 gives about π/2 radians.
            particle.SetRotation(RenderUtilities.DegreesToRadians(Rotation.GetValue()));
            particle.SetRotationMomentum(RotationMomentum.GetValue());
            particle.SetSortModifier(SortModifier);
            // Activation happens after all settings are applied; IsFlat and undo behavior follow,
            // set directly.
            particle.Activate();
            // Invalidate follows Activate so the particle is redrawn with its final settings.
            particle.Invalidate();
            particle.IsFlat = IsFlat;
            particle.ParticleUndoBehavior = ParticleUndoBehavior;

            // Sticking reads the target's XY position each frame through FindPosition.
            if (StickToTarget)
            {
                // Reading the first point now means only later movement of the target shifts the
                // particle.
                particle.SetRelativePointDelegate(target.GetXYPosition);
            }
        }

        public Vector3 GetGravity()
        {
            // With custom gravity each call draws anew from the range, including the call made
            // when a Drop lifetime ends.
            if (UseCustomGravity)
            {
                return Gravity.GetValue();
            }
            else
            {
                return RenderUtilities.Gravity;
            }
        }

        /// <summary>
        /// Picks a point on the target's destination rectangle by AttachmentLocation, then adds the
        /// random offsets. For a flat target the height runs along Y, subtracted from Position.Y;
        /// otherwise it is added to Z. Any location not listed here uses the center.
        /// </summary>
        public Vector3 GetAttachmentPosition(Positionable paintableBase, bool ignoreTargetZ)
        {
            // Ignoring target Z anchors the particle at ground height whatever the target's
            // elevation.
            float targetZ = (ignoreTargetZ) ? 0f : paintableBase.Position.Z;

            // Each branch calls every offset's GetValue once, so each spawn draws its own X, Y and
            // Z offsets.
            if (AttachmentLocation == Direction.Southwest)
            {
                if (paintableBase.IsFlat)
                {
                    // Example with offsets zero, Left 100, Y 200, Z 0 and height 32: a flat target
                    // gives (100, 168, 0).
                    return new Vector3(paintableBase.DestinationRectangle.Left + XOffset.GetValue(),
                        paintableBase.Position.Y 
                        - paintableBase.DestinationRectangle.Height + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());        
                }
                else
                {
                    // The same numbers on a standing target give (100, 200, 32), the height going
                    // up Z.
                    return new Vector3(paintableBase.DestinationRectangle.Left + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + paintableBase.DestinationRectangle.Height + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.South)
            {
                if (paintableBase.IsFlat)
                {
                    // Same as Southwest but at the horizontal center of the rectangle.
                    return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(),
                        paintableBase.Position.Y 
                        - paintableBase.DestinationRectangle.Height + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + paintableBase.DestinationRectangle.Height + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.Southeast)
            {
                if (paintableBase.IsFlat)
                {
                    // Same as Southwest but at the right edge.
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y 
                        - paintableBase.DestinationRectangle.Height + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + paintableBase.DestinationRectangle.Height + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.East)
            {
                if (paintableBase.IsFlat)
                {
                    // Half the rectangle height reaches the vertical middle, e.g. a height of 32
                    // moves the point by 16.
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y
                        - paintableBase.DestinationRectangle.Height / 2 + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    // Half the height up Z, e.g. height 32 on Z 10 gives Z 26 before the offset.
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + paintableBase.DestinationRectangle.Height / 2 + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.Northeast)
            {
                // Flat or not, the point is the right edge at the target's own Y and Z, with no
                // height term.
                if (paintableBase.IsFlat)
                {
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    return new Vector3(paintableBase.DestinationRectangle.Right + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.North)
            {
                // Flat or not, the point is the horizontal center at the target's own Y and Z.
                if (paintableBase.IsFlat)
                {
                    return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
            }
            
            if (AttachmentLocation == Direction.Northwest)
            {
                // No IsFlat test here; the left edge at the target's Y and Z is used either way.
                return new Vector3(paintableBase.DestinationRectangle.Left + XOffset.GetValue(),
                    paintableBase.Position.Y + YOffset.GetValue(),
                    targetZ + ZOffset.GetValue());
            }

            if (AttachmentLocation == Direction.West)
            {
                if (paintableBase.IsFlat)
                {
                    // Left edge, halfway along the height on Y, as East does on the right edge.
                    return new Vector3(paintableBase.DestinationRectangle.Left + XOffset.GetValue(),
                        paintableBase.Position.Y 
                        - paintableBase.DestinationRectangle.Height / 2 + YOffset.GetValue(),
                        targetZ + ZOffset.GetValue());
                }
                else
                {
                    return new Vector3(paintableBase.DestinationRectangle.Left + XOffset.GetValue(),
                        paintableBase.Position.Y + YOffset.GetValue(),
                        targetZ + paintableBase.DestinationRectangle.Height / 2 + ZOffset.GetValue());
                }
            }

            // Reached by any direction not handled above; it uses the rectangle's center.
            if (paintableBase.IsFlat)
            {
                // Example: center X 116, Y 200, height 32 with zero offsets gives (116, 184,
                // targetZ).
                return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(), 
                    paintableBase.Position.Y 
                    - paintableBase.DestinationRectangle.Height / 2 + YOffset.GetValue(), 
                    targetZ + ZOffset.GetValue());
            }
            else
            {
                // The same target standing gives (116, 200, targetZ + 16).
                return new Vector3(paintableBase.GetDestinationCenterX() + XOffset.GetValue(),
                    paintableBase.Position.Y + YOffset.GetValue(), 
                    targetZ + paintableBase.DestinationRectangle.Height / 2 + ZOffset.GetValue());
            }
        }
    }
}
