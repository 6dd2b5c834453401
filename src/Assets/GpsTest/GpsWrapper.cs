/*
 * Exposes the device location and compass through properties, with a fixed location that can be
 * switched in instead. StartGps must be called first: until then IsWaitingForLocation and
 * HasTimedOut are false. After that, both depend on Input.location.status and the time since the
 * start, unless the fixed location is in use.
 */
using UnityEngine;

public class GpsWrapper : MonoBehaviour {
	//seconds without a fix before the signal is taken as lost
	private static readonly float TIMEOUT = 10.0f;

	private float startTime;
	private bool useDummy = false;
	private float dummyLongitude, dummyLatitude;

	public bool Started { get; private set; }

	public void StartGps() {
		Input.location.Start();
		Input.compass.enabled = true;
		startTime = Time.time;
		Started = true;
	}

	public bool IsWaitingForLocation {
		get { return Started && !useDummy && Input.location.status != LocationServiceStatus.Running; }
	}

	public bool HasTimedOut {
		// True once 10 seconds pass without Running, or as soon as the status is Failed, while
		// still waiting.
		get { return IsWaitingForLocation && (Time.time - startTime > TIMEOUT || Input.location.status == LocationServiceStatus.Failed); }
	}

	public float Latitude {
		get { return useDummy ? dummyLatitude : Input.location.lastData.latitude; }
	}

	public float Longitude {
		get { return useDummy ? dummyLongitude : Input.location.lastData.longitude; }
	}

	public float TrueHeading {
		get { return Input.compass.trueHeading; }
	}

	public void SetDummyLocation(float longitude, float latitude) {
		dummyLongitude = longitude;
		dummyLatitude = latitude;
	}

	public void ToggleUseDummy() {
		useDummy = !useDummy;
	}
}
