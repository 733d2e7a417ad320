/*
 * A level-finish scene used for skipping a level. On a black background, it flies the
 * level-selection menu in from the west, shows it, and completes the current level with the flag
 * false.
 */
using Microsoft.Xna.Framework;
using Render.Scenes.LevelSelection;

namespace Render.Scenes;

public class LevelSkipScene : LevelFinishScene
{
    public override SceneType SceneType => SceneType.Skip;

    public LevelSkipScene(ActiveLevelScene activeLevelScene, LevelGroupCollection levelGroupCollection) : base(activeLevelScene, levelGroupCollection)
    {
        ClearColor = Color.Black;
    }

    public override void Start()
    {
        LevelSelectionMenu.FlyIn(GalraLin.Direction.West);
        ShowLevelSelectionMenu();
        LevelSelectionMenu.CompleteCurrentLevel(false);
    }
}
