/*
 * Map marker for a placed game object, adding its kind, facing direction and colour-set index to
 * the base name and grid position; MapData loads it by calling the parameterless constructor and
 * then FromXElement.
 */
namespace GalraLin.Maps
{
  using GalraLin.XML;
  using System.Xml.Linq;

  public class ElementMarker : MapMarker
  {
    public ElementMarker()
      : base()
    { }

    public ElementMarker(
      string markerName,
      int mapX, int mapY,
      GameObjectKind elementType,
      Direction direction,
      int colorSetIndex = 0,
      string stageName = null)
      : base(markerName, mapX, mapY)
    {
      this.Kind = elementType;
      this.Facing = direction;
      this.Index = colorSetIndex;
      this.StageName = stageName;
    }

    public GameObjectKind Kind { get; private set; }
    public Direction Facing { get; set; }
    public int Index { get; set; }
    public string StageName { set { _stageName = value; } }

    public override void FromXElement(XElement element)
    {
      // The base call fills Name, X and Y first.
      base.FromXElement(element);

      // ReadAttribute returns the type's default when an attribute is missing or fails to parse,
      // so an absent Index reads as 0.
      this.Kind = element.ReadAttribute<GameObjectKind>("Kind");
      this.Facing = element.ReadAttribute<Direction>("Facing");
      this.Index = element.ReadAttribute<int>("Index");
    }

    private string _stageName;
  }
}
