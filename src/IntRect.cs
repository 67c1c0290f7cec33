using System;
using UnityEngine;

/// <summary>
/// Represents a simple integer array that's safe to use with Unity
/// to specify bounding boxes
/// </summary>

[Serializable]
public class IntRect
{

    /*Box Min*/
    public int x1;
    /*Box Max*/
    public int x2;
    /*Box Min*/
    public int y1;
    /*Box Max*/
    public int y2;
    /*Box Min*/
    public int z1;
    /*Box Max*/
    public int z2;

    public IntRect(int x1, int y1, int z1, int x2, int y2, int z2)
    {
        this.x1 = x1;
        this.x2 = x2;

        this.y1 = y1;
        this.y2 = y2;

        this.z1 = z1;
        this.z2 = z2;
    }

    public IntRect(ref IntVector3 min, ref IntVector3 max)
    {
        this.x1 = min.x;
        this.x2 = max.x;

        this.y1 = min.y;
        this.y2 = max.y;

        this.z1 = min.z;
        this.z2 = max.z;
    }

    /// <summary>
    /// Floors the minimum and ceils the maximum so the integer box always covers the float box,
    /// e.g. min 0.5 and max 2.1 give 0 and 3.
    /// </summary>
    public IntRect(Vector3 min, Vector3 max)
    {
        this.x1 = Mathf.FloorToInt(min.x);
        this.y1 = Mathf.FloorToInt(min.y);
        this.z1 = Mathf.FloorToInt(min.z);

        this.x2 = Mathf.CeilToInt(max.x);
        this.y2 = Mathf.CeilToInt(max.y);
        this.z2 = Mathf.CeilToInt(max.z);
    }

    public IntRect(int defaultValue)
    {
        this.x1 = this.x2 = this.y1 = this.y2 = this.z1 = this.z2 = defaultValue;
    }

    /// <summary>
    /// The X Delta
    /// </summary>
    public int Dx { get { return x2 - x1 + 1; } }

    /// <summary>
    /// The Y Delta
    /// </summary>
    public int Dy { get { return y2 - y1 + 1; } }

    /// <summary>
    /// The Z Delta
    /// </summary>
    public int Dz { get { return z2 - z1 + 1; } }

    /// <summary>
    /// Returns true if the specified interval contains the given point.
    /// </summary>
    public bool Contains(int x, int y, int z)
    {
        // Both ends are inclusive, matching Dx = x2 - x1 + 1.
        return x >= x1 && x <= x2
                    && y >= y1 && y <= y2
                    && z >= z1 && z <= z2;
    }

    /// <summary>
    /// Returns true if the specified intervals contains the given interval.
    /// </summary>
    public bool Contains(IntRect rect)
    {
        return x1 <= rect.x1 && x2 >= rect.x2
                    && y1 <= rect.y1 && y2 >= rect.y2
                    && z1 <= rect.z1 && z2 >= rect.z2;
    }

    /// <summary>
    /// Scale up the specified range by two.
    /// </summary>
    public void ScaleUp()
    {
        // Only the corners are doubled, so an axis of n cells becomes 2n - 1 cells, e.g. 0..3 (4
        // wide) becomes 0..6 (7 wide).
        this.x1 *= 2; this.x2 *= 2;
        this.y1 *= 2; this.y2 *= 2;
        this.z1 *= 2; this.z2 *= 2;
    }
    /// <summary>
    /// Loop through all coordinates contained in the range, calling the specified action for each.
    /// </summary>
    public void ForEach(IntRectForEachHandler action)
    {
        // Bounds are inclusive; y is outermost and x innermost, so x varies fastest. If min
        // exceeds max on any axis, the action is never called.
        for (int y = this.y1; y <= this.y2; y++)
        {
            for (int z = this.z1; z <= this.z2; z++)
            {
                for (int x = this.x1; x <= this.x2; x++)
                {
                    action(x, y, z);
                }
            }
        }
    }

    /// <summary>
    /// Loop through all coordinates contained in the range, calling the specified action for each,
    /// with coordinates relative to the minimum corner of the range.
    /// </summary>
    public void RelativeForEach(IntRectForEachHandler action)
    {
        for (int y = this.y1; y <= this.y2; y++)
        {
            for (int z = this.z1; z <= this.z2; z++)
            {
                for (int x = this.x1; x <= this.x2; x++)
                {
                    // Offsets run from 0 to Dx - 1, Dy - 1 and Dz - 1.
                    action(x - this.x1, y - this.y1, z - this.z1);
                }
            }
        }
    }

    public IntRect Clone()
    {
        // Every field is an int, so the clone shares nothing with this instance.
        return base.MemberwiseClone() as IntRect;
    }

    /// <summary>
    /// Clips the current rectangle to fit within the specified bounds
    /// </summary>
    public void Clip(IntRect bounds)
    {
        // If the two boxes do not overlap on an axis, min ends up above max there, Dx drops to
        // zero or below and ForEach does nothing.
        x1 = Mathf.Max(x1, bounds.x1);
        y1 = Mathf.Max(y1, bounds.y1);
        z1 = Mathf.Max(z1, bounds.z1);

        x2 = Mathf.Min(x2, bounds.x2);
        y2 = Mathf.Min(y2, bounds.y2);
        z2 = Mathf.Min(z2, bounds.z2);
    }

    /// <summary>
    /// Combines by stretching the current rectangle to include the specified bounds
    /// </summary>
    public void Combine(IntRect bounds)
    {
        x1 = Mathf.Min(x1, bounds.x1);
        y1 = Mathf.Min(y1, bounds.y1);
        z1 = Mathf.Min(z1, bounds.z1);

        x2 = Mathf.Max(x2, bounds.x2);
        y2 = Mathf.Max(y2, bounds.y2);
        z2 = Mathf.Max(z2, bounds.z2);
    }

    public Vector3 GetCenter()
    {
        // Centre of the inclusive corners, e.g. 0..3 gives 1.5.
        return new Vector3((x1 + x2) * 0.5f,
                           (y1 + y2) * 0.5f,
                           (z1 + z2) * 0.5f);
    }

    public override string ToString()
    {
        return string.Format("({0},{1},{2})-({3},{4},{5})", x1, y1, z1, x2, y2, z2);
    }
}
