/*
 * An element whose constructor passes false to its base and whose category is always Generic.
 */
using World.Maps;

namespace World.Elements
{
    public class CutSceneElement : Element
    {
        public CutSceneElement() : base(false)
        {

        }


        public override GalraLin.GameObjectKind Category => GalraLin.GameObjectKind.Generic;
    }
}
