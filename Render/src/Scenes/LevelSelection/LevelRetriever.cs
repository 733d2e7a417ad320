using System.Xml.Linq;
using GalraLin.Maps;
using GalraLin.XML;
using World.Maps;

namespace Render.Scenes.LevelSelection
{
    /// <summary>
    /// Reads level maps from the level files, "Content/Levels/&lt;name&gt;.jig", the same files
    /// LevelGroupCollection reads the levels' vitals from. Cutscene maps lie beside them under the
    /// cutscene's name.
    /// </summary>
    public class LevelRetriever
    {
        private IXMLLoader _xmlLoader;

        public LevelRetriever(IXMLLoader xmlLoader)
        {
            _xmlLoader = xmlLoader;
        }

        public LevelDefinition LoadMapDataForPlayableLevel(SelectableLevel selectableLevel)
        {
            return LoadLevelDefinition(selectableLevel.GetLevelName());
        }

        public LevelDefinition LoadMapDataForCutScene(string cutSceneName)
        {
            return LoadLevelDefinition(cutSceneName);
        }

        private LevelDefinition LoadLevelDefinition(string levelName)
        {
            XElement mapDataElement = _xmlLoader.GetXMLAsset("Content/Levels/" + levelName + ".jig");
            MapData mapData = new MapData();
            mapData.FromXElement(mapDataElement);
            return new LevelDefinition(mapData);
        }
    }
}
