/*
 * Preferred player character: Wark, Wimble, both, or a generic player; Wark is the zero default.
 */
namespace GalraLin
{
    public enum PreferredCharacter
    {
        Wark,
        Wimble,
        WarkAndWimble,
        GenericPlayer
    }
}
