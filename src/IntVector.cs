/// <summary>
/// Integer coordinate holders: IntVector2 prints as "(x, y)", IntVector3 holds three ints, and the
/// delegate takes three ints.
/// </summary>
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}

public struct IntVector3
{
    public int x;
    public int y;
    public int z;
}

public delegate void IntRectForEachHandler(int x, int y, int z);
