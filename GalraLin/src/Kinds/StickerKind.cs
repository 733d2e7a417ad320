/*
 * Sticker kinds. StickerMarker's constructor only yields TileSticker or FlatSticker, while XML can
 * supply any of the five.
 */
namespace GalraLin.Kinds
{
    public enum StickerKind
    {
        TileSticker,
        FlatSticker,
        TileBorderSticker,
        UISticker,
        Overlay
    }
}
