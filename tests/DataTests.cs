/*
 * Checks the map's data layer against known geometry: JSON parse and print under a comma-decimal
 * culture, the polygon and Mercator helpers, the walled-area boundary read from the Assets folder,
 * extrusion of a building footprint into a triangle mesh, a road's local vertices with its line or
 * strip rendering, and the map's lon/lat to x,z round trip. Expected positions come from
 * projecting the same coordinates with P and are compared with a tolerance in metres.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GeomUtils;
using O = GeomUtils.PolygonOrientation;

public class DataTests
{
    /// <summary>
    /// Mercator metres, with x from longitude and y from latitude, narrowed to float so they
    /// compare directly with game vectors.
    /// </summary>
    static Vector2 P(double lon, double lat) { var m = MercatorProjection(lon, lat); return new((float)m.x, (float)m.y); }

    static void Near(Vector2 want, Vector2 got, float tol = 1.5f) => Assert.InRange((want - got).magnitude, 0, tol);

    static Vector2 Xz(Vector3 p) => new(p.x, p.z);

    static Vector3 Xyz(JsonObj o) => new(o["x"].f, o["y"].f, o["z"].f);

    [Fact]
    public void JsonRoundTrips()
    {
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE"); // a comma for the decimal point
        var root = JsonObj.Parse("""{"meta": {}, "f": [{"c": [1.5, -2]}]}""");
        var c = root["f"].list.Single()["c"].list;
        // The -2 is read back as a double through n and 1.5 as a float through f; both must parse
        // as written even though the current culture's decimal separator is a comma.
        Assert.Equal((1.5f, -2.0), (c[0].f, c[1].n));

        var built = new JsonObj(JsonObj.JsonType.OBJECT);
        built.SetProperty("name", "Fort Santiago");
        built.SetProperty("h", 12.5f);
        built.SetProperty("url", "http://x.ph/a,b:{c}[d] \"e\"");
        root["f"].AddToList(built);
        // After printing and reparsing, the added object is the second element of "f", and the
        // string full of braces, brackets, commas and quotes must come back unchanged.
        JsonObj back = JsonObj.Parse(root.Print())["f"].list[1];
        Assert.Equal("Fort Santiago", back["name"].str);
        Assert.Equal(12.5f, back["h"].f);
        Assert.Equal("http://x.ph/a,b:{c}[d] \"e\"", back["url"].str);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void GeomUtilsComputes()
    {
        // An L-shaped ring: the 4 by 4 square minus its top right 2 by 2 corner, closed by
        // repeating the first point; (1,3) lies in the left arm and (3,3) in the cut-out.
        var l = new List<Vector2> { new(0, 0), new(4, 0), new(4, 2), new(2, 2), new(2, 4), new(0, 4), new(0, 0) };
        var ld = l.ConvertAll(p => new Vector2D { x = p.x, y = p.y });
        Assert.True(IsPointInsidePolygon(new Vector2(1, 3), l));
        Assert.False(IsPointInsidePolygon(new Vector2(3, 3), l));
        Assert.True(IsPointInsidePolygon(new Vector2D { x = 3, y = 1 }, ld));
        Assert.False(IsPointInsidePolygon(new Vector2D { x = 3, y = 3 }, ld));
        // a, b and c form the right triangle (0,0), (4,0), (0,4): (1,1) is inside, (3,3) lies
        // beyond the hypotenuse x+y=4, and (5,0) is on the line through a and b but past b.
        Vector2 a = l[0], b = l[1], c = l[5];
        Assert.True(IsPointInTriangle(new(1, 1), a, b, c));
        Assert.False(IsPointInTriangle(new(3, 3), a, b, c));
        Assert.True(IsPointInLine(new(2, 0), a, b));
        Assert.False(IsPointInLine(new(5, 0), a, b));
        Assert.True(LineIntersects(a, new(4, 4), b, c));
        Assert.False(LineIntersects(a, new(1, 1), b, c));
        // Going (0,0) to (0,4) to (4,0) turns right, while the ring as listed runs
        // counterclockwise until it is reversed.
        Assert.Equal(O.Clockwise, Orientation(a, c, b));
        Assert.Equal(O.CounterClockwise, Orientation(l));
        l.Reverse();
        Assert.Equal(O.Clockwise, Orientation(l));

        var m = MercatorProjection(120.9735, 14.5905);
        Near(new Vector2(120.9735f, 14.5905f), xyToLonLat(m.x, m.y), 1e-5f);
        // 1.156 agrees with 156543.03 × cos(14.59°) / 2^17, the usual Web Mercator metres per
        // pixel at zoom 17.
        var res = GetResolution(14.59, 17);
        Assert.Equal(1.156, res, 0.001);
        Assert.Equal(m.y / res, AdjustResolution(m, 14.59, 17).y, 1e-6);
    }

    [Fact]
    public void BoundaryOfIntramuros()
    {
        var boundary = new Boundary(Path.Combine(Application.dataPath, "Resources", "Intramuros"), 1);
        Assert.True(boundary.ContainsPoint(P(120.9735, 14.5905)));
        Assert.False(boundary.ContainsPoint(P(120.9650, 14.5900)));
        var v = boundary.GetVertices();
        Assert.Equal(7, v.Count);
        Near(new Vector2(v.Min(p => p.x) + v.Max(p => p.x), v.Min(p => p.y) + v.Max(p => p.y)) / 2, boundary.GetMidPoint());
    }

    [Fact]
    public void BuildingExtrudes()
    {
        var house = new Building(JsonObj.Parse("""
            {"properties":{"id":"42"},"geometry":{"type":"Polygon","coordinates":[[[120.97,14.59],[120.971,14.59],
            [120.971,14.5905],[120.9705,14.5905],[120.9705,14.591],[120.97,14.591],[120.97,14.59]]]}}
            """), 1);
        // The feature's properties carry no height, yet the building gets 10, and its name is
        // built from the id.
        Assert.Equal((10f, "building 42"), (house.Height, house.Name));
        var ring = house.Vertices.Single();
        // Position is the centre of the footprint's bounding box and ring vertices are relative to
        // it, so ring[3] plus Position is the inner corner of the L.
        Near((P(120.97, 14.59) + P(120.971, 14.591)) / 2, house.Position);
        Near(P(120.9705, 14.5905), ring[3] + house.Position);

        var json = house.ToJson();
        var xyz = json["coordinates"].list.Select(Xyz).ToList();
        var tris = json["indices"].list.Select(i => xyz[int.Parse(i.str)]).Chunk(3).ToList(); // throws if out of range
        Assert.Equal(16, tris.Count); // 4 roof, 12 wall
        // The six corners fan out from ring[0] into four triangles; the bounding box is about 111
        // m by 115 m in Mercator metres, and the L drops a quarter of it, leaving about 9600.
        double area = Enumerable.Range(1, 4).Sum(i => Area(ring[0], ring[i], ring[i + 1])) / 2;
        double roof = tris.Where(t => t.All(p => p.y == 10)).Sum(t => -Area(Xz(t[0]), Xz(t[1]), Xz(t[2]))) / 2; // clockwise: faces up
        Assert.InRange(area, 9000, 10000); // box: 12800
        Assert.Equal(area, roof, 1.0);
        // Each of the six edges, wrapping from ring[5] back to ring[0], must be covered by wall
        // triangles whose areas add up to the height of 10 times the edge length.
        for (int i = 0; i < 6; i++)
        {
            Vector2 a = ring[i], b = ring[(i + 1) % 6];
            var wall = tris.Where(t => t.All(p => Xz(p).Equals(a) || Xz(p).Equals(b)));
            Assert.Equal(10 * (b - a).magnitude, wall.Sum(t => Vector3.Cross(t[1] - t[0], t[2] - t[0]).magnitude / 2), 1f);
        }
    }

    [Fact]
    public void RoadFromLineString()
    {
        var road = new Road(JsonObj.Parse("""
            {"properties":{"id":"7","name":"Calle Real","highway":"residential"},"geometry":{"type":"LineString",
            "coordinates":[[120.97,14.59],[120.971,14.5904],[120.972,14.5902]]}}
            """), 1);
        Vector2 a = P(120.97, 14.59), b = P(120.971, 14.5904), c = P(120.972, 14.5902);
        var at = road.Position;
        // The road's position is the centre of its bounding box: x spans a to c, but the highest
        // latitude is b's, so z spans a to b.
        Near(new Vector2(a.x + c.x, a.y + b.y) / 2, Xz(at));
        Near(b, Xz(road.Vertices[1] + at));

        var json = road.ToJson();
        Assert.Equal(at, Xyz(json["position"]));
        Assert.Equal(road.Vertices, json["coordinates"].list.Select(Xyz));
        Assert.Equal("7 Calle Real residential", $"{json["id"].str} {json["name"].str} {json["highway"].str}");
    }

    [Fact]
    public void RoadBehaviourLineOrStrip()
    {
        var straight = new List<Vector3> { new(0, 0, 0), new(10, 0, 0), new(20, 0, 0) };
        var pts = new List<Vector3> { new(0, 0, 0), new(10, 0, 0), new(20, 0, 10) };
        var line = new GameObject("road").AddComponent<RoadBehaviour>();
        line.CreateRoad(pts);
        var lr = line.GetComponent<LineRenderer>();
        Assert.False(lr.useWorldSpace);
        Assert.Equal(pts, Enumerable.Range(0, lr.positionCount).Select(lr.GetPosition));

        foreach (var p in new[] { pts, straight })
        {
            var strip = new GameObject("road").AddComponent<RoadBehaviour>();
            // Passing false builds a flat strip mesh instead of a line: two vertices per point and
            // four triangles, for the bent and the straight line alike.
            strip.CreateRoad(p, null, false);
            var mesh = strip.GetComponent<MeshFilter>().mesh;
            var v = mesh.vertices;
            Assert.Equal((6, 12), (v.Length, mesh.triangles.Length));
            Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 5));
            for (int i = 0; i < 3; i++)
            {
                // pairs straddle the line, 0.5 off it
                int s = Math.Min(i, 1);
                Assert.Equal(0f, Vector3.Distance(v[2 * i] + v[2 * i + 1], 2 * p[i]), 3);
                // s picks the segment each pair is measured against, segment 0 for the first point
                // and segment 1 for the others; the y part of the cross product with the unit
                // direction is the horizontal distance off that segment.
                Assert.Equal(0.5f, Math.Abs(Vector3.Cross((p[s + 1] - p[s]).normalized, v[2 * i] - p[s]).y), 3);
            }
        }
    }

    [Fact]
    public void MapLonLatRoundTrip()
    {
        var map = new GameObject("map").AddComponent<MapBehaviour>();
        var corner = P(120.9680, 14.5965);
        map.position = new Vector3(corner.x, 0, corner.y);
        // map.position is the projected corner, so the point lands about 612 m east and 686 m
        // south of it, and it converts back to within 2e-5 degrees.
        var p = map.GetPositionInMap(120.9735, 14.5905);
        Near(new Vector2(612, -686), Xz(p), 2); // Mercator metres
        Near(new Vector2(120.9735f, 14.5905f), map.GetLonLatFromXZ(p.x, p.z), 2e-5f);
    }
}
