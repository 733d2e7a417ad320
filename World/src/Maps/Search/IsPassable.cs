namespace World.Maps.Search
{
    /// <summary>
    /// The IsPassable delegate provides a method signature to other classes that will define which
    /// map locations can be moved to and which can't. The logic of this is based on the tile's data,
    /// such as its TileProperties, the elements on its tile that it might move to or swim in.
    /// </summary>
    public delegate bool IsPassable(Tile tile);
}
