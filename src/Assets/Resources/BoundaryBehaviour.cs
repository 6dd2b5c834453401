/*
 * On Start, loads the Intramuros boundary from Resources under Application.dataPath at the map's
 * resolution and stores its vertices shifted by the map position, x by map x and y by map z.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class BoundaryBehaviour : MonoBehaviour {

	//boundary in the map's x/z space
	public List<Vector2> vertices;

	void Start () {
		MapBehaviour map = GameObject.Find("Intramuros").GetComponent<MapBehaviour>();
		Boundary boundary = new Boundary(Path.Combine(Application.dataPath, "Resources", "Intramuros"), map.resolution);
		vertices = new List<Vector2>();
		foreach (Vector2 vertex in boundary.GetVertices()) {
			vertices.Add(new Vector2(vertex.x - map.position.x, vertex.y - map.position.z));
		}
	}
}
