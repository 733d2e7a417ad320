/*
 * Extension methods that read typed values from XML attributes or child elements, falling back to
 * defaults instead of throwing on missing names or unparsable text, and that write an attribute
 * only when its value differs from the type's default.
 */
namespace GalraLin.XML
{
  using System;
  using System.Globalization;
  using System.Reflection;
  using System.Xml.Linq;

  public static class XMLExtensions
  {
    /// <summary>
    /// Returns an empty string when attributeName is null or empty or when the attribute is absent.
    /// </summary>
    public static string ReadAttribute(this XElement element, string attributeName)
    {
      if (string.IsNullOrEmpty(attributeName))
      {
        return string.Empty;
      }

      XAttribute attribute = element.Attribute(attributeName);

      if (attribute == null)
      {
        return string.Empty;
      }

      return attribute.Value;
    }

    public static T ReadAttribute<T>(this XElement element, string attributeName)
    {
      if (string.IsNullOrEmpty(attributeName))
      {
        return default(T);
      }

      XAttribute attribute = element.Attribute(attributeName);
      if (attribute == null)
      {
        return default(T);
      }

      try
      {
        // Enums go through Enum.Parse, which also accepts numeric text; other types use
        // Convert.ChangeType with the invariant culture, so "1.5" parses the same on every locale.
        // Any failure yields default(T), e.g. "abc" read as int gives 0.
        if (typeof(T).GetTypeInfo().IsEnum)
        {
          return (T)Enum.Parse(typeof(T), attribute.Value);
        }
        else
        {
          return (T)Convert.ChangeType(attribute.Value, typeof(T), CultureInfo.InvariantCulture);
        }
      }
      catch (Exception)
      {
        return default(T);
      }
    }

    public static T ReadElement<T>(this XElement element, string elementName)
    {
      if (string.IsNullOrEmpty(elementName))
      {
        return default(T);
      }

      XElement childElement = element.Element(elementName);
      if (childElement == null)
      {
        return default(T);
      }

      try
      {
        if (typeof(T).GetTypeInfo().IsEnum)
        {
          // Same conversion as ReadAttribute, applied to the child element's text content.
          return (T)Enum.Parse(typeof(T), childElement.Value);
        }
        else
        {
          return (T)Convert.ChangeType(childElement.Value, typeof(T), CultureInfo.InvariantCulture);
        }
      }
      catch (Exception)
      {
        return default(T);
      }
    }

    public static void WriteAttribute<T>(this XElement element, string name, T value)
    {
      // Null and default values such as 0, false or an enum's zero are not written; ReadAttribute
      // returns default(T) for a missing attribute, so they read back unchanged.
      if ((value != null) && !value.Equals(default(T)))
      {
        element.SetAttributeValue(name, value);
      }
    }
  }
}
