/*
 * Map marker whose FlowType is taken from its own Name attribute.
 */
namespace GalraLin.Maps
{
  using GalraLin.Flows;
  using System;
  using System.Xml.Linq;

  public class FlowMarker : MapMarker
  {
    public FlowMarker()
      : base()
    { }

    public FlowType FlowType { get; private set; }

    public override void FromXElement(XElement element)
    {
      base.FromXElement(element);

      // Runs after the base call has set Name; Enum.Parse throws when Name matches no FlowType
      // member.
      FlowType = (FlowType)Enum.Parse(typeof(FlowType), this.Name);
    }
  }
}
