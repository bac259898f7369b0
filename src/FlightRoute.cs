/*
 * Holds a route's briefing text, time-weather id and checkpoint rule, set in the inspector.
 */
using UnityEngine;

public class FlightRoute : MonoBehaviour {
	
	public string BriefingText;
	public int TimeWeatherId;
	public bool MandatoryCheckpoints = false;
}
