/*
 * Converts between longitude/latitude and scene x/z: coordinates are Mercator-projected, divided
 * by resolution and offset by the map origin in position. GetLonLatFromXZ undoes those steps in
 * reverse order.
 */
using UnityEngine;

public class MapBehaviour : MonoBehaviour {

	//top left location of map
	[HideInInspector]
	public Vector3 position;

	[HideInInspector]
	//meters per mm
	public double resolution = 1;

	public Vector3 GetPositionInMap(double lon, double lat) {
		Vector2D mercator = GeomUtils.MercatorProjection(lon, lat);
		mercator = mercator / resolution;
		Vector3 xzPos =  new Vector3 ((float) mercator.x, 0, (float) mercator.y);
		xzPos = xzPos - position;
		return xzPos;
	}

	public Vector2 GetLonLatFromXZ(float x, float z) {
		double newX = (x + position.x) * resolution;
		double newZ = (z + position.z) * resolution;
		Vector2 lonLat = GeomUtils.xyToLonLat(newX, newZ);
		return lonLat;
	}
}
