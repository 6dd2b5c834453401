/*
 * Turns one GeoJSON feature into a road ready for the scene. It reads id, name, kind and highway
 * from the properties. A LineString geometry is projected with Mercator, scaled by the resolution,
 * and then centered on its bounding box. The center becomes Position and the vertices are stored
 * relative to it. ToJson writes the position, the relative coordinates and the properties back
 * out. Any other geometry type leaves the vertex list empty and the position at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Road
{
    /// <summary>
    /// After parsing, these are offsets from position, not absolute map coordinates.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    /// <summary>
    /// Only x and z are ever set, so y stays 0.
    /// </summary>
    private Vector3 position;

    private string name;
    private string id;
    private string kind;
    private string highway;

    /// <summary>
    /// Projected coordinates are divided by resolution, so a resolution of 2 halves every distance.
    /// </summary>
    public Road(JsonObj roadData, double resolution)
    {
        Parse(roadData, resolution);
    }

    public Vector3 Position
    {
        get
        {
            return position;
        }
    }

    public List<Vector3> Vertices
    {
        get
        {
            return vertices;
        }
    }

    private void Parse(JsonObj roadData, double resolution)
    {
        JsonObj properties = roadData["properties"];
        // Properties are read before the geometry; a missing properties object leaves every field
        // null.
        extractProperties(properties);

        // Parse geometry
        JsonObj geoJson = roadData["geometry"];
        if (geoJson != null)
        {
            string type = geoJson["type"].str;
            if (type == "LineString")
            {
                List<JsonObj> verticesJson = geoJson["coordinates"].list;
                // The first vertex seeds min and max, so the origin is never pulled into the
                // bounds by the initial zeros.
                bool hasBounds = false;
                float minX = 0, maxX = 0, minZ = 0, maxZ = 0;
                for (int i = 0; i < verticesJson.Count; i++)
                {
                    List<JsonObj> vertexJson = verticesJson[i].list;
                    // GeoJSON stores each coordinate as [longitude, latitude].
                    double lon = vertexJson[0].n;
                    double lat = vertexJson[1].n;
                    Vector2D pos = GeomUtils.MercatorProjection(lon, lat);
                    pos /= resolution;

                    Vector3 v = new Vector3((float)pos.x, 0, (float)pos.y);
                    vertices.Add(v);

                    if (hasBounds)
                    {
                        minX = Math.Min(minX, v.x);
                        maxX = Math.Max(maxX, v.x);
                        minZ = Math.Min(minZ, v.z);
                        maxZ = Math.Max(maxZ, v.z);
                    }
                    else
                    {
                        hasBounds = true;
                        minX = maxX = v.x;
                        minZ = maxZ = v.z;
                    }
                }
                // Center of the bounding box: x values from 10 to 30 give 20.
                position.x = minX + (maxX - minX) / 2;
                position.z = minZ + (maxZ - minZ) / 2;

                // Adjust vertices
                for (int i = 0; i < vertices.Count; i++)
                {
                    // Vertices are shifted so the road is local to its center; in the example they
                    // span -10 to 10.
                    vertices[i] -= position;
                }
            }
        }
    }

    private void extractProperties(JsonObj propertiesObj)
    {
        if (propertiesObj == null)
        {
            return;
        }

        // The id is read without a null check and also feeds the fallback name.
        id = propertiesObj["id"].str;
        if (propertiesObj["name"] != null)
        {
            name = propertiesObj["name"].str;
        }
        else
        {
            // With no name, an id of "42" gives "road 42".
            name = "road " + id;
        }

        if (propertiesObj["highway"] != null)
        {
            highway = propertiesObj["highway"].str;
        }

        if (propertiesObj["kind"] != null)
        {
            kind = propertiesObj["kind"].str;
        }

    }

    public JsonObj ToJson()
    {
        JsonObj res = new JsonObj(JsonObj.JsonType.OBJECT);

        JsonObj positionObj = new JsonObj(JsonObj.JsonType.OBJECT);
        positionObj.SetProperty("x", position.x);
        // Written as 0 because parsing never sets a height.
        positionObj.SetProperty("y", 0f);
        positionObj.SetProperty("z", position.z);

        JsonObj coordinatesArray = new JsonObj(JsonObj.JsonType.ARRAY);
        foreach (var vertex in vertices)
        {
            JsonObj vertexObj = new JsonObj(JsonObj.JsonType.OBJECT);
            vertexObj.SetProperty("x", vertex.x);
            vertexObj.SetProperty("y", vertex.y);
            vertexObj.SetProperty("z", vertex.z);
            coordinatesArray.AddToList(vertexObj);
        }

        res.SetProperty("position", positionObj);
        res.SetProperty("coordinates", coordinatesArray);
        res.SetProperty("id", id);
        res.SetProperty("name", name);

        // Kind and highway appear in the output only when the source had them, while id and name
        // are always written.
        if (kind != null)
        {
            res.SetProperty("kind", kind);
        }
        if (highway != null)
        {
            res.SetProperty("highway", highway);
        }

        return res;
    }
}
