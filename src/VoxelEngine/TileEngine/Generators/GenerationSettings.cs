namespace VoxelEngine.TileEngine.Generators
{
    public static class GenerationSettings
    {
        /// <summary>
        /// Scales the chance of crates and props on a generated map; 0 places none.
        /// </summary>
        public static float decoration = 1f;

        /// <summary>
        /// Picks the cheaper splatter shape.
        /// </summary>
        public static bool LowQualitySplatter;
    }
}
