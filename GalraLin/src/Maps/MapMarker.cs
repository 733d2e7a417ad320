/*
 * Abstract base for map markers, holding a name and integer grid coordinates that subclasses
 * extend.
 */
namespace GalraLin.Maps
{
  using GalraLin.XML;
  using System.Xml.Linq;

  public abstract class MapMarker
  {
    public MapMarker() { }

    public MapMarker(string name, int x, int y)
    {
      this.Name = name;
      this.X = x;
      this.Y = y;
    }

    public string Name { get; set; }
    public int X { get; set; }
    public int Y { get; set; }

    public virtual void FromXElement(XElement element)
    {
      // Name is required, since reading Value on a missing attribute throws, while X and Y fall
      // back to 0 through ReadAttribute.
      this.Name = element.Attribute("Name").Value;

      this.X = element.ReadAttribute<int>("X");
      this.Y = element.ReadAttribute<int>("Y");
    }
  }
}
