/*
 * Helpers for the PreferredCharacter values Wark, Wimble, WarkAndWimble and GenericPlayer:
 * swapping, listing names, parsing, coercing to a single character and merging availability.
 * GenericPlayer acts as the empty case in GetActivePlayerCharacterNames and
 * AddPlayerCharacterAvailability.
 */
namespace GalraLin
{
  using System;

  public static class PlayerCharacterUtilities
  {
    /// <summary>
    /// Every value other than Wark, including WarkAndWimble and GenericPlayer, returns Wark.
    /// </summary>
    public static PreferredCharacter GetOppositeCharacter(PreferredCharacter character)
    {
      if (character == PreferredCharacter.Wark)
      {
        return PreferredCharacter.Wimble;
      }
      else
      {
        return PreferredCharacter.Wark;
      }
    }

    /// <summary>
    /// Returns null for GenericPlayer, both names for WarkAndWimble, and otherwise the enum name of
    /// the single value.
    /// </summary>
    public static string[] GetActivePlayerCharacterNames(PreferredCharacter preferredCharacter)
    {
      if (preferredCharacter == PreferredCharacter.GenericPlayer)
      {
        return null;
      }

      if (preferredCharacter == PreferredCharacter.WarkAndWimble)
      {
        return new string[]
          {
            PreferredCharacter.Wark.ToString(),
            PreferredCharacter.Wimble.ToString()
          };
      }

      return new string[] { preferredCharacter.ToString() };
    }

    /// <summary>
    /// Only GenericPlayer is replaced; WarkAndWimble passes through unchanged.
    /// </summary>
    public static PreferredCharacter CoerceToNonGenericCharacter(
      this PreferredCharacter preferredCharacter)
    {
      return preferredCharacter == PreferredCharacter.GenericPlayer
        ? PreferredCharacter.Wark
        : preferredCharacter;
    }

    /// <summary>
    /// Keeps only Wark or Wimble; WarkAndWimble, GenericPlayer and any other value become
    /// defaultCharacter.
    /// </summary>
    public static PreferredCharacter CoerceToRealCharacter(
      PreferredCharacter preferredCharacter,
      PreferredCharacter defaultCharacter)
    {
      if (preferredCharacter == PreferredCharacter.Wark
        || preferredCharacter == PreferredCharacter.Wimble)
      {
        return preferredCharacter;
      }
      else
      {
        return defaultCharacter;
      }
    }

    /// <summary>
    /// An unparsable or null name becomes GenericPlayer first, so the result is defaultCharacter.
    /// </summary>
    public static PreferredCharacter CoerceToRealCharacter(
      string name, PreferredCharacter defaultCharacter)
    {
      return CoerceToRealCharacter(
        GetPlayerCharacterFromName(name), defaultCharacter);
    }

    public static PreferredCharacter GetPlayerCharacterFromName(this string name)
    {
      PreferredCharacter character;

      // Enum.TryParse is case-sensitive here and also accepts numeric strings.
      if (Enum.TryParse<PreferredCharacter>(name, out character))
      {
        return character;
      }
      else
      {
        return PreferredCharacter.GenericPlayer;
      }
    }

    /// <summary>
    /// Merges like a set union: GenericPlayer plus X gives X, Wark plus Wimble in either order
    /// gives WarkAndWimble, and adding GenericPlayer or a character already present returns the
    /// original.
    /// </summary>
    public static PreferredCharacter AddPlayerCharacterAvailability(
      this PreferredCharacter originalCharacter, PreferredCharacter newCharacter)
    {
      if (originalCharacter == PreferredCharacter.GenericPlayer)
      {
        return newCharacter;
      }

      if (newCharacter == PreferredCharacter.WarkAndWimble)
      {
        return PreferredCharacter.WarkAndWimble;
      }

      if ((newCharacter == PreferredCharacter.Wark
        && originalCharacter == PreferredCharacter.Wimble)
        || (newCharacter == PreferredCharacter.Wimble
        && originalCharacter == PreferredCharacter.Wark))
      {
        return PreferredCharacter.WarkAndWimble;
      }

      return originalCharacter;
    }
  }
}
