/*
 * Orders elements by comparing their Category values. When both elements are Grib, it compares
 * their Facing values instead.
 */
using System;
using System.Collections.Generic;
using GalraLin;

namespace World.Elements
{
    public class ElementKindComparer : Comparer<Element>
    {
        public override int Compare(Element x, Element y)
        {
            if (x.Category == GameObjectKind.Grib && y.Category == GameObjectKind.Grib)
            {
                return x.Facing.CompareTo(y.Facing);
            }

            return x.Category.CompareTo(y.Category);
        }
    }
}
