namespace VoxelEngine.FractureGenerators
{
    /// <summary>
    /// Splits a voxel model into cells with ids 0..Cells-1.
    /// </summary>
    public interface IFractureGenerator
    {
        int Cells { get; }

        int GetCellId(int x, int y, int z);

        float MassPerVolume { get; }

        float Drag { get; }

        void Reseed();

        IntRect[] CellBounds { get; }
    }
}
