/*
 * Moves and turns a player object on the map from GPS data. Start finds the marker, map, GPS and
 * boundary objects by name and uses the static fields to restore the position from an earlier
 * instance. Each Update then turns the object toward the smoothed compass heading plus a
 * touch-controlled offset. It also converts longitude and latitude into map space and glides
 * toward that point only while it lies inside the boundary polygon. At the end of each Update the
 * position is saved into the static field for the next instance's Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
public class PlayerController : MonoBehaviour
{
    private GpsWrapper gps;
    private MapBehaviour map;
    private BoundaryBehaviour boundary;

    /// <summary>
    /// Slerp state carried from frame to frame; starting at identity, the first frames turn from
    /// identity toward the real heading.
    /// </summary>
    private Quaternion compassSmoothened = Quaternion.identity;
    /// <summary>
    /// Degrees added to the GPS heading, changed by horizontal drags in first-person mode; zero
    /// means pure compass heading.
    /// </summary>
    private float rotationOffset = 0;
    /// <summary>
    /// Cleared when a touch begins while a UI object is selected, so that dragging on the UI does
    /// not rotate the view.
    /// </summary>
    private bool acceptTouch;

    /// <summary>
    /// Static fields are shared by all instances, so the flag is set by the first instance only and
    /// later ones take the stored position instead.
    /// </summary>
    private static bool firstLaunch = true;
    private static Vector3 pos; // record previous position of object when out of scene

    private Transform marker;
    private bool isFirstPerson;
    /// <summary>
    /// The setter also rescales the marker, to 2 in first person and 10 otherwise; set before Start
    /// finds the marker, only the flag changes.
    /// </summary>
    public bool FirstPerson
    {
        get
        {
            return isFirstPerson;
        }
        set
        {
            isFirstPerson = value;
            if (marker != null)
            {
                if (value)
                {
                    marker.localScale = new Vector3(2, 2, 2);
                }
                else
                {
                    marker.localScale = new Vector3(10, 10, 10);
                }
            }
        }
    }

    public bool IsInIntramuros()
    {
        // Without a usable fix there is no position to test, so the answer is false rather than
        // the last known place.
        if(gps.IsWaitingForLocation || gps.HasTimedOut)
        {
            return false;
        }
        Vector3 playerPosInMap = map.GetPositionInMap(gps.Longitude, gps.Latitude);
        return GeomUtils.IsPointInsidePolygon(playerPosInMap.x, playerPosInMap.z, boundary.vertices);
    }

    public void ResetRotationOffset()
    {
        rotationOffset = 0;
    }

    public bool IsRotationOffsetChanged()
    {
        return rotationOffset != 0;
    }

    private void MoveToTarget(Vector3 target)
    {
        // The factor 2 * deltaTime closes part of the gap each frame; at 60 fps that is about 3.3%
        // of the remaining distance, and Lerp clamps the factor at 1 on very long frames.
        transform.position = Vector3.Lerp(transform.position, target, 2 * Time.deltaTime);
    }

    private void Start()
    {
        // Find returns null when the path does not match, and reading .transform then throws, so
        // these scene object names must exist.
        marker = GameObject.Find(gameObject.name + "/Marker").transform;
        map = GameObject.Find("Intramuros").GetComponent<MapBehaviour>();
        gps = GameObject.Find("GpsSystem").GetComponent<GpsWrapper>();
        boundary = GameObject.Find("IntramurosBoundary").GetComponent<BoundaryBehaviour>();
        acceptTouch = true;

        if (PlayerController.firstLaunch == true)
        {
            PlayerController.firstLaunch = false;
            PlayerController.pos = this.transform.position;
        }
        else
        { 
            transform.position = PlayerController.pos;
        }

    }

    void Update()
    {

        // Compass orientation smoothening
        var ori = Quaternion.Euler(0, gps.TrueHeading + rotationOffset, 0);
        // A fixed 0.2 per frame closes 20% of the remaining angle each frame, so how fast it
        // settles depends on frame rate.
        compassSmoothened = Quaternion.Slerp(compassSmoothened, ori, 0.2f);
        transform.rotation = compassSmoothened;


        // Rotation on FPV camera
        if (isFirstPerson && Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                acceptTouch = (EventSystem.current.currentSelectedGameObject == null);
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                acceptTouch = true;
            }
            else if (touch.phase == TouchPhase.Moved && acceptTouch && touch.deltaTime > 0)
            {
                // Scaling by Time.deltaTime / touch.deltaTime adjusts the drag to the render
                // frame; with equal times, a 50 px drag to the right lowers the offset by 2
                // degrees, and the deltaTime > 0 check prevents a division by zero.
                rotationOffset -= touch.deltaPosition.x * Time.deltaTime / touch.deltaTime / 25;
            }
        }

        // Track player movement and check if outside boundary
        Vector3 target = map.GetPositionInMap(gps.Longitude, gps.Latitude);
        // Keeps the current height so the glide happens only in the horizontal plane.
        target.y = transform.position.y;

        // A GPS point outside the boundary is ignored, and the player stays where it last was.
        if (GeomUtils.IsPointInsidePolygon(target.x, target.z, boundary.vertices))
        {
            MoveToTarget(target);
        }

        // save value of position
        pos = transform.position;
        
    }

}
