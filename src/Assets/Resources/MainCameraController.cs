using UnityEngine;

/// <summary>
/// Top-down map camera. One finger pans, two fingers zoom, twist or tilt, and every move that would
/// leave the camera height outside 50..150 is undone.
/// </summary>
public class MainCameraController : MonoBehaviour {

	Camera cameraObj;

	BoundaryBehaviour boundary;
	ButtonCanvasBehaviour buttonCanvas;
	MapSceneBehaviour mapScene;
	MapBehaviour map;
	GpsWrapper gpsSystem;

	/// <summary>
	/// READY is a two-finger gesture whose kind is not yet decided. Any change in finger count
	/// sends the state back to IDLE.
	/// </summary>
	private enum GestureState
	{
		IDLE, READY, PANNING, ZOOMING, ROTATING, ROTATING_X
	}
	private GestureState currentState;

	Vector3 dragOrigin, rotateOrigin;

	Vector2 fingerPos0, fingerDelta0, fingerPos1, fingerDelta1;

	bool acceptTouch;

	Plane plane;

	Vector3 from, to;
	float moveTime;

	void Start () {
		// Ground plane at y = 0. Every screen-to-world conversion in this class projects onto it.
		plane = new Plane (Vector3.up, Vector3.zero);
		cameraObj = GetComponent<Camera>();
		boundary = GameObject.Find("IntramurosBoundary").GetComponent<BoundaryBehaviour>();
		mapScene = GameObject.Find("MapScene").GetComponent<MapSceneBehaviour>();
		map = GameObject.Find("Intramuros").GetComponent<MapBehaviour>();
		gpsSystem = GameObject.Find("GpsSystem").GetComponent<GpsWrapper>();
		currentState = GestureState.IDLE;
	}
	
	// Update is called once per frame
	void Update () {

		//if there's no button overlay canvas, find it
		if (buttonCanvas == null) {
			// Looked up every frame until one exists. Until then the overlay never blocks input.
			if (GameObject.Find("ButtonCanvas") != null) {
				buttonCanvas = GameObject.Find("ButtonCanvas").GetComponent<ButtonCanvasBehaviour>();
			}

		} else {
			//If button overlay is showing, do not accept input.
			if (buttonCanvas.overlayShowing) {
				// This return also skips the glide at the end of Update, so a CenterToPlayer move
				// pauses while an overlay is up.
				return;
			}
		}

		//if no touch
		if (Input.touchCount == 0) {
			currentState = GestureState.IDLE;

		} else {
			//Initialize the gesture if it is the first touch and no UI is touched
			Touch touch1 = Input.GetTouch(0);
			if (touch1.phase == TouchPhase.Began) {
				// Decided only when the first finger goes down, and kept for the whole gesture.
				acceptTouch = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null;
			} 
			//UI check

			//only accept touch if first touch was not on UI element (i.e. EventSystem returns a null game ojbect)
			if (acceptTouch) {

				//-PAN
				if (Input.touchCount == 1) {
					//if current state is not idle, do not transition the state
					if (currentState != GestureState.IDLE) {
						// Coming down from two fingers to one skips a frame before panning, so the
						// leftover finger does not jerk the map.
						currentState = GestureState.IDLE;
					} else if ((touch1.phase == TouchPhase.Moved)) {

						// The touch delta is rescaled to this frame's length, e.g. a 20 px delta
						// over a 0.02 s touch interval in a 0.016 s frame pans by 16 px.
						Pan(touch1.position - touch1.deltaPosition * Time.deltaTime / touch1.deltaTime, touch1.position);
						mapScene.UnselectScene();
					} else if (touch1.phase == TouchPhase.Ended) {
						//tap check
						if (touch1.tapCount == 1) {
							// Only a single tap selects. Double taps fall through.
							Tap(touch1.position);

						}
					}

				//only accept input if two touches are supported
				} else if(Input.touchCount > 2) {

					// Three or more fingers cancel any gesture in progress.
					currentState = GestureState.IDLE;
					mapScene.UnselectScene();
				//-ROTATE AND ZOOM
				}  else {
					mapScene.UnselectScene();
					//ready state
					Touch touch2 = Input.GetTouch(1);
					// First two-finger frame: record start positions and the pivot, which stays
					// fixed for the whole gesture.
					if (currentState == GestureState.IDLE) {
						//check if UI element was touched (UI does not interfere with this gesture)
						acceptTouch = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null;
						//prepare variables for zooming, rotating
						currentState = GestureState.READY;

						fingerPos0 = touch1.position;
						fingerPos1 = touch2.position;
						
						fingerDelta0 = new Vector2(0, 0);
						fingerDelta1 = new Vector2();
						//get rotate origin
						Vector3 screenCenter = new Vector3 (Screen.width/2, Screen.height/2, cameraObj.nearClipPlane);
						// ScreenPointToRay ignores z, so this is the ground point under the screen
						// centre.
						rotateOrigin = GetPointInWorld(screenCenter);

					} else if ((touch1.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Stationary ) && (touch2.phase == TouchPhase.Moved|| touch2.phase == TouchPhase.Stationary)) {
						
						// Previous finger positions are rebuilt with the same frame scaling as
						// Pan.
						Vector3 pastTouch1 = GetPointInWorld(touch1.position - touch1.deltaPosition * Time.deltaTime / touch1.deltaTime);
						Vector3 pastTouch2 = GetPointInWorld(touch2.position - touch2.deltaPosition * Time.deltaTime / touch2.deltaTime);
						Vector3 curTouch1 = GetPointInWorld(touch1.position);
						Vector3 curTouch2 = GetPointInWorld(touch2.position);

						//Calculate the magnitude of the old vector (from touch1 to touch2) and the new vector
						float delta = (curTouch2 - curTouch1).magnitude - (pastTouch2 - pastTouch1).magnitude;

						//angle between old vector and new vector
						float angle = Vector3.Angle((pastTouch2 - pastTouch1), (curTouch2 - curTouch1));

						//determine which gesture is performed if the current state is ready
						if (currentState == GestureState.READY) {
							// Deltas add up until one finger has moved over 10 px. Then the
							// gesture is classified once and kept until the finger count changes.
							fingerDelta0 += touch1.deltaPosition;
							fingerDelta1 += touch2.deltaPosition;
							
							//check X-axis rotation
							if (fingerDelta0.magnitude > 10) {
								// Both fingers moving the same way (within 30°) tilt. Moving along
								// the line between them zooms. Anything else twists.
								if (Vector2.Angle(fingerDelta0, fingerDelta1) < 30) {
									currentState = GestureState.ROTATING_X;
								} else if (Vector2.Angle (fingerDelta0, fingerPos1 - fingerPos0) < 30
								           || Vector2.Angle (fingerDelta0, fingerPos1 - fingerPos0) > 150) {
									currentState = GestureState.ZOOMING;
									
								} else {
									currentState = GestureState.ROTATING;
								}
								
							} else if (fingerDelta1.magnitude > 10) {
								// Mirror of the branch above, for when the second finger moved
								// first.
								if (Vector2.Angle(fingerDelta0, fingerDelta1) < 30) {
									currentState = GestureState.ROTATING_X;
								} else if (Vector2.Angle (fingerDelta1, fingerPos0 - fingerPos1) < 30
								           || Vector2.Angle (fingerDelta1, fingerPos0 - fingerPos1) > 150) {
									currentState = GestureState.ZOOMING;
								} else {
									currentState = GestureState.ROTATING;
								}
							}
						}

						// Tilt step is five times the ground distance the first finger covered. An
						// upward drag tilts the other way.
						if (currentState == GestureState.ROTATING_X) {
							//rotate along x-axis
							float x_rotateDelta = (GetPointInWorld(touch1.position) - GetPointInWorld(touch1.position - touch1.deltaPosition)).magnitude*5;
							
							//rotate along inverted axis
							if(touch1.deltaPosition.y > 0) {
								x_rotateDelta *= -1;
							}
							
							//prevent unwanted rotation by just not rotating the camera if it will result in not being able to see the center
							float camOrientation_x = cameraObj.transform.rotation.eulerAngles.x + x_rotateDelta;
							// A step that would leave pitch outside 40..90 is dropped entirely,
							// not clamped, e.g. 85 + 10 = 95 is ignored.
							if (40 <= camOrientation_x && camOrientation_x <= 90)   {
								RotateAround(rotateOrigin, cameraObj.transform.right, x_rotateDelta);
							}
						} else if (currentState == GestureState.ZOOMING){
							// delta is the change in ground distance between the fingers, so
							// spreading them moves the camera forward.
							Zoom (delta);
						} else if (currentState == GestureState.ROTATING) {
							//rotate around z-axis
							Vector3 crossProd = Vector3.Cross(pastTouch2 - pastTouch1, curTouch2 - curTouch1);
							// Vector3.Angle is unsigned, so the sign of the cross product's y
							// picks the direction. Parallel vectors give 0 and no turn.
							if (crossProd.y != 0) {
								RotateAround(rotateOrigin, Vector3.up, (crossProd.y < 0) ? angle: -angle);
							}
						}
					}
				}
				
			}
			
		}
		//Move the camera to the target location
		if (moveTime > 0) {
			// Glide over 0.5 s, e.g. moveTime 0.3 gives t = 0.4. Lerp clamps t above 1 on the last
			// frame, so the move ends exactly at `to`. It overwrites any pan made in the same
			// frame.
			moveTime -= Time.deltaTime;
			transform.position = Vector3.Lerp(from, to, (0.5f-moveTime)/ 0.5f);
		}
	}

	/*
	 * increment - positive = zoom in, negative zoom out
	 */
	private void Zoom (float increment) {
		// Moves along the camera's own forward axis. A step that would put the height outside
		// 50..150 is reverted whole, so the height can stop short of a limit.
		Vector3 move = Vector3.forward * increment;
			cameraObj.transform.Translate(move);
		if (cameraObj.transform.position.y < 50 || cameraObj.transform.position.y > 150) {
			cameraObj.transform.Translate(-move);
		}
	}

	//FUNCTION - Takes two parameters: Start and End Positions to be converted to World Positions to calculate move direction and magnitude
	void Pan (Vector3 start, Vector3 end){
		//Important variables
		Vector3 panMagnitude = GetPointInWorld(end) - GetPointInWorld(start); //Original calculation
		
		//ACTUAL MOVE - base on pinch zoom calculations
		cameraObj.transform.Translate(-panMagnitude, Space.World);

		//BOUNDS COLLISION TEST
		Vector3 focus = GetPointInWorld(cameraObj.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0f)));
	
		//If predicted camera location is out of bounds, don't move the camera by lining up with the edge of the Intramuros wall.
		if (!GeomUtils.IsPointInsidePolygon(focus.x, focus.z, boundary.vertices) || cameraObj.transform.position.y < 50 || cameraObj.transform.position.y > 150) {
			// Both ground points lie on y = 0, so the pan is horizontal. The whole step is undone
			// if the view centre would leave the boundary polygon.
			cameraObj.transform.Translate(panMagnitude, Space.World);
		} 

	}

	/*
	 * Rotates around point around the axis by the angle specified
	 */

	private void RotateAround(Vector3 point, Vector3 axis, float angle) {
		// Undone if the orbit would take the height outside 50..150.
		cameraObj.transform.RotateAround(point, axis, angle);
		if (cameraObj.transform.position.y < 50 || cameraObj.transform.position.y > 150) {
			cameraObj.transform.RotateAround(point, axis, -angle);
		}
	}

	/*
	 * returns the point on the horizontal plane intersected by the ray of the point on screen
	 */
	Vector3 GetPointInWorld(Vector3 screenPoint) {
		Ray ray = cameraObj.ScreenPointToRay(screenPoint);
		float distance;
		plane.Raycast(ray, out distance);
		// The result always lies on y = 0.
		return ray.GetPoint(distance);
	}

	void Tap(Vector3 screenPosition) {
		RaycastHit hit;
		Ray ray = cameraObj.ScreenPointToRay(Input.mousePosition);
		
		// A hit without a SceneObjectBehaviour clears the selection. A ray hitting nothing leaves
		// it as it is.
		if (Physics.Raycast(ray, out hit)) {
			SceneObjectBehaviour scene = hit.collider.gameObject.GetComponentInParent<SceneObjectBehaviour>();
			if (scene != null) {
				mapScene.SelectScene(scene);
			} else {
				mapScene.UnselectScene();
			}
			
		}
	}
	

	public void CenterToPlayer(Vector3 playerPosition) {
		Vector3 dest = playerPosition;
		//Camera focus point is not the center of the screen, but the center of the view, always xz plane 
		Vector3 focus = GetPointInWorld(cameraObj.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0f)));
		// Height is kept, so only x and z shift.
		dest.y = focus.y;
		Vector3 offset = dest - focus;
		
		from = transform.position;
		to = transform.position + offset;
		// Update carries out the move over the next 0.5 s.
		moveTime = 0.5f;
	}


	//Sets dummy location for gps
	void SetDummyLocation(Vector3 screenPoint) {
		Ray ray = cameraObj.ScreenPointToRay(screenPoint);
		float distance;
		Plane gpsPlane = new Plane (Vector3.up, Vector3.up * 15);
		gpsPlane.Raycast(ray, out distance);
		Vector3 screenWorld = ray.GetPoint(distance);
		Vector2 lonLat = map.GetLonLatFromXZ(screenWorld.x, screenWorld.z);
		gpsSystem.SetDummyLocation(lonLat.x, lonLat.y);
		gpsSystem.ToggleUseDummy();

	}

}
