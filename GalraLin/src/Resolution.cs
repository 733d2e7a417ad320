/*
 * Resolution tiers from UHD down to Micro, with UHD as the zero default.
 */
namespace GalraLin
{
    public enum Resolution
    {
        UHD,
        HD,
        SD,
        Micro
    }
}
