/*
 * Turns polygons with holes into triangles and builds extruded meshes from them. Triangulate
 * reverses the outer ring when GeomUtils calls it clockwise and each hole when it is
 * counter-clockwise. It then joins every hole into the outer ring through Bridge, which uses
 * InCone and IsVisible to pick the link, and clips ears until three vertices remain, appending
 * each triangle's corners to output. extrudeFromPolygon takes such a list of corner triples, lays
 * it at a height, and adds wall indices along edges that no second triangle shares.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshUtils
{
    public static void Triangulate(List<List<Vector2>> rings, List<Vector2> output)
    {
        // Nothing is added for null, empty, or an outer ring of fewer than three points; holes
        // under three points are skipped below.
        if (rings == null || rings.Count == 0 || rings[0].Count < 3)
        {
            return;
        }

        List<Vector2> poly = new List<Vector2>(rings[0]);
        if (GeomUtils.IsPolygonClockwise(poly))
        {
            poly.Reverse();
        }

        List<List<Vector2>> holes = new List<List<Vector2>>();
        for (int i = 1; i < rings.Count; i++)
        {
            if (rings[i].Count < 3)
            {
                continue;
            }
            List<Vector2> hole = new List<Vector2>(rings[i]);
            if (GeomUtils.IsPolygonCounterClockwise(hole))
            {
                hole.Reverse();
            }
            holes.Add(hole);
        }
        // Holes are sorted by largest x, descending, so the hole reaching furthest right is
        // bridged first.
        holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));

        while (holes.Count > 0)
        {
            List<Vector2> hole = holes[0];
            // The obstacle list is copied before the current hole is removed, so it holds this
            // hole, every hole not yet bridged and the outer ring.
            List<List<Vector2>> obstacles = new List<List<Vector2>>(holes);
            obstacles.Add(poly);
            holes.RemoveAt(0);
            Bridge(poly, hole, obstacles);
        }

        while (poly.Count > 3)
        {
            int ear = -1;
            int convex = -1;
            for (int i = 0; i < poly.Count && ear < 0; i++)
            {
                Vector2 p = poly[(i + poly.Count - 1) % poly.Count];
                Vector2 v = poly[i];
                Vector2 n = poly[(i + 1) % poly.Count];
                // A collinear vertex is taken as an ear at once and only removed, while a convex
                // vertex counts only if no other vertex lies inside its triangle.
                if (GeomUtils.IsCollinear(p, v, n))
                {
                    ear = i;
                }
                else if (GeomUtils.IsCounterClockwise(p, v, n))
                {
                    if (convex < 0)
                    {
                        convex = i;
                    }
                    if (IsEmpty(poly, p, v, n))
                    {
                        ear = i;
                    }
                }
            }
            if (ear < 0)
            {
                // With no ear found, the first convex vertex is clipped, or vertex 0 when none is
                // convex.
                ear = convex < 0 ? 0 : convex;
            }

            Vector2 a = poly[(ear + poly.Count - 1) % poly.Count];
            Vector2 b = poly[ear];
            Vector2 c = poly[(ear + 1) % poly.Count];
            // A corner is written out only when GeomUtils does not call it clockwise, but the
            // vertex is removed either way, so each pass shrinks the ring by one and the loop
            // ends.
            if (!GeomUtils.IsClockwise(a, b, c))
            {
                output.Add(a);
                output.Add(b);
                output.Add(c);
            }
            poly.RemoveAt(ear);
        }

        if (!GeomUtils.IsClockwise(poly[0], poly[1], poly[2]))
        {
            output.AddRange(poly);
        }
    }

    public static void extrudeFromPolygon(List<Vector2> triangles2, List<Vector3> vertices3, List<int> indices, float height)
    {
        int n = triangles2.Count;
        // A trailing partial triangle is dropped: with n = 7, count is 6, and the seventh point
        // gets a vertex but no index.
        int count = n - n % 3;
        HashSet<(float, float, float, float)> edges = new HashSet<(float, float, float, float)>();

        for (int i = 0; i < n; i++)
        {
            vertices3.Add(new Vector3(triangles2[i].x, height, triangles2[i].y));
        }

        for (int i = 0; i < count; i += 3)
        {
            // The top face uses each triple's corners in the order 0, 2, 1.
            indices.Add(i);
            indices.Add(i + 2);
            indices.Add(i + 1);
            for (int k = 0; k < 3; k++)
            {
                Vector2 a = triangles2[i + k];
                Vector2 b = triangles2[i + (k + 1) % 3];
                // Edges are stored with direction, from corner k to corner k + 1.
                edges.Add((a.x, a.y, b.x, b.y));
            }
        }

        for (int i = 0; i < count; i++)
        {
            // j is the next corner of the same triangle, wrapping from the third back to the
            // first, so i = 5 gives j = 3.
            int j = i % 3 == 2 ? i - 2 : i + 1;
            Vector2 a = triangles2[i];
            Vector2 b = triangles2[j];
            // An edge shared with a neighbour appears reversed in that neighbour, so only edges
            // without a reversed twin get a wall quad; coordinates must match exactly.
            if (!edges.Contains((b.x, b.y, a.x, a.y)))
            {
                indices.Add(i);
                indices.Add(j);
                indices.Add(n + j);
                indices.Add(i);
                indices.Add(n + j);
                indices.Add(n + i);
            }
        }
    }

    /// <summary>
    /// Takes the hole vertex with the greatest x (the first one on ties) and links it to the
    /// nearest outer vertex that lies in that vertex's cone and sees it without crossing any
    /// obstacle edge, falling back to the nearest outer vertex. After poly[best] it inserts the
    /// hole walked from m all the way round back to m, then poly[best] again. For a four-point hole
    /// with m = 2, that is h2, h3, h0, h1, h2, poly[best].
    /// </summary>
    private static void Bridge(List<Vector2> poly, List<Vector2> hole, List<List<Vector2>> obstacles)
    {
        int m = 0;
        for (int i = 1; i < hole.Count; i++)
        {
            if (hole[i].x > hole[m].x)
            {
                m = i;
            }
        }
        Vector2 h = hole[m];

        int best = -1;
        int closest = 0;
        float bestDist = float.MaxValue;
        float closestDist = float.MaxValue;
        for (int i = 0; i < poly.Count; i++)
        {
            float dist = (poly[i] - h).magnitude;
            if (dist < closestDist)
            {
                closest = i;
                closestDist = dist;
            }
            if (dist < bestDist && InCone(poly, i, h) && IsVisible(h, poly[i], obstacles))
            {
                best = i;
                bestDist = dist;
            }
        }
        if (best < 0)
        {
            best = closest;
        }

        List<Vector2> bridge = new List<Vector2>();
        for (int k = 0; k <= hole.Count; k++)
        {
            bridge.Add(hole[(m + k) % hole.Count]);
        }
        bridge.Add(poly[best]);
        poly.InsertRange(best + 1, bridge);
    }

    /// <summary>
    /// When the corner at poly[i] is clockwise, q need only be counter-clockwise of one edge;
    /// otherwise it must be counter-clockwise of both.
    /// </summary>
    private static bool InCone(List<Vector2> poly, int i, Vector2 q)
    {
        Vector2 p = poly[(i + poly.Count - 1) % poly.Count];
        Vector2 v = poly[i];
        Vector2 n = poly[(i + 1) % poly.Count];
        if (GeomUtils.IsClockwise(p, v, n))
        {
            return GeomUtils.IsCounterClockwise(p, v, q) || GeomUtils.IsCounterClockwise(v, n, q);
        }
        return GeomUtils.IsCounterClockwise(p, v, q) && GeomUtils.IsCounterClockwise(v, n, q);
    }

    /// <summary>
    /// Edges touching either end of the segment are skipped, so a shared endpoint does not count as
    /// a crossing.
    /// </summary>
    private static bool IsVisible(Vector2 a, Vector2 b, List<List<Vector2>> rings)
    {
        foreach (List<Vector2> ring in rings)
        {
            for (int i = 0; i < ring.Count; i++)
            {
                Vector2 e1 = ring[i];
                Vector2 e2 = ring[(i + 1) % ring.Count];
                if (Same(e1, a) || Same(e1, b) || Same(e2, a) || Same(e2, b))
                {
                    continue;
                }
                if (GeomUtils.LineIntersects(a, b, e1, e2))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Points equal to a corner are skipped by exact coordinates, which also passes over the
    /// duplicates that bridging adds.
    /// </summary>
    private static bool IsEmpty(List<Vector2> poly, Vector2 p, Vector2 v, Vector2 n)
    {
        foreach (Vector2 q in poly)
        {
            if (Same(q, p) || Same(q, v) || Same(q, n))
            {
                continue;
            }
            if (GeomUtils.IsPointInTriangle(q, p, v, n))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads ring[0] first, so the ring must not be empty; holes reaching this point have at least
    /// three points.
    /// </summary>
    private static float MaxX(List<Vector2> ring)
    {
        float max = ring[0].x;
        foreach (Vector2 p in ring)
        {
            max = System.Math.Max(max, p.x);
        }
        return max;
    }

    private static bool Same(Vector2 a, Vector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }
}
