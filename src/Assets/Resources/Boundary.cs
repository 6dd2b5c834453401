/*
 * Loads a polygon boundary from "<name>.json" in the working directory and keeps its vertices in
 * scaled Mercator coordinates. It also keeps the centre of their bounding box. If the file is
 * absent, nothing is parsed and the vertex list stays null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Boundary {
	private List<Vector2> vertices;	

	private Vector2 midPoint;

	public Boundary(string boundaryName, double resolution) {

		string filepath = boundaryName + ".json";
		//check if file exists in storage
		if (File.Exists(filepath)) {
			//File exists, read file
			string jsonString;
			using (StreamReader inputStreamReader = new StreamReader(filepath)) {
				jsonString = inputStreamReader.ReadToEnd();
			}
			
			JsonObj boundaryJson = JsonObj.Parse(jsonString);
			Parse(boundaryJson, resolution);
		}
	}

	public bool ContainsPoint(float x, float y) {
		return ContainsPoint(new Vector2(x, y));
	}
	
	public bool ContainsPoint(Vector2 p) {
		return GeomUtils.IsPointInsidePolygon(p, vertices);
		
	}

	private void Parse(JsonObj boundaryJson, double resolution) {
		vertices = new List<Vector2>();
		midPoint = new Vector2();

		JsonObj geometries = boundaryJson["geometries"];
		// Only the first geometry's coordinates are read, as a flat list of [longitude, latitude]
		// pairs.
		JsonObj coordinates = geometries.list[0]["coordinates"];
		List<JsonObj> points = coordinates.list;
		
		bool hasBounds = false;
		double minX = 0; double minZ = 0; double maxX = 0; double maxZ = 0;

		for (int i = 0; i < points.Count; i++) {
			JsonObj point = points[i];
			Vector2D mercator = GeomUtils.MercatorProjection(point.list[0].n, point.list[1].n);
			// Dividing by resolution gives the same scale that MapBehaviour uses for map
			// positions.
			mercator = mercator / resolution;
			vertices.Add(new Vector2 ((float) mercator.x, (float) mercator.y));
			//Find the midpoint of the boundary
			if (!hasBounds) {
				hasBounds = true;
				minX = maxX = mercator.x; minZ = maxZ = mercator.y;
			} else {
				// Else-if works because the first point sets min and max to the same value, so a
				// later coordinate cannot be both below min and above max.
				if (mercator.x < minX) {
					minX = mercator.x;
				} else if (mercator.x > maxX) {
					maxX = mercator.x;
				}
				
				if (mercator.y < minZ) {
					minZ = mercator.y;
				} else if (mercator.y > maxZ) {
					maxZ = mercator.y;
				}

			}
			
		}
		
		// Centre of the bounding box; e.g. x values 2, 8, 5 give min 2 and max 8, so the midpoint
		// x is 2 + 3 = 5.
		midPoint.x = (float) (minX + (maxX - minX) / 2);
		midPoint.y = (float) (minZ + (maxZ - minZ) / 2);
	}

	public List<Vector2> GetVertices() {
		return vertices;
	}
	
	public Vector2 GetMidPoint() {
		return midPoint;
	}
}
