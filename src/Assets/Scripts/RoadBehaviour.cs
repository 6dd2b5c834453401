/*
 * Builds the visible geometry of one road on its own GameObject from an ordered list of points.
 * The points are drawn either as a LineRenderer or as a generated mesh. The mesh path places two
 * edge vertices beside each point in the xz plane. Where two segments meet, those vertices go
 * where the offset edge of the previous segment crosses a line through the point. The triangles
 * form a strip with two per segment. Each call adds new components to the GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoadBehaviour : MonoBehaviour
{

    public RoadBehaviour()
    {
    }

    /// <summary>
    /// Leaving mat null keeps the renderer's default material.
    /// </summary>
    public void CreateRoad(List<Vector3> vertices, Material mat = null, bool useLineRenderer = true)
    {
        if (useLineRenderer)
        {
            CreateLineRenderer(vertices, mat);
        }
        else
        {
            CreateMesh(vertices, mat);
        }
    }

    private void CreateLineRenderer(List<Vector3> vertices, Material material)
    {
        // An empty list adds no component; a single point still gets a one-point line.
        if (vertices.Count == 0)
        {
            return;
        }

        LineRenderer lr = gameObject.AddComponent<LineRenderer>();
        // Points are taken in local space, so the line follows the object's transform.
        lr.useWorldSpace = false;
        lr.SetVertexCount(vertices.Count);
        for (int i = 0; i < vertices.Count; i++)
        {
            lr.SetPosition(i, vertices[i]);
        }
        lr.SetWidth(2, 2);
        if (material != null)
        {
            lr.material = material;
        }
    }

    private void CreateMesh(List<Vector3> vertices, Material material)
    {
        // At least two points are needed to get a direction for the first and last edges.
        if (vertices.Count < 2)
        {
            return;
        }

        // Each edge vertex is offset by half the width, 0.5, to either side of the center line.
        float roadWidth = 1;

        List<Vector3> meshVertices = new List<Vector3>();
        List<int> meshIndices = new List<int>();

        Vector3 firstDir = (vertices[1] - vertices[0]).normalized;
        Vector3 lastDir = (vertices[vertices.Count - 1] - vertices[vertices.Count - 2]).normalized;

        // Generate first two vertices
        Vector3 up = new Vector3(-firstDir.z, 0, firstDir.x).normalized;
        meshVertices.Add(vertices[0] + up * roadWidth / 2);
        meshVertices.Add(vertices[0] - up * roadWidth / 2);

        // Generate vertices for each joint
        for (int i = 1; i < vertices.Count; i++)
        { 
            int prev = i - 1;
            int next = i + 1;

            Vector3 v1;
            Vector3 v2;
            // The end point has no following segment, so it is offset straight out from the last
            // segment.
            if (i == vertices.Count - 1)
            {
                up.x = -lastDir.z;
                up.z = lastDir.x;
                up = up.normalized;

                v1 = vertices[i] + up * roadWidth / 2;
                v2 = vertices[i] - up * roadWidth / 2;
            }
            else
            {
                // Both directions point away from point i, so their sum points along the bisector
                // of the corner.
                Vector3 prevDir = (vertices[prev] - vertices[i]).normalized;
                Vector3 nextDir = (vertices[next] - vertices[i]).normalized;
                Vector3 dir;

                Vector3 avgDir = (prevDir + nextDir).normalized;
                // On a straight joint the two directions cancel; for points (0,0),(1,0),(2,0) at i
                // = 1 the sum is zero and the fallback is (0,0,1).
                if (avgDir.magnitude == 0)
                {
                    avgDir = new Vector3(-nextDir.z, 0, nextDir.x);
                }
                Vector3 cross = Vector3.Cross(prevDir, nextDir);
                if (cross.y > 0)
                {
                    dir = avgDir;
                }
                else
                {
                    dir = -avgDir;
                }

                // The previous pair's edge vertex is moved along the previous segment until it
                // meets the line through point i; in the straight example, (0,0,0.5) moving along
                // (1,0,0) meets x = 1 at (1,0,0.5).
                v1 = Intersection(meshVertices[i * 2 - 2], -prevDir, vertices[i], dir);
                v2 = Intersection(meshVertices[i * 2 - 1], -prevDir, vertices[i], -dir);

            }

            meshVertices.Add(v1);
            meshVertices.Add(v2);
            // Create indices
            meshIndices.Add(i * 2 - 2);
            meshIndices.Add(i * 2);
            meshIndices.Add(i * 2 - 1);

            meshIndices.Add(i * 2);
            meshIndices.Add(i * 2 + 1);
            meshIndices.Add(i * 2 - 1);
        }

        // Generate mesh and mesh filter
        Mesh mesh = new Mesh();
        mesh.vertices = meshVertices.ToArray();
        mesh.triangles = meshIndices.ToArray();
        // Bounds and normals are computed from the vertices and triangles assigned just above.
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        if (material != null)
        {
            meshRenderer.material = material;
        }
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh;
    }

    // http://rosettacode.org/wiki/Find_the_intersection_of_two_lines#C.23
    private Vector3 Intersection(Vector3 p1, Vector3 dir1, Vector3 p2, Vector3 dir2)
    {
        // Works in the xz plane only; a joint where the path turns straight back makes the two
        // lines parallel, and the zero vector is returned.
        float denom = dir1.z * dir2.x - dir1.x * dir2.z;
        if (denom == 0)
        {
            return Vector3.zero;
        }

        Vector3 p = p1 - p2;
        // num is the distance along dir1 to the crossing point; with p1 (0,0,0.5), dir1 (1,0,0),
        // p2 (1,0,0) and dir2 (0,0,-1), denom is 1, num is 1 and the result is (1,0,0.5).
        float num = (p.x * dir2.z - dir2.x * p.z) / denom;
        return p1 + dir1 * num;
    }
}
