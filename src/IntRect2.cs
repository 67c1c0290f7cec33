/*
 * Integer 2D rectangle with inclusive min and max corners, stored as two IntVector2 values. Fix
 * swaps any axis where min exceeds max; Intersects and ForEach call it first, but Contains does
 * not, so Contains on an inverted rectangle returns false for every point.
 */
using System;

/// <summary>
/// Represents a simple integer array that's safe to use with Unity
/// to specify rectangles
/// </summary>
public struct IntRect2
{
    public IntVector2 min;
    public IntVector2 max;

    public IntRect2(IntVector2 min, IntVector2 max)
    {
        this.min = min;
        this.max = max;
    }

    public IntRect2(int minx, int miny, int maxx, int maxy)
    {
        this.min = new IntVector2(minx, miny);
        this.max = new IntVector2(maxx, maxy);
    }

    public void Fix()
    {
        if (this.min.x > this.max.x)
        {
            var tmp = this.min.x;
            this.min.x = this.max.x;
            this.max.x = tmp;
        }

        if (this.min.y > this.max.y)
        {
            var tmp = this.min.y;
            this.min.y = this.max.y;
            this.max.y = tmp;
        }
    }

    /// <summary>
    /// Because rect is passed by ref, Fix also reorders the caller's rectangle. Edges are
    /// inclusive, so (0,0)-(2,2) and (2,2)-(4,4) intersect at their shared corner.
    /// </summary>
    public bool Intersects(ref IntRect2 rect)
    {
        this.Fix();
        rect.Fix();

        return this.min.x <= rect.max.x && this.max.x >= rect.min.x && this.min.y <= rect.max.y && this.max.y >= rect.min.y;
    }

    public bool Contains(IntVector2 position)
    {
        return this.min.x <= position.x && this.max.x >= position.x && this.min.y <= position.y && this.max.y >= position.y;
    }

    /// <summary>
    /// Visits rows in order with x varying fastest, so (0,0)-(1,1) calls (0,0), (1,0), (0,1),
    /// (1,1).
    /// </summary>
    public void ForEach(Action<int, int> action)
    {
        this.Fix();

        for (int y = this.min.y; y <= this.max.y; y++)
        {
            for (int x = this.min.x; x <= this.max.x; x++)
            {
                action(x, y);
            }
        }
    }

    public override string ToString()
    {
        return this.min + "-" + this.max;
    }
}
