/*
 * Supplies 2D geometry tests and an ellipsoidal Mercator projection. The orientation tests all
 * reduce to the sign of Area, a cross product. IsPointInTriangle, IsPointInLine and LineIntersects
 * combine those signs with range checks for points lying exactly on an edge. Point-in-polygon uses
 * crossing parity along a horizontal ray. The projection turns degrees into metres with latToY and
 * back with yToLat, and GetResolution and AdjustResolution rescale those metres to pixels for a
 * zoom level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Mercator projection code from http://wiki.openstreetmap.org/wiki/Mercator
 */

public class GeomUtils
{
    public static double DEG2RAD = (Math.PI / 180.0);
    public static double RAD2DEG = (180.0 / Math.PI);
    /// <summary>
    /// Ellipsoid semi-major and semi-minor axes in metres (the WGS 84 values), which feed RATIO,
    /// ECCENT and both projection directions.
    /// </summary>
    public static double R_MAJOR = 6378137.0;
    public static double R_MINOR = 6356752.3142;
    /// <summary>
    /// Equator length divided by 256: the metres covered by one pixel at zoom 0 when the world is
    /// 256 pixels wide, about 156543 m.
    /// </summary>
    public static double RAW_HORIZONTAL_SIZE = R_MAJOR * 2 * Math.PI / 256;
    public static double RATIO = R_MINOR / R_MAJOR;
    /// <summary>
    /// First eccentricity e = sqrt(1 - (b/a)^2); COM is e/2, the exponent used in latToY and
    /// yToLat.
    /// </summary>
    public static double ECCENT = Math.Sqrt(1.0 - (RATIO * RATIO));
    public static double COM = 0.5 * ECCENT;

    /// <summary>
    /// Crossing-parity test: each edge that straddles the point's y and crosses at an x left of the
    /// point toggles inside. Only consecutive entries form edges and the last-to-first edge is
    /// never tested, so a ring must repeat its first point at the end to be closed.
    /// </summary>
    public static bool IsPointInsidePolygon(Vector2D p, List<Vector2D> polygon)
    {
        int N = polygon.Count;
        bool inside = false;

        for (int i = 1; i < N; i++)
        {
            Vector2D p1 = polygon[i-1];
            Vector2D p2 = polygon[i];

            // The half-open y range counts a vertex shared by two edges once and excludes
            // horizontal edges, so the division below never has p2.y equal to p1.y.
            if ((p1.y < p.y && p.y <= p2.y) || (p2.y < p.y && p.y <= p1.y))
            {
                // With both ends right of the point the crossing is also to its right, so it could
                // never toggle.
                if (p1.x > p.x && p2.x > p.x)
                {
                    continue;
                }

                // Example: edge (0,0)-(2,4) with point (3,2) gives t = 0.5 and xInt = 1, which is
                // left of 3, so inside flips.
                double xInt = (p.y - p1.y) / (p2.y - p1.y);
                xInt = p1.x + xInt * (p2.x - p1.x);

                inside = inside ^ (xInt < p.x);
            }
        }
        return inside;
    }

    public static bool IsPointInsidePolygon(Vector2 p, List<Vector2> polygon)
    {
        return IsPointInsidePolygon(p.x, p.y, polygon);
    }

    /// <summary>
    /// Same parity rule and closing-point requirement as the Vector2D overload, on float
    /// coordinates.
    /// </summary>
    public static bool IsPointInsidePolygon(float x, float y, List<Vector2> polygon)
    {
        int N = polygon.Count;
        bool inside = false;

        for (int i = 1; i < N; i++)
        {
            Vector2 p1 = polygon[i - 1];
            Vector2 p2 = polygon[i];

            if ((p1.y < y && y <= p2.y) || (p2.y < y && y <= p1.y))
            {
                if (p1.x > x && p2.x > x)
                {
                    continue;
                }

                double xInt = (y - p1.y) / (p2.y - p1.y);
                xInt = p1.x + xInt * (p2.x - p1.x);

                inside = inside ^ (xInt < x);
            }
        }
        return inside;
    }

    /// <summary>
    /// Inside when p lies on the same side of all three edges, for either winding. A point strictly
    /// between two corners counts as inside. A point exactly on a corner gets a zero dot product in
    /// IsPointInLine and two Collinear results that differ from the third, so it returns false.
    /// </summary>
    public static bool IsPointInTriangle(Vector2 p, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        PolygonOrientation d1 = Orientation(p1, p2, p);
        PolygonOrientation d2 = Orientation(p2, p3, p);
        PolygonOrientation d3 = Orientation(p3, p1, p);

        if (d1 == PolygonOrientation.Collinear && IsPointInLine(p, p1, p2))
        {
            return true;
        }
        if (d2 == PolygonOrientation.Collinear && IsPointInLine(p, p2, p3))
        {
            return true;
        }
        if (d3 == PolygonOrientation.Collinear && IsPointInLine(p, p1, p3))
        {
            return true;
        }
        return d1 == d2 && d2 == d3;
    }

    /// <summary>
    /// Collinear plus a negative dot product means p - p1 and p - p2 point opposite ways, so p lies
    /// strictly between the endpoints; an endpoint gives 0 and returns false.
    /// </summary>
    public static bool IsPointInLine(Vector2 p, Vector2 p1, Vector2 p2)
    {
        PolygonOrientation d = Orientation(p1, p2, p);
        if (d == PolygonOrientation.Collinear)
        {
            return Vector2.Dot(p - p1, p - p2) < 0;
        }
        return false;
    }

    /// <summary>
    /// The segments cross when each one's endpoints lie on different sides of the other. A
    /// collinear endpoint counts only if it falls in the other segment's bounding box, endpoints
    /// included, so segments that merely touch also intersect.
    /// </summary>
    public static bool LineIntersects(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        PolygonOrientation d1 = Orientation(p1, p2, p3);
        PolygonOrientation d2 = Orientation(p1, p2, p4);
        PolygonOrientation d3 = Orientation(p3, p4, p1);
        PolygonOrientation d4 = Orientation(p3, p4, p2);

        // General case
        if (d1 != d2 && d3 != d4)
        {
            return true;
        }

        // Line p3p4 intersects p1. This also covers the case where both lines has a point in common
        if (d1 == PolygonOrientation.Collinear && IsPointOnSegment(p3, p1, p2))
        {
            return true;
        }
        if (d2 == PolygonOrientation.Collinear && IsPointOnSegment(p4, p1, p2))
        {
            return true;
        }
        if (d3 == PolygonOrientation.Collinear && IsPointOnSegment(p1, p3, p4))
        {
            return true;
        }
        if (d4 == PolygonOrientation.Collinear && IsPointOnSegment(p2, p3, p4))
        {
            return true;
        }

        return false;
    }

    public static bool IsCounterClockwise(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        return Orientation(p1, p2, p3) == PolygonOrientation.CounterClockwise;
    }

    public static bool IsClockwise(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        return Orientation(p1, p2, p3) == PolygonOrientation.Clockwise;
    }

    public static bool IsCollinear(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        return Orientation(p1, p2, p3) == PolygonOrientation.Collinear;
    }

    /// <summary>
    /// Positive Area is counter-clockwise in a y-up frame. Only an exact zero is Collinear, so
    /// float points that are nearly in line still get a turn direction.
    /// </summary>
    public static PolygonOrientation Orientation(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        double area = Area(p1, p2, p3);
        if (area == 0)
        {
            return PolygonOrientation.Collinear;
        }
        return area > 0 ? PolygonOrientation.CounterClockwise : PolygonOrientation.Clockwise;
    }

    /// <summary>
    /// Shoelace sum over every edge, wrapping from last to first by the modulo; an empty list or
    /// zero area gives Collinear. A repeated closing point adds a zero term, so closed and open
    /// rings give the same result.
    /// </summary>
    public static PolygonOrientation Orientation(List<Vector2> polygon)
    {
        double area = 0;
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector2 p1 = polygon[i];
            Vector2 p2 = polygon[(i + 1) % polygon.Count];

            area += p1.x * p2.y - p2.x * p1.y;
        }

        if (area == 0)
        {
            return PolygonOrientation.Collinear;
        }
        return area > 0 ? PolygonOrientation.CounterClockwise : PolygonOrientation.Clockwise;
    }

    public static bool IsPolygonCounterClockwise(List<Vector2> polygon)
    {
        return Orientation(polygon) == PolygonOrientation.CounterClockwise;
    }

    public static bool IsPolygonClockwise(List<Vector2> polygon)
    {
        return Orientation(polygon) == PolygonOrientation.Clockwise;
    }

    /// <summary>
    /// Twice the signed triangle area, the z of (p2-p1) x (p3-p1); e.g. (0,0),(1,0),(0,1) gives 1,
    /// counter-clockwise.
    /// </summary>
    public static double Area(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        double area = (p2.x - p1.x) * (p3.y - p1.y) - (p2.y - p1.y) * (p3.x - p1.x);
        return area;
    }

    /// <summary>
    /// Bounding-box check only, endpoints included; LineIntersects calls it only after Orientation
    /// has found the point collinear.
    /// </summary>
    public static bool IsPointOnSegment(Vector2 point, Vector2 p1, Vector2 p2)
    {
        return Math.Min(p1.x, p2.x) <= point.x && point.x <= Math.Max(p1.x, p2.x) &&
            Math.Min(p1.y, p2.y) <=  point.y && point.y <= Math.Max(p1.y, p2.y);
    }

    /// <summary>
    /// Inverse of MercatorProjection: x goes back to degrees linearly, y through the iterative
    /// yToLat, and both are narrowed to float.
    /// </summary>
    public static Vector2 xyToLonLat(double x, double y)
    {
        double lon = x * RAD2DEG / R_MAJOR;
        double lat = yToLat(y);

        return new Vector2() { x = (float)lon, y = (float)lat };
    }

    /// <summary>
    /// Longitude maps linearly: 180 degrees gives pi * R_MAJOR, about 20037508 m.
    /// </summary>
    public static Vector2D MercatorProjection(double lon, double lat)
    {
        return new Vector2D()
        {
            x = lon * DEG2RAD * R_MAJOR,
            y = latToY(lat)
        };
    }

    /// <summary>
    /// Divides projected metres by the metres per pixel at the given latitude and zoom, giving
    /// pixel units; the division is applied to pos.Clone() and not to pos.
    /// </summary>
    public static Vector2D AdjustResolution(Vector2D pos, double lat, int zoom)
    {

        double resolution = GetResolution(lat, zoom);

        Vector2D res = pos.Clone();
        res /= resolution;

        return res;
    }

    /**
     * Get each pixel size in meters.
     */
    public static double GetResolution(double lat, int zoom)
    {
        // Scales with the cosine of latitude and halves per zoom level: latitude 60 at zoom 0
        // gives about 78271.5 m, and at zoom 1 about 39135.8 m.
        double meters = RAW_HORIZONTAL_SIZE * Math.Cos(lat * DEG2RAD) / Math.Pow(2, zoom);
        return meters;
    }

    public static double latToY(double lat)
    {
        // Clamped to 89.5 degrees either way because at a pole ts reaches zero and the log
        // diverges.
        double latitude = Math.Min(89.5, Math.Max(lat, -89.5));
        double phi = latitude * DEG2RAD;
        double sinphi = Math.Sin(phi);
        double con = ECCENT * sinphi;
        con = Math.Pow((1.0 - con) / (1.0 + con), COM);
        double ts = Math.Tan(0.5 * (Math.PI * 0.5 - phi)) / con;
        // At latitude 0, sinphi is 0, con is 1 and ts = tan(pi/4) = 1, so y = 0.
        return 0 - R_MAJOR * Math.Log(ts);
    }

    public static double yToLat(double y)
    {
        // Starts from the spherical answer, then refines phi with the eccentricity term until a
        // step is under 1e-9 radians or 15 passes have run.
        double ts = Math.Exp(-y / R_MAJOR);
        double phi = Math.PI / 2 - 2 * Math.Atan(ts);
        double dphi = 1.0;
        int i = 0;
        while ((Math.Abs(dphi) > 0.000000001) && (i < 15))
        {
            double con = ECCENT * Math.Sin(phi);
            dphi = Math.PI / 2 - 2 * Math.Atan(ts * Math.Pow((1.0 - con) / (1.0 + con), COM)) - phi;
            phi += dphi;
            i++;
        }
        return phi * RAD2DEG;
    }

    public enum PolygonOrientation
    {
        Collinear = 0,
        CounterClockwise = 1,
        Clockwise = 2
    }
}
