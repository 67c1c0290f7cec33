using System;
using System.Collections.Generic;

/// <summary>
/// This class implements an algorithm to do field of view calculations using
/// regular shadowcasting in eight octants.
/// </summary>
public static class ShadowCaster
{
    private struct Slope
    {
        public int Y { get; private set; }
        public int X { get; private set; }

        public Slope(int y, int x)
        {
            // Clears the struct first so the auto-property setters may be called; older C#
            // compilers reject calling them on a struct that is not yet fully assigned.
            this = new Slope();
            this.Y = y;
            this.X = x;
        }
    }

    private struct ScanRow
    {
        public int Depth { get; private set; }
        public Slope StartSlope { get; private set; }
        public Slope EndSlope { get; private set; }

        public ScanRow(int depth, Slope startSlope, Slope endSlope)
        {
            this = new ScanRow();
            this.Depth = depth;
            this.StartSlope = startSlope;
            this.EndSlope = endSlope;
        }
    }

    /// <summary>
    /// Set before each octant is scanned, so callbacks can read which octant is running.
    /// </summary>
    public static int currentOctant = 0;

    /// <summary>
    /// Callbacks receive absolute map coordinates. Cells on the axes and diagonals are covered by
    /// more than one octant, so setFoV can be called more than once for the same cell.
    /// </summary>
    public static void ComputeFieldOfViewWithShadowCasting(int x, int y, int radius, Func<int, int, bool> isOpaque, Action<int, int> setFoV, int firstOctant)
    {
        // Construct relative functions
        var relFuncIsOpaque = InternalRel(isOpaque, x, y);
        var relSetFoV = InternalRel(setFoV, x, y);

        for (int oct = 0; oct < 8; oct++)
        {
            // A negative firstOctant gives a negative value here, and Rotate treats that like
            // octant 0.
            int octant = (firstOctant + oct) % 8;
            currentOctant = octant;
            ComputeOctant(Rotate(relFuncIsOpaque, octant), Rotate(relSetFoV, octant), radius);
        }
    }

    private static void ComputeOctant(Func<int, int, bool> isOpaque, Action<int, int> setFoV, int r)
    {
        var rows = new Queue<ScanRow>();
        // The row is scanned from its start slope down to its end slope, so the start is the steeper.
        rows.Enqueue(new ScanRow(0, new Slope(1, 1), new Slope(1, 0)));
        while (rows.Count != 0)
        {
            var current = rows.Dequeue();
            // Rows beyond the radius are dropped without scanning, which ends the search.
            if (current.Depth <= r)
            {
                ProcessRow(current.Depth, current.StartSlope, current.EndSlope, isOpaque, setFoV, r, rows);
            }
        }
    }

    private static void ProcessRow(int depth, Slope startSlope, Slope endSlope, Func<int, int, bool> isOpaque, Action<int, int> setFoV, int r, Queue<ScanRow> rowsToProcess)
    {
        int minimum, maximum;

        // Determine minimum and maximum.
        if (depth == 0)
        {
            minimum = 0;
        }
        else
        {
            // Every slope built here has an odd Y (1, 2d - 1 or 2d + 1), so these divisions never
            // divide by zero. Halves round down, e.g. depth 1 and slope 1/1 give 3/2, so 1.
            var minimum_ = (((2 * depth) + 1) * startSlope.X) / (2 * startSlope.Y);
            int remaining2 = ((2 * depth) + 1) * startSlope.X % (2 * startSlope.Y);

            if (remaining2 > startSlope.Y)
            {
                minimum = minimum_ + 1;
            }
            else
            {
                minimum = minimum_;
            }
        }

        if (depth == 0)
        {
            maximum = 0;
        }
        else
        {
            // Halves round up here, e.g. depth 1 and slope 1/1 give 1/2, so 1.
            var maximum_ = (((2 * depth) - 1) * endSlope.X) / (2 * endSlope.Y);
            var remaining2 = (((2 * depth) - 1) * endSlope.X) % (2 * endSlope.Y);
            if (remaining2 >= endSlope.Y)
            {
                maximum = maximum_ + 1;
            }
            else
            {
                maximum = maximum_;
            }
        }

        bool? prev = null;
        for (int x = minimum; x >= maximum; x--)
        {
            var inRadius = WithinRadius(depth, x, r);
            if (inRadius)
            {
                // Set tiles in Field Of View
                setFoV(depth, x);
            }

            // Cells outside the radius block the scan just like opaque cells.
            var cur = !inRadius || isOpaque(depth, x);

            if (prev != null)
            {
                if (cur)
                {
                    if (prev != true)
                    {
                        rowsToProcess.Enqueue(new ScanRow(depth + 1, startSlope, new Slope((depth * 2) - 1, (x * 2) + 1)));
                    }
                }
                else
                {
                    if (prev == true)
                    {
                        startSlope = new Slope((depth * 2) + 1, (x * 2) + 1);
                    }
                }
            }

            prev = cur;
        }

        if (prev != null && prev != true)
        {
            rowsToProcess.Enqueue(new ScanRow(depth + 1, startSlope, endSlope));
        }
    }

    /// <summary>
    /// Determines whether the specified row/col (x/y if you want to see it that way)
    /// is in the specified radius. 
    /// </summary>
    private static bool WithinRadius(int y, int x, int r)
    {
        // Doubled so the test stays in integers: it checks whether (y - 0.5, x - 0.5) lies within
        // r. With r = 0 even the origin fails (2 > 0), so nothing is marked.
        return (2 * y - 1) * (2 * y - 1) + (2 * x - 1) * (2 * x - 1) <= 4 * r * r;
    }

    /// <summary>
    /// Get a Func that will get the relative position to the specified center
    /// </summary>
    private static Func<int, int, T> InternalRel<T>(Func<int, int, T> func, int x, int y)
    {
        // Shifts the octant's relative coordinates by the centre, so callers never see relative
        // values.
        return (a, b) => func(a + x, b + y);
    }

    /// <summary>
    /// Get an Action that will get the relative position to the specified center
    /// </summary>
    private static Action<int, int> InternalRel(Action<int, int> func, int x, int y)
    {
        return (a, b) => func(a + x, b + y);
    }

    /// <summary>
    /// Get a Func that will rotate the underlying func to the given octant
    /// </summary>
    private static Func<int, int, T> Rotate<T>(Func<int, int, T> func, int octant)
    {
        // Octant 0 and any other value keep the coordinates unchanged. Each case swaps and/or
        // negates them so that one octant scan covers all eight.
        switch (octant)
        {
            case 1:
                return (a, b) => func(b, a);
            case 2:
                return (a, b) => func(-b, a);
            case 3:
                return (a, b) => func(-a, b);
            case 4:
                return (a, b) => func(-a, -b);
            case 5:
                return (a, b) => func(-b, -a);
            case 6:
                return (a, b) => func(b, -a);
            case 7:
                return (a, b) => func(a, -b);
        }

        return func;
    }

    /// <summary>
    /// Get an Action that will rotate to the given octant.
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="func">Func.</param>
    /// <param name="octant">Octant.</param>
    private static Action<int, int> Rotate(Action<int, int> func, int octant)
    {
        // Must stay identical to the Func overload, or opacity would be tested in one cell while a
        // different cell is marked.
        switch (octant)
        {
            case 1:
                return (a, b) => func(b, a);
            case 2:
                return (a, b) => func(-b, a);
            case 3:
                return (a, b) => func(-a, b);
            case 4:
                return (a, b) => func(-a, -b);
            case 5:
                return (a, b) => func(-b, -a);
            case 6:
                return (a, b) => func(b, -a);
            case 7:
                return (a, b) => func(a, -b);
        }

        return func;
    }
}
