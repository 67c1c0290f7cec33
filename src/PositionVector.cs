/*
 * Segment from a start point (x1,y1,z1) to an end point (x2,y2,z2). Direction is end minus start,
 * and both magnitude methods measure that same difference.
 */
using UnityEngine;

public struct PositionVector
{
    //x
    public float x1;
    //y
    public float y1;
    //z
    public float z1;
    //destination
    public float x2;
    //destination
    public float y2;
    //destination
    public float z2;

    public Vector3 Start
    {
        get { return new Vector3(this.x1, this.y1, this.z1); }
    }

    public Vector3 End
    {
        get { return new Vector3(this.x2, this.y2, this.z2); }
    }

    public Vector3 Direction
    {
        get { return new Vector3(this.x2 - this.x1, this.y2 - this.y1, this.z2 - this.z1); }
    }

    /// <summary>
    /// Square root of SqrMagnitude; start (0,0,0) and end (3,4,0) give 25, then 5.
    /// </summary>
    public float Magnitude()
    {
        return Mathf.Sqrt(this.SqrMagnitude());
    }

    public float SqrMagnitude()
    {
        return (this.x2 - this.x1) * (this.x2 - this.x1) + (this.y2 - this.y1) * (this.y2 - this.y1) + (this.z2 - this.z1) * (this.z2 - this.z1);
    }
}
