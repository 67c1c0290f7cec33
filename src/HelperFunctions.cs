using UnityEngine;

public static class HelperFunctions
{
    /// <summary>
    /// Packs the four bytes into one int, r lowest. A painted voxel holds this value, so only a
    /// colour whose four bytes are all zero reads as empty.
    /// </summary>
    public static int ColorToInt(ref Color32 color)
    {
        return color.r | (color.g << 8) | (color.b << 16) | (color.a << 24);
    }

    /// <summary>
    /// Unpacks a value made by ColorToInt.
    /// </summary>
    public static Color32 IntToColor(int value)
    {
        return new Color32((byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
    }
}
