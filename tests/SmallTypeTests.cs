/*
 * Asserts the observed results of small helper types: shadow-casting field of view, pooled prefab
 * copies, integer boxes and rectangles, a line segment, a linked list, and particle resets. Each
 * test builds its own inputs, so the tests depend on each other only through the scene objects
 * that pooling creates.
 */
using System.Collections.Generic;
using System.Linq;
using TileEngine.Helpers;
using TileEngine.Particles;
using UnityEngine;
using Xunit;

public class SmallTypeTests
{
    /// <summary>
    /// Casts the field of view from (5,5) with radius 8. The block callback treats anything outside
    /// x 0..20 and y 0..10 as opaque, plus (8,5) when wall is set. The visit callback collects
    /// cells into a set, so duplicate visits collapse.
    /// </summary>
    static HashSet<(int, int)> Seen(bool wall)
    {
        var seen = new HashSet<(int, int)>();
        ShadowCaster.ComputeFieldOfViewWithShadowCasting(5, 5, 8,
            (x, y) => x < 0 || y < 0 || x > 20 || y > 10 || (wall && x == 8 && y == 5), (x, y) => seen.Add((x, y)), 0);
        return seen;
    }

    [Fact]
    public void ShadowCastingSeesOutToTheRadiusAndNotPastWalls()
    {
        // Every cell of the 21 by 11 area, with x = i % 21 and y = i / 21. For example, i = 44
        // gives (2,2).
        var area = Enumerable.Range(0, 21 * 11).Select(i => (x: i % 21, y: i / 21)).ToList();
        // (2|dx|-1)^2 + (2|dy|-1)^2 <= 4*64 is the same as (|dx|-0.5)^2 + (|dy|-0.5)^2 <= 64. For
        // (13,5) this gives 225 + 1 = 226 <= 256, so it is in range. For (14,5) it gives 289 + 1 =
        // 290, so it is out.
        var inRadius = area.Where(c => Square(2 * System.Math.Abs(c.x - 5) - 1) + Square(2 * System.Math.Abs(c.y - 5) - 1) <= 4 * 64).ToList();
        // Only seen cells inside the area are counted, so visits to blocked border cells outside
        // it don't count. The two counts must match exactly.
        Assert.Equal(inRadius.Count, Seen(false).Count(c => area.Contains(c)));
        Assert.All(inRadius, c => Assert.Contains(c, Seen(false)));

        // With a wall at (8,5), the wall cell itself is seen and (10,5) behind it on the same row
        // is hidden. The off-row cell (10,8) and (2,5) on the other side stay visible.
        var walled = Seen(true);
        Assert.Contains((8, 5), walled);
        Assert.DoesNotContain((10, 5), walled);
        Assert.Contains((10, 8), walled);
        Assert.Contains((2, 5), walled);
    }

    static int Square(int v) { return v * v; }

    [Fact]
    public void PooledCopiesLiveUnderOneRootAndAreReused()
    {
        var prefab = new GameObject("Crate");
        // Per the asserts, building a pool deactivates the prefab. Each pool's copies sit under
        // their own parent beneath the VoxelTemplate object.
        var pool = new PooledPrefab(prefab);
        var other = new PooledPrefab(new GameObject("Barrel")).Instantiate();
        var root = GameObject.Find("VoxelTemplate");
        Assert.False(prefab.activeSelf);

        var first = pool.Instantiate();
        Assert.True(first.activeSelf);
        Assert.Same(root.transform, first.transform.parent.parent);
        Assert.Same(root.transform, other.transform.parent.parent);
        Assert.NotSame(first.transform.parent, other.transform.parent);

        // Destroy deactivates the copy and keeps it. The next Instantiate hands that copy back
        // reactivated, and a further call makes a new one because the free copy is taken.
        pool.Destroy(first);
        Assert.False(first.activeSelf);
        Assert.Same(first, pool.Instantiate());
        Assert.True(first.activeSelf);
        Assert.NotSame(first, pool.Instantiate());
    }

    [Fact]
    public void IntegerBoxesRectanglesAndSegments()
    {
        // Bounds are inclusive, so (3,0,3) lies inside and (4,0,0) does not.
        var box = new IntRect(0, 0, 0, 3, 3, 3);
        Assert.True(box.Contains(3, 0, 3));
        Assert.False(box.Contains(4, 0, 0));
        Assert.True(box.Contains(new IntRect(1, 1, 1, 3, 2, 2)));
        var clipped = box.Clone();
        // Clip intersects in place, leaving x 2..3, y 0..1 and z 1..2. The box it was cloned from
        // keeps its bounds.
        clipped.Clip(new IntRect(2, -5, 1, 9, 1, 2));
        Assert.Equal("(2,0,1)-(3,1,2)", clipped.ToString());
        Assert.Equal("(0,0,0)-(3,3,3)", box.ToString());
        // After clipping to a disjoint box, ForEach visits nothing.
        clipped.Clip(new IntRect(7, 0, 0, 9, 9, 9));
        var calls = 0;
        clipped.ForEach((x, y, z) => calls++);
        Assert.Equal(0, calls);
        // The union takes the least of the mins and the greatest of the maxes. -1 and 6 come from
        // the new box, while max x 3 and max z 2 survive from before the disjoint clip.
        clipped.Combine(new IntRect(-1, 5, 0, 0, 6, 0));
        Assert.Equal("(-1,0,0)-(3,6,2)", clipped.ToString());
        // The min corner is floored (0.5 to 0) and the max corner rounded up (2.1 to 3).
        Assert.Equal("(0,0,0)-(3,3,3)", new IntRect(new Vector3(0.5f, 0, 0), new Vector3(2.1f, 3, 3)).ToString());
        // The centre of the inclusive 0..3 box is 1.5 on each axis.
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), box.GetCenter());

        var order = new List<(int, int, int)>();
        new IntRect(1, 1, 1, 2, 2, 2).ForEach((x, y, z) => order.Add((x, y, z)));
        // x runs fastest and z comes next.
        Assert.Equal(new[] { (1, 1, 1), (2, 1, 1), (1, 1, 2) }, order.Take(3));
        order.Clear();
        new IntRect(1, 1, 1, 2, 2, 2).RelativeForEach((x, y, z) => order.Add((x, y, z)));
        // RelativeForEach passes offsets from the min corner, so the last offset in a box two wide
        // is (1,1,1).
        Assert.Equal((1, 1, 1), order.Last());

        var rect = new IntRect2(3, 4, 1, 2);
        Assert.False(rect.Contains(new IntVector2(2, 3)));
        var touching = new IntRect2(3, 4, 5, 6);
        Assert.True(rect.Intersects(ref touching));
        Assert.Equal("(1, 2)-(3, 4)", rect.ToString());
        Assert.True(rect.Contains(new IntVector2(2, 3)));
        // (5,5)-(6,6) is clear of (1,2)-(3,4), so the two do not intersect.
        var far = new IntRect2(5, 5, 6, 6);
        Assert.False(rect.Intersects(ref far));
        var cells = new List<(int, int)>();
        // Given its larger corner first, ForEach still walks the inclusive range with x fastest.
        new IntRect2(2, 2, 1, 1).ForEach((x, y) => cells.Add((x, y)));
        Assert.Equal(new[] { (1, 1), (2, 1), (1, 2), (2, 2) }, cells);

        // The start is left at zero and the end is (3,4), so the 3-4-5 triangle gives length 5 and
        // squared length 25. Direction is end minus start, not normalized.
        var segment = new PositionVector { x2 = 3, y2 = 4 };
        Assert.Equal((5f, 25f), (segment.Magnitude(), segment.SqrMagnitude()));
        Assert.Equal(new Vector3(3, 4, 0), segment.Direction);
    }

    [Fact]
    public void LinkedListAddsRemovesAndSplices()
    {
        var list = new TELinkedList<int>();
        for (var i = 1; i <= 4; i++)
            list.AddLast(i);
        // Removing 1, then its new successor 3, then the last node 4 leaves 2 as both first and
        // last.
        list.Remove(list.First);
        list.Remove(list.First.Next);
        list.Remove(list.Last);
        Assert.Equal((1, 2, 2), (list.Count, list.First.Value, list.Last.Value));

        var other = new TELinkedList<int>();
        other.AddLast(7);
        other.AddLast(8);
        // AppendList links other's own nodes onto the end, as the Same assert shows. Appending an
        // empty list changes nothing.
        list.AppendList(other);
        list.AppendList(new TELinkedList<int>());
        Assert.Equal((3, 8, 2), (list.Count, list.Last.Value, list.Last.Previous.Previous.Value));
        Assert.Same(other.First, list.First.Next);

        var empty = new TELinkedList<int>();
        // Appending into an empty list makes other's first node the new first.
        empty.AppendList(other);
        Assert.Equal((2, 7), (empty.Count, empty.First.Value));
        empty.Clear();
        Assert.Equal(0, empty.Count);
        Assert.Null(empty.First);
    }

    [Fact]
    public void ParticleRecordsResetTheirState()
    {
        // Per these asserts, Reset sets alive and clears splatter and static. It sets mass to 0.1
        // and zeroes lifetime, velocity and acceleration, but keeps size and color.
        var particle = new Particle { isAlive = false, isSplatter = true, isStatic = true, mass = 5, lifetime = 2, size = 3, velocityY = 4, accelerationX = 1, color = new Color32(1, 2, 3, 4) };
        particle.Reset();
        Assert.Equal((true, false, false, 0.1f, 0f, 3f), (particle.isAlive, particle.isSplatter, particle.isStatic, particle.mass, particle.lifetime, particle.size));
        Assert.Equal((0f, 0f, (byte)3), (particle.velocityY, particle.accelerationX, particle.color.b));

        var record = new TEParticle { drag = 2, lifetime = 3, size = 4, velocity = new Vector3(1, 0, 0) };
        // ResetState clears flags, drag and lifetime but keeps size and velocity.
        record.ResetState();
        Assert.Equal((TEParticleFlag.None, 0f, 0f, 4f, 1f), (record.flags, record.drag, record.lifetime, record.size, record.velocity.x));
    }
}
