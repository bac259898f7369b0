/*
 * Tracks an aircraft along one selected route of ordered checkpoints that ends in a landing area,
 * and reports progress to an event receiver through SendMessage callbacks. SelectRoute activates a
 * route, sorts its checkpoints and resets the shared progress index. Update then advances that
 * index through GoToNextCheckpoint each time the aircraft flies through or past a checkpoint.
 * Landing inside the area, a crash or a WinMissionNow request moves the index to the landed flag,
 * and after a countdown Update sends a Result with the star score. ResetAircraft must supply an
 * aircraft first, since Update does nothing without one.
 */
using System;
using UnityEngine;

public class FlightRoutesManager : MonoBehaviour
{
    /// <summary>
    /// Route outcome passed to the ended callback; a null checkpoint array counts as zero
    /// checkpoints.
    /// </summary>
    public struct Result
    {
        public int IdxRoute;
        public string Crashed;
        public int TotalCheckpoints;
        public int CollectedCheckpoints;

        public Result(int idxRoute, string crashed, FlightCheckpoint[] checkpoints, int collectedCheckpoints) : this()
        {
            this.IdxRoute = idxRoute;
            this.Crashed = crashed;
            TotalCheckpoints = checkpoints != null ? checkpoints.Length : 0;
            CollectedCheckpoints = collectedCheckpoints;
        }


        /// <summary>
        /// Integer division rounds down, so 4 of 5 checkpoints gives 12/5 = 2 stars and only a full
        /// set reaches 3.
        /// </summary>
        public int GetNumStars()
        {
            if (TotalCheckpoints == 0)
    			return 3;  // Routes without checkpoints always get 3 stars
            return (3 * CollectedCheckpoints) / TotalCheckpoints;
        }
    }

    /// <summary>
    /// Negative values stored in crtCheckpoint in place of an index; any value of zero or more
    /// means a checkpoint is still pending.
    /// </summary>
    private const int FlagNoCheckpoints=-1;
    private const int FlagLanded=-2;    // Route has been completed already
    private const float TimeRouteEnded=4.0f;    // If the route ends, wait 4 seconds before notifying

    public FlightRoute[] Routes;
    public GameObject EventReceiver=null;
    public string CallbackCheckpoint=null;
    public string CallbackLanded=null;
    public string CallbackEnded=null;
    public string CallbackAfterCrash=null;
    public AudioClip CheckpointClip=null;
    public AudioClip CheckpointMissedClip=null;
    public AudioClip LandedClip=null;

	[HideInInspector]
	public int IdxCrtRoute;


    private AircraftController aircraft=null;
    private FlightRoute crtRoute=null;
    private FlightCheckpoint[] checkpoints=null;
    private LandingArea landingArea=null;
	/// <summary>
	/// Index of the pending checkpoint in the Id-sorted array, or one of the flags above.
	/// </summary>
	private int crtCheckpoint=FlagNoCheckpoints;
    private int crtCollectedCheckpoints=0;
    /// <summary>
    /// Seconds left before the ended callback fires; soundCooloffTime spaces out the
    /// missed-checkpoint sound by half a second.
    /// </summary>
    private float countdownRouteEnded=0.0f;
    private float soundCooloffTime=0.0f;

    public bool immediateWin=false;

    public float CheckpointsRadius=70.0f;
    public float AudioClipsVolume=0.5f;

	/// <summary>
	/// Passing this index to SelectRoute starts a free flight with no active route.
	/// </summary>
	public static int IdxFreeflightRoute=1000;

    /// <summary>
    /// The pending checkpoint comes first, then the landing area, else null, as in free flight.
    /// </summary>
    public Transform CrtTrackingPosition
    {
        get
        {
			return (crtCheckpoint >= 0) ? checkpoints[crtCheckpoint].transform : (landingArea != null) ? landingArea.transform : null;
        }
    }

    private void Start()
    {
        immediateWin=false;

		// Deactivate all routes
		foreach(FlightRoute route in Routes)
			route.gameObject.SetActive(false);
    }

    public void ResetAircraft(AircraftController newAircraft)
    {
        aircraft = newAircraft;
    }

    /// <summary>
    /// A negative index asks for the briefing of the currently selected route, or an empty string
    /// when none is selected.
    /// </summary>
    public string GetRouteInfo(int idxRoute)
    {
        if (idxRoute < 0)
        {
			if (crtRoute != null)
				return crtRoute.BriefingText;
			else
				return string.Empty;
        }
		else
        	return Routes[idxRoute].BriefingText;
    }
    
    public int GetCrtRouteTimeWeatherId()
    {
		if (crtRoute != null)
			return crtRoute.TimeWeatherId;
		else
			return -1;
    }

    /// <summary>
    /// Any non-positive index, meaning either flag or the first checkpoint, gives 0; otherwise 5
    /// checkpoints at index 2 give 3.
    /// </summary>
    public int GetCheckpointsRemaining()
    {
        if (crtCheckpoint <= 0 || checkpoints == null)
            return 0;
        else
            return checkpoints.Length - crtCheckpoint;
    }

    /// <summary>
    /// Returns two transforms of the chosen route: the ground start, which falls back to this
    /// object's own transform, and an in-air camera start that may be null. A non-negative index
    /// switches to that route; a negative one other than the free-flight index restarts the current
    /// route, which needs a route already selected.
    /// </summary>
    public Transform[] SelectRoute(int idxRoute)
	{
		FlightRoute selectedRoute;

		if (idxRoute != IdxFreeflightRoute)
		{		
			// Activate newly selected route
			if (idxRoute >= 0)
			{
				// Deactivate previously selected route, if any
				if (crtRoute != null)
					crtRoute.gameObject.SetActive(false);

				IdxCrtRoute=idxRoute;
				crtRoute=Routes[idxRoute];
				crtRoute.gameObject.SetActive(true);
				landingArea=crtRoute.GetComponentInChildren<LandingArea>();
				checkpoints=crtRoute.GetComponentsInChildren<FlightCheckpoint>();
			}


	        // Every checkpoint is marked as upcoming, sorted by Id and the first made current; the
	        // landing area stays hidden until GoToNextCheckpoint passes the first checkpoint.
	        if (checkpoints.Length>0)
	        {
				// Pre-set state of all checkpoints to next
	            foreach(FlightCheckpoint checkpoint in checkpoints)
					checkpoint.SetNextState(true);
				
	            // Sort checkpoints by Id
	            Array.Sort(checkpoints,delegate(FlightCheckpoint fc1, FlightCheckpoint fc2) { return ( fc1.Id < fc2.Id ? -1 : 1) ; });
	
				// First checkpoint is the current one
	            checkpoints[0].SetNextState(false);

	            crtCheckpoint=0;

				landingArea.ShowHide(false);
			}
			else
			{
				crtCheckpoint=FlagNoCheckpoints;
			}
			
			// Makes a negative argument report the index of the route actually used.
			idxRoute=IdxCrtRoute;
			selectedRoute=crtRoute;
		}
		else	// Freeflight route
		{	
			// Deactivate previously selected route, if any
			if (crtRoute != null)
			{
				crtRoute.gameObject.SetActive(false);
				crtRoute=null;
			}
			
			landingArea=null;
			crtCheckpoint=FlagNoCheckpoints;
			
			// Free flight borrows the start positions of a random route without activating it or
			// tracking its checkpoints.
			idxRoute=UnityEngine.Random.Range(0,Routes.Length);
	        selectedRoute=Routes[idxRoute];
		}

		// Reset on every selection, so stars count only checkpoints collected since the last call.
		crtCollectedCheckpoints=0;

        Transform[] locations=new Transform[2];

		// Starting on ground
		locations[0]=selectedRoute.transform.FindChild("Start");
		if (locations[0] == null)
		{
			locations[0]=transform;
			Debug.LogWarning("Start location not found for route "+idxRoute.ToString("00"));
		}
		
		// Starting in the air
		// If not found, will default to chase camera at start
		locations[1]=selectedRoute.transform.FindChild("CamPosStart");
		
        return locations;
    }
	
    /// <summary>
    /// Runs in order: the pending-checkpoint test, then one of the landed countdown, crash, landing
    /// or forced-win branches, then the sound cooloff.
    /// </summary>
    private void Update()
    {
        if (aircraft == null)
            return;

		Vector3 aircraftPos=aircraft.transform.position;

        if (crtCheckpoint >= 0)	// Checkpoints remaining
        {
			FlightCheckpoint cp=checkpoints[crtCheckpoint];

			Vector3 cpPos=cp.transform.position;
			Vector3 cpFwd=cp.transform.forward;

			// Project checkpoint and aircraft pos on the route
			Vector3 cpToPlane=cpPos-aircraftPos;
			// Positive while the aircraft is still before the checkpoint along its forward axis. A
			// hit is a capsule 200 units long, with radius CheckpointsRadius, around that axis and
			// tested only against the aircraft's layer. With radius 70, an aircraft 100 units
			// beyond the plane gives -100, which is below -70, so the checkpoint counts as missed.
			float projectedDist=Vector3.Dot(cpFwd,cpToPlane);

			// Checkpoint close on the route
	        if (projectedDist<CheckpointsRadius)
	        {
	        	// Check capsule collision
	            if (Physics.CheckCapsule(cpPos+cpFwd*100.0f,cpPos-cpFwd*100.0f,CheckpointsRadius,1<<aircraft.gameObject.layer))
	            {
					crtCollectedCheckpoints++;
	            	
	            	GoToNextCheckpoint();
	            	
	            	if (EventReceiver != null && !string.IsNullOrEmpty(CallbackCheckpoint))
					{
						EventReceiver.SendMessage(CallbackCheckpoint,true,SendMessageOptions.RequireReceiver);
					}

					if (CheckpointClip != null)
						AudioSource.PlayClipAtPoint(CheckpointClip,Vector3.zero,AudioClipsVolume);
	            }
				else if (projectedDist<-CheckpointsRadius && (! crtRoute.MandatoryCheckpoints))	// If passed the checkpoint, advance to next
				{
	            	// Skipping happens only on routes whose checkpoints are not mandatory;
	            	// otherwise the checkpoint stays pending.
	            	GoToNextCheckpoint();
	            	
	            	if (EventReceiver != null && !string.IsNullOrEmpty(CallbackCheckpoint))
					{
						EventReceiver.SendMessage(CallbackCheckpoint,false,SendMessageOptions.RequireReceiver);
					}
					
					if (CheckpointMissedClip != null && soundCooloffTime <= 0.0f)
					{
						AudioSource.PlayClipAtPoint(CheckpointMissedClip,Vector3.zero,AudioClipsVolume);
						soundCooloffTime=0.5f;
					}
				}
	        }
        }

        // Once the route has landed, crashed or been forced to win, only the countdown runs. The
        // ended callback is sent once, on the frame the countdown reaches zero, because the outer
        // check is false from then on.
        if (crtCheckpoint == FlagLanded)
        {
			// Waiting to notify, after landing
			if (countdownRouteEnded > 0.0f)
			{
	            countdownRouteEnded -= Time.deltaTime;
	            
	            if (countdownRouteEnded <= 0.0f)
	            {            
	                if (EventReceiver != null && !string.IsNullOrEmpty(CallbackEnded))
				    {
						Result res=new Result(IdxCrtRoute,aircraft.Crashed,checkpoints,crtCollectedCheckpoints);
				        EventReceiver.SendMessage(CallbackEnded,res,SendMessageOptions.RequireReceiver);
				    }
	            }
	        }
        }
        else if (aircraft.Crashed != null)
		{
			// A crash ends the route like a landing, and the later Result carries the aircraft's
			// crash text.
			crtCheckpoint=FlagLanded;	    	// Route has been completed already
			countdownRouteEnded=TimeRouteEnded;
        
	        if (EventReceiver != null && !string.IsNullOrEmpty(CallbackAfterCrash))
			{
			    EventReceiver.SendMessage(CallbackAfterCrash,SendMessageOptions.RequireReceiver);
			}
		}
        else if (crtCheckpoint != 0 && aircraft.GearDown && aircraft.GroundDist < 1.5f && aircraft.ForwardSpeed < 0.5f && landingArea != null)	// Has to reach last checkpoint while not on the first
        {
			// Reached when the aircraft sits still on the ground with its gear down and the first
			// checkpoint is no longer pending. Height is flattened to the area's centre, and the
			// squared full diagonal of the strip serves as a loose bound before the exact test.
			Vector3 lndCenter=landingArea.Center;
        	aircraftPos.y=lndCenter.y;

			if (Vector3.SqrMagnitude(aircraftPos-lndCenter) < landingArea.ExtentSq)
			{
				// In the area's local frame the strip runs from z 0 to Length and spans plus or
				// minus WidthOver2 in x.
				aircraftPos=landingArea.transform.InverseTransformPoint(aircraftPos);

				if (aircraftPos.x > - landingArea.WidthOver2 &&
				    aircraftPos.x < landingArea.WidthOver2 &&
				    aircraftPos.z > 0.0f &&
				    aircraftPos.z < landingArea.Length)
				{	// Success
					crtCheckpoint=FlagLanded;	    	// Route has been completed already
					countdownRouteEnded=TimeRouteEnded;
                    
			        if (EventReceiver != null && !string.IsNullOrEmpty(CallbackLanded))
					{
				        EventReceiver.SendMessage(CallbackLanded,true,SendMessageOptions.RequireReceiver);
					}

					if (LandedClip != null)
						AudioSource.PlayClipAtPoint(LandedClip,Vector3.zero,AudioClipsVolume);
				}
			}
        }
        else if (immediateWin)
        {
        	// Route completed forcibly
        	
			crtCheckpoint=FlagLanded;	    	// Route has been completed already
			countdownRouteEnded=TimeRouteEnded;
        
	        if (EventReceiver != null && !string.IsNullOrEmpty(CallbackLanded))
			{
			    EventReceiver.SendMessage(CallbackLanded,true,SendMessageOptions.RequireReceiver);
			}
			
			if (LandedClip != null)
				AudioSource.PlayClipAtPoint(LandedClip,Vector3.zero,AudioClipsVolume);
				
			// Cleared so that one request is handled only once.
			immediateWin=false;
        }

        if (soundCooloffTime > 0.0f)
        	soundCooloffTime-=Time.deltaTime;
    }

    /// <summary>
    /// The flag is handled by the next Update that reaches the forced-win branch, which comes after
    /// the landed, crash and landing checks.
    /// </summary>
    public void WinMissionNow()
    {
		immediateWin=true;    	
    }

    /// <summary>
    /// Clears the current checkpoint's marker, advances the index and makes the next checkpoint
    /// current. After the last checkpoint it sets the no-checkpoints flag, which allows landing.
    /// </summary>
    private void GoToNextCheckpoint()
    {
    	// Complete current checkpoint
		checkpoints[crtCheckpoint].SetNextState(false);
        crtCheckpoint++;
        
        // After completing last, change index
        if (crtCheckpoint < checkpoints.Length)
        {
            checkpoints[crtCheckpoint].SetNextState(false);
        }
        else
        {
            crtCheckpoint=FlagNoCheckpoints;    // Completed all checkpoints!
        }
    
    	// Index 1, or a route of one checkpoint, means the first checkpoint was just passed, which
    	// is when the landing area is shown.
    	if (crtCheckpoint == 1 || checkpoints.Length == 1)
    	{
    		landingArea.ShowHide(true);
    	}
    }
}
