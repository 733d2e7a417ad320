namespace GalraLin.Maps
{
  using GalraLin.XML;
  using System.Xml.Linq;

  /// <summary>
  /// A placed game object on the map, with kind, facing and ordering index.
  /// </summary>
  public class ElementMarker : MapMarker
  {
    public ElementMarker()
      : base()
    { }

    public ElementMarker(
      string name,
      int x, int y,
      GameObjectKind kind,
      Direction facing,
      int index,
      string stageName)
      : base(name, x, y)
    {
      this.Kind = kind;
      this.Facing = facing;
      this.Index = index;
      this.StageName = stageName;
    }

    public GameObjectKind Kind { get; private set; }
    public Direction Facing { get; set; }
    public int Index { get; set; }
    public string StageName { set { _stageName = value; } }

    /// <summary>
    /// Kind, Facing and Index fall back to defaults when they are missing or unreadable; StageName
    /// is not read from XML.
    /// </summary>
    public override void FromXElement(XElement element)
    {
      base.FromXElement(element);

      this.Kind = element.ReadAttribute<GameObjectKind>("Kind");
      this.Facing = element.ReadAttribute<Direction>("Facing");
      this.Index = element.ReadAttribute<int>("Index");
    }

    private string _stageName;
  }
}
