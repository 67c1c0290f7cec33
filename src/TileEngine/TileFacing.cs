namespace TileEngine
{
    /// <summary>
    /// North to West run round the compass in quarter turns, so a facing turns by adding to it.
    /// </summary>
    public enum TileFacing
    {
        None = 0,
        North = 1,
        East = 2,
        South = 3,
        West = 4
    }

    public enum TileMirror
    {
        None
    }
}
