/*
 * Base for scenes that stage scripted content on a level. It owns a Director advanced every frame,
 * a LevelPainter for drawing the level, and a store that produces cut-scene elements, each of
 * which its ElementCreated handler registers with the painter's level. Actors are added as
 * temporary level elements, announced, cued idle, initialized and activated in that order, and
 * disposal unhooks and releases all three objects.
 */
using System;
using GalraLin;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using Render.Actors;
using VisualCore.Events;
using World.Elements;
using World.Elements.Enemies;
using World.Elements.Player;
using World.Maps;
using World.Scripting;

namespace Render.Scenes;

public abstract class LevelScene : Scene
{
    /// <summary>
    /// Advanced by UpdateScene with each frame's elapsed time and disposed with the scene.
    /// </summary>
    public Director Director { get; private set; } = new Director();
    public LevelPainter LevelPainter { get; protected set; }
    protected ElementStore<CutSceneElement> CutSceneElementStore { get; private set; } = new ElementStore<CutSceneElement>(new ElementFactory(PlayerController.Instance));

    /// <summary>
    /// Leaves LevelPainter null, so a derived scene must assign it before creating actors, since
    /// CreateActor and the ElementCreated handler both read LevelPainter.Level.
    /// </summary>
    public LevelScene()
    {
        CutSceneElementStore.ElementCreated += CutSceneElementStore_ElementCreated;
    }

    public LevelScene(ContentLoader contentLoader, Level level)
    {
        CutSceneElementStore.ElementCreated += CutSceneElementStore_ElementCreated;
        LevelPainter = new LevelPainter(contentLoader, level, false);
        LevelPainter.Initialize();
    }

    public override void PrepareForDisposal()
    {
        base.PrepareForDisposal();

        // Null-conditional because the parameterless constructor leaves the painter unset.
        LevelPainter?.PrepareForDisposal();
    }

    public override void UpdateScene(GameTime gameTime)
    {
        base.UpdateScene(gameTime);

        Director.Update(gameTime.ElapsedGameTime);
    }

    protected Actor CreateActor(string name, int locationX, int locationY, Direction facing, string stageName = null, bool suppressSounds=false)
    {
        // The optional stageName passes straight into the marker, and the kind is always Generic
        // for these prop actors.
        var element = CutSceneElementStore.GetFreshElement(new ElementMarker(name, locationX, locationY, GameObjectKind.Generic, facing, 0, stageName));

        LevelPainter.Level.AddTemporaryElement(element);
        PropActor actor = new PropActor(element, name) {SuppressSounds = suppressSounds, IsBouncy=false};

        PaintableCollectionObjectCreatedEventArgs.Raise(actor);
        actor.Cue(new(GameEvent.Idle));
        actor.Initialize();
        actor.Activate();
        // Re-sorts the paintables so the new actor is ordered among those already present.
        LevelPainter.PaintableCollection.Sort();

        return actor;
    }

    protected LaserTurretActor CreateTurret(int locationX, int locationY, Direction direction)
    {
        // Built directly rather than through the element store, so the ElementCreated handler
        // never sees it and RegisterLevel is called explicitly instead.
        LaserTurret turret = new LaserTurret { IsAIEnabled = false };
        turret.RegisterLevel(LevelPainter.Level);
        turret.SetFromMarker(new ElementMarker("Turret", locationX, locationY, GameObjectKind.Turret, direction));

        LevelPainter.Level.AddTemporaryElement(turret);
        LaserTurretActor actor = new LaserTurretActor(turret, "Turret") {IsTurretMovingEnabled = false};

        PaintableCollectionObjectCreatedEventArgs.Raise(actor);
        actor.Cue(new(GameEvent.Idle));
        actor.Initialize();
        actor.Activate();

        return actor;
    }

    private void CutSceneElementStore_ElementCreated(object sender, CutSceneElement e)
    {
        e.RegisterLevel(LevelPainter.Level);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (CutSceneElementStore != null)
            {
                CutSceneElementStore.ElementCreated -= CutSceneElementStore_ElementCreated;
                CutSceneElementStore.Dispose();
                // Setting each field to null lets a repeated Dispose call skip objects already
                // released.
                CutSceneElementStore = null!;
            }

            if (LevelPainter != null)
            {
                LevelPainter.Dispose();
                LevelPainter = null!;
            }

            if (Director != null)
            {
                Director.Dispose();
                Director = null!;
            }
        }

        base.Dispose(disposing);
    }
}
