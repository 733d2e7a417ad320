/*
 * Music kinds the game can request, from level and menu tracks to several themed pieces, with None
 * as the zero default.
 */
namespace GalraLin.Kinds
{
    public enum MusicKind
    {
        None,
        Level,
        Menu,
        Fanfare,
        Intro,
        Splash,
        Escape,
        Chaos,
        FerventAction,
        IndustrialFinale,
        Crickets
    }
}
