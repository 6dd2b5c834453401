/*
 * Turns one GeoJSON-style feature into a building: it reads height, id and name from properties,
 * and projects each polygon ring into scaled Mercator space. It then stores the ring vertices
 * relative to the centre of their shared bounding box. ToJson later triangulates and extrudes
 * those rings through MeshUtils. It serialises the resulting mesh, the position, the id and the
 * name as a JsonObj tree.
 */
using UnityEngine;
using System.Collections.Generic;



public class Building {
	
	//Usually only the first one is important, but just in case there are holes
	private List<List<Vector2>> vertices;
	private float height;
	private string name;
	private string id;
	
	//Position of building
	private Vector2 position;

	public Building() {
		vertices = new List<List<Vector2>>();
	}

	public Building(JsonObj buildingData, double resolution) {
		vertices = new List<List<Vector2>>();
		position = new Vector2();
		parse(buildingData, resolution);
	}

		
	public List<List<Vector2>> Vertices {
		get { return vertices; } set { vertices = value; }
	}
	
	public float Height {
		get { return height; } set { height = value; }
	}

	public string Name {
		get { return name; } set { name = value; }
	}

	public string Id {
		get { return id; } set { id = value; }
	}

	public Vector2 Position {
		get { return position; } set { position = value; }
	}

	private void parse(JsonObj buildingData, double resolution) {
		JsonObj properties = buildingData["properties"];
		extractProperties(properties);
		// Only Polygon geometries are read; for any other type the vertex list stays empty and the
		// position stays at zero.
		if (buildingData["geometry"] != null && buildingData["geometry"]["type"] != null && buildingData["geometry"]["type"].str == "Polygon") {
			JsonObj shapes = buildingData["geometry"]["coordinates"];
			if (shapes.list != null) {
				List<JsonObj> shapesList = shapes.list;
				

				//compute the zCenter, xCenter
				
				double minX = 0, minY = 0, maxX = 0, maxY = 0;
				bool hasBounds = false;
				
				
				for (int j = 0; j < shapesList.Count; j++) {
					List<JsonObj> shape = shapesList[j].list;
					if (shape != null) {
						List<Vector2> vertex = new List<Vector2>();
						// The last point of each ring is skipped because GeoJSON rings repeat
						// their first point at the end.
						for (int i = 0; i < shape.Count - 1; i++) {
							JsonObj p1 = shape[i];
							Vector2D mercator = GeomUtils.MercatorProjection(p1.list[0].n, p1.list[1].n);
							mercator = mercator / resolution;
							
							
							if (!hasBounds) {
								hasBounds = true;
								minX = maxX = mercator.x;
								minY = maxY = mercator.y;
							} else {
								minX = System.Math.Min(mercator.x, minX);
								maxX = System.Math.Max(mercator.x, maxX);
								
								minY = System.Math.Min(mercator.y, minY);
								maxY = System.Math.Max(mercator.y, maxY);
								
							}
							vertex.Add(new Vector2 ((float) mercator.x, (float) mercator.y));
						}
						vertices.Add(vertex);
					}
				}
				
				// The position is the centre of the box spanning all rings, and each vertex is
				// then shifted by it; e.g. x from 10 to 20 gives position 15, so a vertex at 10
				// becomes -5.
				position.x = (float) (minX + (maxX - minX) / 2);
				position.y = (float) (minY + (maxY - minY) / 2);
				for (int j = 0; j < vertices.Count; j++) {
					for (int i = 0; i < vertices[j].Count; i++) {
						vertices[j][i] -= position;
					}
				}
				
			}
		}

	}

	private void extractProperties(JsonObj propertiesObj) {
		if (propertiesObj == null) {
			return;
		}
		//if height is not present, just default it to 10.
		if (propertiesObj["height"] != null) {
			// Height is read as a float through the JSON value's string.
			height = propertiesObj["height"].f;
		} else {
			height = 10;
		}
		
		id = propertiesObj["id"].str;
		
		if (propertiesObj["name"] != null) {
			name = propertiesObj["name"].str;
		} else {
			// With no name property, the name is built from the id, e.g. id "7" gives "building
			// 7".
			name = "building " + id;
		}
	}

	public JsonObj ToJson() {
		JsonObj buildingJson = new JsonObj (JsonObj.JsonType.OBJECT);
		List<int> triangles = new List<int>();
		List<Vector3> vertices3 = new List<Vector3>();
		List<Vector2> vertices2 = new List<Vector2>();
		
		MeshUtils.Triangulate(this.vertices, vertices2);
		
		MeshUtils.extrudeFromPolygon(vertices2, vertices3, triangles, height);
		
		// These ground-level copies are appended after whatever extrudeFromPolygon added to
		// vertices3, so their indices start at its count at that point.
		for (int k = 0; k < vertices2.Count; k++) {
			vertices3.Add(new Vector3(vertices2[k].x, 0, vertices2[k].y));
		}
		
		JsonObj verticesJson = new JsonObj (JsonObj.JsonType.ARRAY);
		for(int k = 0; k < vertices3.Count; k ++) {
			JsonObj vertex = new JsonObj (JsonObj.JsonType.OBJECT);
			vertex.SetProperty("x", vertices3[k].x);
			vertex.SetProperty("y", vertices3[k].y);
			vertex.SetProperty("z", vertices3[k].z);
			verticesJson.AddToList(vertex);
		}
		
		JsonObj trianglesJson = new JsonObj (JsonObj.JsonType.ARRAY); 
		// Each index is written as a string, since JsonObj prints every scalar in quotes.
		for(int k = 0; k < triangles.Count; k ++) {
			JsonObj triangle = new JsonObj (JsonObj.JsonType.VALUE);
			triangle.Value = triangles[k].ToString();
			trianglesJson.AddToList(triangle);
		}
		
		JsonObj locationJson = new JsonObj (JsonObj.JsonType.OBJECT); 	
		locationJson.SetProperty("x", position.x);
		locationJson.SetProperty("y", position.y);
		buildingJson.SetProperty("coordinates", verticesJson);
		buildingJson.SetProperty("indices", trianglesJson);
		buildingJson.SetProperty("position", locationJson);
		buildingJson.SetProperty("id", id);
		buildingJson.SetProperty("name", name);
		return buildingJson;
	}

}
