/*
 * Maps each Resolution to a tile size: UHD 128, HD 64, SD 32 and Micro 16, each half the one
 * before; any unlisted value gives 0.
 */
namespace GalraLin
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  public static class ResolutionUtilities
  {
    public static int GetTileSize(Resolution resolution)
    {
      switch (resolution)
      {
        case Resolution.UHD:
          return 128;
        case Resolution.HD:
          return 64;
        case Resolution.SD:
          return 32;
        case Resolution.Micro:
          return 16;
      }

      return 0;
    }

    private static List<Resolution> _resolutions
      = new List<Resolution>()
      {
        Resolution.UHD,
        Resolution.HD,
        Resolution.SD,
        Resolution.Micro,
      };

    private static ReadOnlyCollection<Resolution> _resolutionCollection;

    private static ReadOnlyCollection<Resolution> Resolutions
    {
      set
      {
        _resolutionCollection = value;
      }
    }

    /// <summary>
    /// Static field initializers run first, so _resolutions is already filled when it is wrapped in
    /// the read-only collection.
    /// </summary>
    static ResolutionUtilities()
    {
      ResolutionUtilities.Resolutions
        = new ReadOnlyCollection<Resolution>(_resolutions);
    }
  }
}
