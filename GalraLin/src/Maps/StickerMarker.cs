/*
 * Map marker for a sticker. On top of the base marker's name and position, it carries the
 * sticker's facing, horizontal and vertical justification, and sticker kind. It is filled either
 * by the full constructor or by the empty constructor followed by FromXElement. FromXElement reads
 * the base fields first and then four attributes of its own.
 */
using GalraLin.Kinds;
using GalraLin.XML;
using System.Dynamic;
using System.Xml.Linq;

namespace GalraLin.Maps
{
    public class StickerMarker : MapMarker
    {
        #region Required Properties

        public Direction Facing { get; private set; }
        public VerticalJustification VerticalJustification { get; private set; }
        public HorizontalJustification HorizontalJustification { get; private set; }
        public StickerKind Kind { get; private set; }

        #endregion Required Properties

        #region Constructors

        /// <summary>
        /// Leaves every property at its enum default until FromXElement fills it: Facing None, Top,
        /// Left and TileSticker.
        /// </summary>
        public StickerMarker()
        { }

        public StickerMarker(
            string name
            , GameObjectKind kind
            , int x
            , int y
            , Direction facing
            , HorizontalJustification horizontalJustification
            , VerticalJustification verticalJustification) : base(name, x, y)
        {
            Facing = facing;
            HorizontalJustification = horizontalJustification;
            VerticalJustification = verticalJustification;

            // Only GameObjectKind.TileSticker maps to StickerKind.TileSticker; any other value,
            // even None, becomes FlatSticker. TileBorderSticker, UISticker and Overlay can
            // therefore come only from XML.
            Kind = kind == GameObjectKind.TileSticker ? StickerKind.TileSticker : StickerKind.FlatSticker;
        }

        #endregion Constructors

        #region IXMLSerializable Implementation

        public override void FromXElement(XElement element)
        {
            // The base fields are read first, then this class's own attributes. Their attribute
            // names must match these literal strings exactly.
            base.FromXElement(element);

            Facing = element.ReadAttribute<Direction>("Facing");
            Kind = element.ReadAttribute<StickerKind>("Kind");
            VerticalJustification = element.ReadAttribute<VerticalJustification>("VerticalJustification");
            HorizontalJustification = element.ReadAttribute<HorizontalJustification>("HorizontalJustification");
        }

        #endregion IXMLSerializable Implementation
    }
}
