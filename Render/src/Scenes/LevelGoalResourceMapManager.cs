/*
 * For the given goal, loads the content named after it and unloads every other LevelGoal value's
 * content. It then calls Recompile once after all changes.
 */
using GalraLin;
using System;

namespace Render.Scenes
{
    public static class LevelGoalResourceMapManager
    {
        public static void ManageContent(LevelGoal levelGoal, ContentLoader contentLoader)
        {
            foreach (LevelGoal lg in Enum.GetValues(typeof(LevelGoal)))
            {
                if (lg == levelGoal)
                {
                    contentLoader.Load(lg.ToString(), true);
                }
                else
                {
                    contentLoader.Unload(lg.ToString());
                }
            }
            contentLoader.Recompile();
        }
    }
}
