/*
 * Parsed contents of one map: a tileset name plus four marker lists for tiles, elements, flows and
 * stickers. Each list is private and exposed through a ReadOnlyCollection created once in the
 * constructor, so items added by the Add overloads show up through the public properties while
 * callers cannot modify them. FromXElement clears everything and refills it from the map's XML, so
 * one MapData can be reloaded in place.
 */
namespace GalraLin.Maps
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Xml.Linq;

  public class MapData
  {
    public MapData()
    {
      _elements = new List<ElementMarker>();
      // ReadOnlyCollection wraps the list rather than copying it, so later Add calls stay visible
      // through Elements; the same holds for the three collections below.
      this.Elements = new ReadOnlyCollection<ElementMarker>(_elements);

      _tiles = new List<TileMarker>();
      this.Tiles = new ReadOnlyCollection<TileMarker>(_tiles);

      _flows = new List<FlowMarker>();
      this.Flows = new ReadOnlyCollection<FlowMarker>(_flows);

      _stickers = new List<StickerMarker>();
      this.Stickers = new ReadOnlyCollection<StickerMarker>(_stickers);
    }

    public string TilesetName { get; set; }
    public ReadOnlyCollection<ElementMarker> Elements { get; private set; }
    public ReadOnlyCollection<TileMarker> Tiles { get; private set; }
    public ReadOnlyCollection<FlowMarker> Flows { get; private set; }
    public ReadOnlyCollection<StickerMarker> Stickers { get; private set; }

    public void Add(ElementMarker element)
    {
      _elements.Add(element);
    }

    public void Add(TileMarker tile)
    {
      _tiles.Add(tile);
    }

    public void Add(FlowMarker flow)
    {
      _flows.Add(flow);
    }

    public void Add(StickerMarker tileSticker)
    {
      _stickers.Add(tileSticker);
    }

    public void Clear()
    {
      _tiles.Clear();
      _elements.Clear();
      _flows.Clear();
      _stickers.Clear();
    }

    private List<ElementMarker> _elements;
    private List<TileMarker> _tiles;
    private List<FlowMarker> _flows;
    private List<StickerMarker> _stickers;

    /// <summary>
    /// The TilesetName attribute and the Tiles section are required, since a missing one throws
    /// when dereferenced, while Elements, Stickers and Flows may be absent. Every child of each
    /// section becomes a marker regardless of its tag name, in document order.
    /// </summary>
    public void FromXElement(XElement mapDataElement)
    {
      // Clearing first makes a reload replace rather than append; a parse that throws part way
      // leaves the lists partly filled.
      Clear();

      this.TilesetName = mapDataElement.Attribute("TilesetName").Value;

      XElement tilesElement = mapDataElement.Element("Tiles");
      foreach (XElement tileElement in tilesElement.Elements())
      {
        TileMarker tile = new TileMarker();
        tile.FromXElement(tileElement);
        Add(tile);
      }

      XElement elementElement = mapDataElement.Element("Elements");
      if (elementElement != null)
      {
        foreach (XElement gameObjectElement in elementElement.Elements())
        {
          ElementMarker marker = new ElementMarker();
          marker.FromXElement(gameObjectElement);
          Add(marker);
        }
      }

      XElement stickersElement = mapDataElement.Element("Stickers");
      if (stickersElement != null)
      {
        foreach (XElement tileStickerElement in stickersElement.Elements())
        {
          StickerMarker tileSticker = new StickerMarker();
          tileSticker.FromXElement(tileStickerElement);
          Add(tileSticker);
        }
      }

      XElement flowsElement = mapDataElement.Element("Flows");
      if (flowsElement != null)
      {
        foreach (XElement flowMarkerElement in flowsElement.Elements())
        {
          FlowMarker flow = new FlowMarker();
          flow.FromXElement(flowMarkerElement);
          Add(flow);
        }
      }
    }
  }
}
