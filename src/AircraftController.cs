using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class AircraftController : MonoBehaviour
{
	#region Configuration
    [SerializeField] private int simPhysVersion = 1;				// version of flight simulation equations

	[SerializeField] private float maxEngineThrust = 4;			// kN
	/// <summary>
	/// The speed fields below are entered in km/h but are overwritten with m/s in Start, so any
	/// read after Start gets m/s. For example, 900 km/h becomes 250 m/s.
	/// </summary>
	[SerializeField] private float maxSpeed = 900;				// km/h
	[SerializeField] private float takeOffSpeed = 280;			// km/h
	[SerializeField] private float stallSpeed = 180;				// km/h
	[SerializeField] private float vibrationsSpeed = 0;			// km/h
	[SerializeField] private float criticalSpeed = 1100;			// km/h

	[SerializeField] private float maxAltitude = 8000;			// flight height limit (m)

	[SerializeField] private float rollEffect = 1.5f;				// roll due to aileron
	[SerializeField] private float pitchEffect = 1.5f;			// pitch due to elevator
	[SerializeField] private float yawEffect = 1.0f;				// yaw due to rudder
	[SerializeField] private float aerodynamicEffect = 0.03f;		// max lift from airspeed
	[SerializeField] private float bankedTurnEffect = 0.5f;		// amount to turn when banked
	[SerializeField] private float autoTurnPitch = 0.5f;
	[SerializeField] private float autoRollLevel = 0.1f;
	[SerializeField] private float autoPitchLevel = 0.1f;			// amount of pitch to auto level
	[SerializeField] private float autoPitchMaxAngle = 10;		// maximum continuous pitch angle
	[SerializeField] private string gearCallbackFunction;			// function to call when landing gear is extended/retracted
	[SerializeField] private GameObject gearParentObject;			// parent object to deactivate when gear not moving
	[SerializeField] private float airBrakesEffect = 20.0f;		// drag from airbrakes

	[SerializeField] private float throttleChangeSpeed = 0.5f;	// how rapidly the throttle changes

	[SerializeField] [Range(0.0f, 0.5f)] private float reverserPercentage = 0.1f;	// percentage of max thrust to apply when reversing

	[SerializeField] private float groundClearance = 4;			// clearance between ground and centre of aircraft (m)
	[SerializeField] private WheelCollider steerableWheel;		// the wheel responsible for steering while taxi-ing
	[SerializeField] private float gearBrakesEffect = 40;			// brake torque while the air brakes are active
	[SerializeField] private float gearAddedDragFactor = 6;		// added drag while gear is down
	[SerializeField] private bool allowAllWheelCollisions;		// if true collisions will not be fatal if the wheels hit anything

	[SerializeField] private Transform ParentColliders;
	[SerializeField] private Collider BackFuselageCollider;
	[SerializeField] private Collider LeftWingCollider;
	[SerializeField] private Collider RightWingCollider;
	[SerializeField] private string crashCallbackFunction;

	[SerializeField] private float warningGroundImpactTime = 3;			// the minimum time to impact to give warnings
	[SerializeField] private Useful.EventReceivers[] warningEventReceivers;		// event receivers to send warning messages to

	[SerializeField] private float frequencyVibration = 62.831856f; 	// rad per second
	[SerializeField] private float amplitudeVibration = 1000;

	[SerializeField] private float propIdleRPM = 900;
	[SerializeField] private float propFullRPM = 1500;
    #endregion

    private float originalDrag;
	private float originalAngularDrag;
	private float fullLiftSpeed;
	private float bankedTurnAmount;
	private int reverserState;
	private WheelCollider[] wheelColliders;
	private int layerMask;
	private int terrainLayer;
	private int waterLayer;
	private int runwayLayer;
	private float verifyContactPointsTime;
	private const float VerifyContactPointsRepeatTime = 0.1f;
	private float checkGroundImpactTime;
	public const float CheckImpactRepeatTime = 1f;
	private Vector3 prevVelo;
	private bool systemFailure;
	private const float RPMtoDegPerSec = 6.0f;
	private const float FlagWindDisabled = -10000f;

	[System.Serializable]
	public class ControlSurface
	{
		public enum TypeSurf { Flaps, Aileron, Rudder, Elevator, Airbrake, Reverser }
		public enum TypeAxis { X, Y, Z }

		public TypeSurf Surface;		// the type of surface
		public Transform Trans;			// the transform for the surface
		public TypeAxis Axis;			// axis to rotate about
		public float Angle;				// maximum rotation angle

		[HideInInspector]
		public Quaternion DefaultLocalRotation;

		[HideInInspector]
		public Vector3 DefaultLocalPosition;
		public Vector3 DeployedPos = Vector3.zero;

		private static float Smoothing = 5.0f;

		// rotate a surface about its relative axis using a -1.0 <= input <= 1.0 value
		public void Rotate(float dt, float input)
		{
			var angle = Angle * input;

			Quaternion rot;
			if (Axis == TypeAxis.X)
				rot = Quaternion.Euler(angle, 0, 0);
			else if (Axis == TypeAxis.Y)
				rot = Quaternion.Euler(0, angle, 0);
			else
				rot = Quaternion.Euler(0, 0, angle);
				
			rot = DefaultLocalRotation * rot;
			// The Slerp factor is Smoothing * dt, so at dt 0.02 each frame covers 10% of the
			// remaining angle. A factor above 1 is clamped by Slerp and snaps straight to the
			// target.
			Trans.localRotation = Quaternion.Slerp(Trans.localRotation, rot, Smoothing * dt);

			// A zero DeployedPos means the surface only rotates. Otherwise the position follows
			// input linearly with no smoothing, so an input of 0.5 places it halfway to
			// DeployedPos.
			if (DeployedPos != Vector3.zero)
				Trans.localPosition = DefaultLocalPosition + input * (DeployedPos - DefaultLocalPosition);
		}
	}

	[System.Serializable]
	public class Propeller
	{
		public enum Spin { CW, CCW }

		public Transform Trans;		// the transform for the propeller
		public float StartSequenceTime;				// when the propeller should start spinning for a start up sequence
		public Spin SpinDir;		// spin direction
	}

	[System.Serializable]
	public class ParticlesGenerators
	{
		public enum Situation { Explosion, WingFireL, WingFireR, WheelSmokeL, WheelSmokeR, WingCondensL, WingCondensR, Jet, Afterburner }

		public Situation EmitSituation;			// the type of particle emitter
		public ParticleSystem ParticleSys;		// the particle that will be emitted
	}

    [SerializeField]
    private AircraftController.ControlSurface[] controlSurfaces;
    bool hasAirbrakes;

    [SerializeField]
	private Propeller[] propellers = null;		// propeller transforms and settings
	public bool m_usePropellers;

	[SerializeField]
	private ParticlesGenerators[] particlesGenerators;		// for setting up particle emitters

	public enum CrashType { HeadOn, HeadOnLowSpeed, LeftWingHit, RightWinHit, TailHit }

	// calculated state of aircraft
	public float Altitude { get; private set; }
    public float GroundDist { get; private set; }
	public float Throttle { get; set; }
    public bool AirBrakes { get; private set; }
    public float ForwardSpeed { get; private set; }
    /// <summary>
    /// This is only in m/s once Start has converted takeOffSpeed. With 280 km/h it is 116.7 m/s.
    /// </summary>
    public float GearUpWarningSpeed { get { return takeOffSpeed * 1.5f; } }
    public bool IsGrounded { get; private set; }
    public bool IsAirborne { get { return GroundDist > 2 || ForwardSpeed >= takeOffSpeed; } }
    /// <summary>
    /// The surface must be more than 4 m below the aircraft, so stall warnings are never raised
    /// close to the ground.
    /// </summary>
    public bool IsStalling { get { return GroundDist > 4 && ForwardSpeed < stallSpeed; } }
    public float EngineThrust { get; private set; }
    public float MaxEngineThrust { get { return maxEngineThrust; } }
    public float GroundClearance { get { return groundClearance; } }
    public float WingSpan { get; private set; }
    public float RollAngle { get; private set; }
    public float PitchAngle { get; private set; }
    public float RollInput { get; private set; }
    public float PitchInput { get; private set; }
    public float YawInput { get; private set; }
    public float ThrottleInput { get; private set; }
    public bool GearDown { get; private set; }
    public string Crashed { get; private set; }
    public Useful.EventReceivers[] WarningReceivers { get { return warningEventReceivers; } }
    public float GFactor { get; private set; }
	/// <summary>
	/// Setting this sends a warning at once, and clearing it sends None.
	/// </summary>
	public bool SystemFailure { set { systemFailure = value; SendWarningEventMessage(value ? AircraftSounds.WarnType.SystemFailure : AircraftSounds.WarnType.None); } }

	// wind
    public Vector3 WindForce { get; set; }
	private float windGustFactor;
	/// <summary>
	/// Wind on or off is stored in windGustFactor as the sentinel FlagWindDisabled rather than in a
	/// separate flag.
	/// </summary>
	public bool WindEnabled { get { return windGustFactor > FlagWindDisabled; } set { windGustFactor = value ? 1f : FlagWindDisabled; } }
	
	// wetness
	public float WetFactor { get; set; }

	// vibration
	private float vibration;
	/// <summary>
	/// This gives 0 at vibrationsSpeed and 1 at criticalSpeed, clamped. With the defaults that is
	/// 250 m/s and 305.6 m/s.
	/// </summary>
	public float VibrationFactor { get { return Mathf.InverseLerp(vibrationsSpeed, criticalSpeed, ForwardSpeed); } }

	// calculate the wingspan based on the mesh bounds
	void Awake()
	{
		// The empty starting bounds sit at the origin, so the origin is always inside the result.
		// Each mesh's bounds are merged as stored in the mesh.
		var bounds = new Bounds();
		var filters = GetComponentsInChildren<MeshFilter>();
		foreach (var filter in filters)
		{
			bounds.Encapsulate(filter.sharedMesh.bounds);
		}
		WingSpan = bounds.size.x;
	}

	// initial state of aircraft and effect calculation
	void Start()
	{
        m_usePropellers = true;
		// convert speeds from kmh to ms
		maxSpeed /= 3.6f;
		takeOffSpeed /= 3.6f;
		stallSpeed /= 3.6f;
		// This must run after maxSpeed is converted. A value of zero or less falls back to
		// maxSpeed, already in m/s.
		vibrationsSpeed = vibrationsSpeed <= 0 ? maxSpeed : vibrationsSpeed / 3.6f;
		criticalSpeed /= 3.6f;

		// PitchAngle is in radians from Atan2, so this limit is converted to match.
		autoPitchMaxAngle *= Mathf.Deg2Rad;

		// set the centre of gravity to the origin
		rigidbody.centerOfMass = Vector3.zero;

		// working out aerodynamics stuff
		originalDrag = maxEngineThrust / Mathf.Pow(maxSpeed, 3);
		originalAngularDrag = rigidbody.angularDrag;
		if (simPhysVersion <= 1)
		{
			fullLiftSpeed = takeOffSpeed;
		}
		else
		{
			// assumes 20 deg angle between forward direction and horizontal
			var gravity = Physics.gravity.magnitude;
			// The Min caps the denominator at half gravity, so fullLiftSpeed is at most twice
			// takeOffSpeed. With thrust 4 and takeOffSpeed 77.8 m/s: 9.81 * 77.8 / (9.81 - 1.37) ≈
			// 90.4 m/s.
			fullLiftSpeed = gravity * takeOffSpeed / (gravity - Mathf.Min(gravity * 0.5f, maxEngineThrust * Mathf.Sin(20 * Mathf.Deg2Rad)));
		}

		wheelColliders = GetComponentsInChildren<WheelCollider>();

		// wet friction
		if (WetFactor != 0)
		{
			// WetFactor is only read here, so it has to be set before Start runs. A value of 0.3
			// gives forward stiffness 0.7 and sideways stiffness 0.14.
			var newFwdFric = 1f - WetFactor;
			var newSideFric = newFwdFric * 0.2f;

			foreach (var coll in wheelColliders)
			{
				var fric = coll.forwardFriction;
				fric.stiffness = newFwdFric;
				coll.forwardFriction = fric;
			
				fric = coll.sidewaysFriction;
				fric.stiffness = newSideFric;
				coll.sidewaysFriction = fric;
			}
		}

		// grab transform references for control surfaces
		foreach (var surf in controlSurfaces)
        {
			// Rest poses are captured here, so surfaces must be undeflected when Start runs.
			surf.DefaultLocalRotation = surf.Trans.localRotation;
			surf.DefaultLocalPosition = surf.Trans.localPosition;
			if (surf.Surface == AircraftController.ControlSurface.TypeSurf.Airbrake)
				hasAirbrakes = true;
		}

		// This excludes the aircraft's own layer, so the ground ray and the impact sphere cast
		// skip it.
		layerMask = ~(1 << (gameObject.layer));
		// NameToLayer returns -1 for a missing layer name, and then no hit ever matches that
		// layer.
		terrainLayer = LayerMask.NameToLayer("Terrains");
		waterLayer = LayerMask.NameToLayer("Water");
		runwayLayer = LayerMask.NameToLayer("Runway");

		// initial state
		GearDown = true;
		// A null Crashed means flying. Any non-null string is treated as crashed everywhere in
		// this class.
		Crashed = null;
	}

    /// <summary>
    /// Order matters here. The angles must be computed before AutoLevel reads them, and AutoLevel
    /// must write its inputs before CalculateTorque uses them. Ground distance is updated after the
    /// forces, so forces use the previous frame's GroundDist and Altitude.
    /// </summary>
    public void Move(float dt, float rollInput, float pitchInput, float yawInput, float throttleInput, bool throttleAbsolute, bool airBrakes, bool gear)
	{
		if (Crashed == null)
		{
			if (!systemFailure)
			{
				RollInput = Mathf.Clamp(rollInput, -1, 1);
				PitchInput = Mathf.Clamp(pitchInput, -1, 1);
				YawInput = Mathf.Clamp(yawInput, -1, 1);
				// In absolute mode the input is a 0..1 target. Otherwise it is a -1..1 rate of
				// change.
				ThrottleInput = Mathf.Clamp(throttleInput, throttleAbsolute ? 0 : -1, 1);
				AirBrakes = airBrakes;
			}
			else
			{
				// PitchInput and AirBrakes keep their last values during a failure.
				RollInput = 0.2f;
				YawInput = -0.2f;
				ThrottleInput = throttleAbsolute ? 0 : -1;
			}
		}
		else
		{
			// Stick inputs are left untouched after a crash, so the out-of-range values set in
			// OnCrash keep acting.
			ThrottleInput = throttleAbsolute ? 0 : -1;
			AirBrakes = true;
		}

        // DEBUG
        if (Input.GetKeyDown(KeyCode.J))
            WindEnabled = !WindEnabled;

		// round vibration
		vibration = (vibration + dt * frequencyVibration) % (Mathf.PI * 2);

		// work out forward speed and thrust based on air speed and throttle
		var accel = CalculateForwardSpeedAndThrust(dt, throttleAbsolute);

		// get the difference in roll and pitch angles from the forward direction
		CalculateRollAndPitchAngles();

		// increase drag when the brakes are engaged and when landing gear is down
		CalculateDrag();
		
		// add force to make velocity vector point in same direction as aircraft
		var aeroFactor = CalculateAerodynamicEffect(dt);

		// when no pitch or roll input levels the aircraft
		AutoLevel();

		// calculate lateral wind
		var wind = CalculateLateralWind(dt);

		// apply forces to rigidbody to move aircraft
		CalculateLinearForces(wind);

		// apply torque to control pitch, roll, yaw and turning ability
		CalculateTorque(aeroFactor, wind);

		// distance from ground objects
		CalculateAltitudeAndGroundDist();

		// handle landing gear
		UpdateLandingGear(gear, dt);

		// run the animation on control surfaces
		UpdateControlSurfaces(dt);

		// update the propellers
		UpdatePropellers(dt);

		// check current flight situation for emergencies
		CheckForEmergencies(dt);

		// calculate stress due to gravity load
		CalculateGFactor(dt);
	}

    // returns forward acceleration
    float CalculateForwardSpeedAndThrust(float dt, bool throttleAbsolute)
    {
        // velocity in local co-ordinates (x is right, y is up and z is forward)
        var localVelo = transform.InverseTransformDirection(rigidbody.velocity);

        // take a copy of the speed since it will be needed to work out acceleration
        var oldFwdSpeed = ForwardSpeed;

        // forward speed is z velocity
        // if it's less than 0 we are going backwards so set it to 0 since that is what we need
        ForwardSpeed = Mathf.Max(0, localVelo.z);

		if (throttleAbsolute)
		{
			if (ThrottleInput > Throttle)
            {
                // The throttle moves toward its target at throttleChangeSpeed per second, so the
                // default 0.5 takes 2 s to go from 0 to 1.
                Throttle = Mathf.Min(Throttle + throttleChangeSpeed * dt, ThrottleInput);
            }
			else if (ThrottleInput < Throttle)
			{
				Throttle = Mathf.Max(ThrottleInput, Throttle - throttleChangeSpeed * dt);
			}
		}
		else
		{
			// take the engine throttle to between 0 and 1 for full power
			Throttle = Mathf.Clamp01(Throttle + ThrottleInput * throttleChangeSpeed * dt);
		}

        // calculate the engine thrust
        if (AirBrakes && GearDown && ForwardSpeed <= takeOffSpeed && Throttle <= 0.5f && GroundDist < 2)
        {
            // use a percentage of the max thrust value if going backwards
            EngineThrust = reverserPercentage * maxEngineThrust;
            // A reverserState of 1 makes CalculateLinearForces apply this thrust backwards (1 -
            // 2*1 = -1) and deploys the reverser surfaces. With 0.1 and thrust 4, the push is 0.4
            // rearward.
            reverserState = 1;
        }
        else
        {
            EngineThrust = Throttle * maxEngineThrust;
            reverserState = 0;
        }

		// A dt of zero returns zero instead of dividing by it.
		return dt > 0 ? (ForwardSpeed - oldFwdSpeed) / dt : 0;
    }

    void CalculateRollAndPitchAngles()
    {
        // forward vector project onto world XZ plane
        var forward = transform.forward;
        forward.y = 0;

        // this will be zero if the aircraft is pointing directly up or down
        if (forward.sqrMagnitude > 0)
        {
            forward.Normalize();

            // get the angle between y (up) and z (forward) so we know the pitch
            var localForward = transform.InverseTransformDirection(forward);

            // In radians, this is negative with the nose above the horizon and positive below it.
            PitchAngle = Mathf.Atan2(localForward.y, localForward.z);

            // get the angle between that vector and forward
            // that gives us the roll

            // find local left/right vector
            var left = Vector3.Cross(Vector3.up, forward);

            // transform it to local co-ordinates
            var localLeft = transform.InverseTransformDirection(left);

            // calculate angular difference in XY plane between left and x axis (1, 0, 0) which is "no roll"
            RollAngle = Mathf.Atan2(localLeft.y, localLeft.x);
        }
    }

    void CalculateDrag()
    {
        var extraDrag = 1f;
        if (AirBrakes)
        {
            // With gear down, the airbrake drag multiplier rises from 1 at half maxSpeed to 2 at
            // standstill. So 20 becomes 40 when stopped.
            extraDrag += airBrakesEffect * (GearDown ? (1f + Mathf.InverseLerp(maxSpeed * 0.5f, 0, ForwardSpeed)) : 1f);
        }

        if (GearDown)
        {
            extraDrag += gearAddedDragFactor;
        }

        if (Crashed != null)
        {
            extraDrag += 10;
        }

        // Drag scales with speed squared times maxEngineThrust / maxSpeed³. At 250 m/s with thrust
        // 4, that gives 0.016 per unit of extraDrag. Gear down alone makes extraDrag 7.
        rigidbody.drag = rigidbody.velocity.sqrMagnitude * originalDrag * extraDrag;
        // Angular drag grows with forward speed but never falls below the rigidbody's original
        // value.
        rigidbody.angularDrag = Mathf.Max(originalAngularDrag, originalAngularDrag * ForwardSpeed);
    }

    float CalculateAerodynamicEffect(float dt)
    {
        if (rigidbody.velocity.sqrMagnitude > 0.1f)
        {
            // stallFac is 0 at half stallSpeed and 1 midway between stall and takeoff speed, which
            // is 25 m/s to 63.9 m/s with the defaults.
            var stallFac = Mathf.InverseLerp(stallSpeed * 0.5f, (stallSpeed + takeOffSpeed) * 0.5f, ForwardSpeed);
            var aeroFactor = Vector3.Dot(transform.forward, rigidbody.velocity.normalized) * stallFac;
            // Squaring makes the alignment fall off quickly as the velocity swings away from the
            // nose.
            aeroFactor *= aeroFactor;

            float aeroMul;
            if (simPhysVersion <= 1)
            {
                aeroMul = aerodynamicEffect * dt;
            }
            else
            {
                aeroMul = aerodynamicEffect * dt * (GearDown ? Mathf.InverseLerp((stallSpeed + takeOffSpeed) * 0.5f, fullLiftSpeed, ForwardSpeed) : 1f);
            }
            
            // The blend amount is aeroFactor * speed * aerodynamicEffect * dt. Fully aligned at
            // 100 m/s with dt 0.02 that is 0.06, and Lerp clamps it at 1.
            rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * ForwardSpeed, aeroFactor * ForwardSpeed * aeroMul);

            // The body is also turned toward its velocity, so the nose weathervanes into the
            // airflow.
            if (ForwardSpeed > 0.01f)
            {
                // add force to align velocity vector with forward direction
                rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, Quaternion.LookRotation(rigidbody.velocity, transform.up), aeroMul);
            }

            return aeroFactor;
        }

        return 0;
    }

    void AutoLevel()
    {
        bankedTurnAmount = Mathf.Sin(RollAngle);

        if (RollInput == 0f)
        {
            // Roll levelling applies only with no roll input and is proportional to bank in
            // radians.
            RollInput = -RollAngle * autoRollLevel;
        }

        // auto level
        if (PitchInput == 0f)
        {
            if (ForwardSpeed > takeOffSpeed)
            {
                var pitchAngleSign = Mathf.Sign(PitchAngle);
                // This fades to zero at autoPitchMaxAngle, and Clamp01 of degrees fades it out
                // under 1°. At 5° nose down with limit 10° and level 0.1: remaining 0.5, so
                // PitchInput = -0.05.
                var remainingPitchAngle = Mathf.Max(0, (autoPitchMaxAngle - pitchAngleSign * PitchAngle) / autoPitchMaxAngle);
                PitchInput = -pitchAngleSign * remainingPitchAngle * autoPitchLevel * Mathf.Clamp01(pitchAngleSign * PitchAngle * Mathf.Rad2Deg);
            }

            // This applies at any speed whenever pitch is centred. A 90° bank gives sin² = 1 and
            // subtracts the full autoTurnPitch of 0.5.
            PitchInput -= Mathf.Abs(bankedTurnAmount * bankedTurnAmount * autoTurnPitch);
        }
    }

    float CalculateLateralWind(float dt)
    {
        // Only the component of wind along the wings is used, and none is applied on or within 1 m
        // of the ground.
        if (IsGrounded || GroundDist < 1f || !WindEnabled)
            return 0f;

        return Vector3.Dot(WindForce, transform.right);
    }

    void CalculateLinearForces(float wind)
    {
        if (Crashed == null)
        {
            // add thrust force in forward direction
            var engineForce = EngineThrust * transform.forward * (1 - 2 * reverserState);

            // add lift force upwards
            engineForce += transform.up * (Physics.gravity.magnitude * Mathf.InverseLerp(stallSpeed, fullLiftSpeed, ForwardSpeed));

            // reduce engine force when reaching height limit of aircraft
            engineForce *= Mathf.InverseLerp(maxAltitude, maxAltitude - 1000, Altitude);

            // Wind is added after the altitude scaling, so it keeps full strength at the height
            // limit.
            engineForce += transform.right * wind;

            // Thrust and lift fade from full at 1000 m below maxAltitude to none at it, so at 7500
            // m with the 8000 m limit the factor is 0.5. Lift ramps from 0 at stallSpeed to full
            // at fullLiftSpeed.
            rigidbody.AddForce(engineForce);
        }
    }

    void CalculateTorque(float aeroFactor, float wind)
    {
        var torque = Vector3.zero;
        torque += PitchInput * pitchEffect * transform.right;
        torque += YawInput * yawEffect * transform.up;
        torque += -RollInput * rollEffect * transform.forward;
        torque += bankedTurnAmount * bankedTurnEffect * transform.up;

        var vibrationTorque = Vector3.zero;
        if (ForwardSpeed > maxSpeed)
        {
            // vibration
            vibrationTorque = VibrationFactor * transform.forward * Mathf.Sin(vibration) * amplitudeVibration;
            // At or beyond criticalSpeed a constant pitch torque is added on top of the
            // oscillation.
            if (VibrationFactor >= 1f)
            {
                vibrationTorque += amplitudeVibration * transform.right;
            }
        }

        // Control torque scales with speed and aeroFactor, so slow or sideslipping flight gives
        // little control. Vibration torque is not scaled.
        rigidbody.AddTorque(torque * ForwardSpeed * aeroFactor + vibrationTorque);
    }

    void CalculateAltitudeAndGroundDist()
    {
        Altitude = transform.position.y - groundClearance;

        var ray = new Ray(transform.position, -Vector3.up);

        RaycastHit hit;

        // If nothing is hit within 10 km, GroundDist falls back to Altitude, the height above
        // world zero.
        if (Physics.Raycast(ray, out hit, 10000f, layerMask))
        {
            GroundDist = hit.distance - groundClearance;
        }
        else
        {
            GroundDist = Altitude;
        }
    }

    void UpdateLandingGear(bool gear, float dt)
    {
        // A toggle is ignored while the clip plays or within 1 m of the ground. GearDown itself
        // changes only in Gear, not here.
        if (gear && animation != null && !animation.isPlaying && GroundDist > 1f)
        {
            var clipName = animation.clip.name;

            var animState = animation[clipName];

            // going up or down?
            if (GearDown)
            {
                animState.speed = 1.0f;
                animState.time = 0f;
            }
            else
            {
                if (gearParentObject != null)
                {
                    // make sure the landing gear bone thingys are visible before we animate them
                    gearParentObject.SetActive(true);
                }
                // The same clip is played backwards from its end to lower the gear.
                animState.speed = -1.0f;
                animState.time = animState.length;
            }

            animation.Play();

            // send a message to friendly neighbours
            if (!string.IsNullOrEmpty(gearCallbackFunction))
            {
                SendMessage(gearCallbackFunction, SendMessageOptions.DontRequireReceiver);
            }
        }

		// test for being grounded
		if (IsGrounded)
			IsGrounded = false;
		
		// turn gear up/down
		if (GearDown)
		{
			// IsGrounded was just cleared and is set again only by a touching wheel, so it stays
			// false with gear up.
			foreach (var coll in wheelColliders)
			{
                coll.brakeTorque = AirBrakes ? gearBrakesEffect : 0;

                if (!IsGrounded && coll.isGrounded)
                {
                    IsGrounded = true;
                }

				if (coll == steerableWheel)
				{
					var prevAngle = coll.steerAngle;
					// steering fades out as the aircraft speeds up
					var newAngle = 70f * YawInput * Mathf.Pow(2f, 16f * (1f - ForwardSpeed / takeOffSpeed)) / 65536f;
					// The steering angle slews at most 40° per second toward the target.
					const float TurnRate = 40;
					if (newAngle > prevAngle)
						coll.steerAngle = Mathf.Min(prevAngle + TurnRate * dt, newAngle);
					else if (newAngle < prevAngle)
						coll.steerAngle = Mathf.Max(newAngle, prevAngle - TurnRate * dt);
				}
			}
		}
        // any time else (retracting)
        else if (gearParentObject != null && gearParentObject.activeSelf && !animation.isPlaying)
        {
            // finished retracting, make sure the landing gear bone thingys are not visible
            gearParentObject.SetActive(false);
        }
    }

    void UpdateControlSurfaces(float dt)
    {
		// airbrakes allegedly also control flaps in some aircraft as well
		foreach (var surf in controlSurfaces)
        {
			switch (surf.Surface)
			{
				case ControlSurface.TypeSurf.Aileron:
                    surf.Rotate(dt, RollInput);
					break;
				case ControlSurface.TypeSurf.Flaps:
					// Flaps follow speed unless braking on an aircraft with no airbrakes. At half
					// takeoff speed they deploy 1 - 0.125 = 0.875.
					if (!AirBrakes || hasAirbrakes)
					{
						var v = Mathf.InverseLerp(0, takeOffSpeed, ForwardSpeed);
						surf.Rotate(dt, 1f - v*v*v);
					}
					else
					{
						// braking without airbrakes, so the flaps are fully deployed for drag
						surf.Rotate(dt, 1f);
					}
					break;
				case ControlSurface.TypeSurf.Rudder:
                    surf.Rotate(dt, YawInput);
					break;
				case ControlSurface.TypeSurf.Elevator:
                    surf.Rotate(dt, PitchInput);
					break;
				case ControlSurface.TypeSurf.Airbrake:
                    surf.Rotate(dt, AirBrakes ? 1 : 0);
					break;
				case ControlSurface.TypeSurf.Reverser:
                    // Passing half of dt makes the reverser move at half the usual smoothing rate.
                    surf.Rotate(dt * 0.5f, reverserState);
					break;
			}
		}
	}

    void UpdatePropellers(float dt)
    {
        // rotate the prop(s) faster with increased throttle to give the impression of acceleration
        // this is just a visual effect, so doesn't have to be accurate

        if (m_usePropellers)
        {
			// Multiplying by 6 turns revolutions per minute into degrees per second (360 / 60).
			var angle = Mathf.Lerp(propIdleRPM, propFullRPM, Throttle) * RPMtoDegPerSec * dt;
            foreach (var prop in propellers)
            {
                var axis = prop.SpinDir == Propeller.Spin.CCW ? Vector3.forward : Vector3.back;
                prop.Trans.Rotate(axis, angle, Space.Self);
            }
        }
        else
        {
			var idle = propIdleRPM * RPMtoDegPerSec * dt;
            foreach (var prop in propellers)
            {
                var axis = prop.SpinDir == Propeller.Spin.CCW ? Vector3.forward : Vector3.back;
                prop.Trans.Rotate(axis, idle, Space.Self);
            }
        }
    }

    void CheckForEmergencies(float dt)
    {
        // aircraft is crashed or systems have failed
        if (systemFailure || Crashed != null)
        {
            SendWarningEventMessage(AircraftSounds.WarnType.SystemFailure);
        }

        // aircraft is stalling
        else if (IsStalling)
        {
			SendWarningEventMessage(AircraftSounds.WarnType.Stall);
        }
        else
        {
            // calculate whether the aircraft can hit the ground in the next few seconds

            checkGroundImpactTime -= dt;

            // The impact check runs once per CheckImpactRepeatTime rather than every frame.
            if (checkGroundImpactTime <= 0)
            {
                checkGroundImpactTime = CheckImpactRepeatTime;

                var spd = rigidbody.velocity.magnitude;

                // raycast if going fast enough and clear of the ground
                if (spd > 10 && GroundDist > 4)
				{
                    // raycast the movement vector
                    // extend the ray by the collider radius since we are checking the centre of the aircraft
                    // while the colliders are at the bottom
                    var ray = new Ray(transform.position, rigidbody.velocity);

                    RaycastHit hit;

                    // A sphere of radius groundClearance makes near misses by the body count too.
                    // An obstacle 600 m ahead at 200 m/s gives 3 s, which warns at the default.
                    if (Physics.SphereCast(ray, groundClearance, out hit, 1000f, layerMask))
                    {
                        var timeToImpact = hit.distance / spd;

                        if (timeToImpact <= warningGroundImpactTime)
                        {
                            // collide anywhere if terrain
                            var collLayer = hit.transform.gameObject.layer;

                            // Runway approaches, or terrain when all wheel contacts are allowed,
                            // warn only with gear up, or when higher than 20 m and faster than
                            // GearUpWarningSpeed.
                            if (collLayer == runwayLayer || (collLayer == terrainLayer && allowAllWheelCollisions))
                            {
                                // hit the runway
                                // don't warn if the gear is down (will be too late anyway)
                                // warn as normal if coming down too fast
                                if (GearDown == false || (GroundDist > 20 && spd > GearUpWarningSpeed))
                                {
                                    SendWarningEventMessage(AircraftSounds.WarnType.PullUp);
                                }
                            }
                            else if (collLayer == terrainLayer || collLayer == waterLayer)
                            {
                                SendWarningEventMessage(AircraftSounds.WarnType.PullUp);
                            }
                            else
                            {
                                // normal warning
                                SendWarningEventMessage(AircraftSounds.WarnType.Warning);
                            }
                        }
                    }
				}
            }

            // any vibrations during flight?
            if (VibrationFactor > 0f) 
            {
            	// This and the other warnings here are resent every frame for as long as the
            	// condition holds.
            	SendWarningEventMessage(AircraftSounds.WarnType.SpeedCritical);
			}
        }

        // time to verify extra contact points?
        if (verifyContactPointsTime > 0)
            verifyContactPointsTime -= dt;
    }

	public void SendWarningEventMessage(AircraftSounds.WarnType warnType)
	{
		// tell everyone about the state of the aircraft
        foreach (var receiver in warningEventReceivers)
        {
            receiver.SendMessage(warnType, gameObject);
        }
	}

	void CalculateGFactor(float dt)
	{
		// how much gravity is exerting on the aircraft (for stress noises etc)
		var velo = rigidbody.velocity;
		// This is the change in velocity per frame expressed in g. A change of 2 m/s over 0.02 s
		// is 100 m/s², about 10.2 g.
		GFactor = ((velo - prevVelo).magnitude)/(dt * Physics.gravity.magnitude);
		prevVelo = velo;
	}

	void Gear(float down)
	{
		// A positive value means gear down, and the wheel colliders are switched to match.
		GearDown = down > 0;

		// turn on/off colliders
		if (wheelColliders != null)
		{
			foreach (var wheel in wheelColliders)
				wheel.enabled = GearDown;

			// update centre of mass for wheel colliders
			rigidbody.centerOfMass = Vector3.zero;
		}
	}

	void OnInsideStructure(bool inside)
	{
		WindEnabled = !inside;
	}

    void OnCollisionEnter(Collision collision)
	{
		// any time after a collision only check the colliders in it for collisions
		CheckCrashed(collision);
	}

    /// <summary>
    /// After a check, further checks wait VerifyContactPointsRepeatTime. The wait only counts down
    /// inside CheckForEmergencies, which runs from Move.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        // got a crash already
        if (Crashed != null || verifyContactPointsTime > 0)
            return;
        
		CheckCrashed(collision);

		// wait a bit
		verifyContactPointsTime = VerifyContactPointsRepeatTime;
    }

	void CheckCrashed(Collision collision)
	{
		var contactPoints = collision.contacts;

		foreach (var cp in contactPoints)
		{
			// get the shape we actually hit
			int collLayer;
			Collider contactCollider;
			
            // The contact's thisCollider may belong to either body, so a parent of ParentColliders
            // marks the aircraft's own part.
            if (cp.thisCollider.transform.parent == ParentColliders)
            {
			    contactCollider = cp.thisCollider;
				collLayer = cp.otherCollider.gameObject.layer;
			}
			else
			{
				contactCollider = cp.otherCollider;
				collLayer = cp.thisCollider.gameObject.layer;
			}
			
			string hitWhat;

			// Wheel contacts are harmless on the runway, or anywhere but water when
			// allowAllWheelCollisions is set.
			if (contactCollider is WheelCollider)
			{
				// hit runway, all good!
				if (collLayer == runwayLayer || (allowAllWheelCollisions && collLayer != waterLayer))
					continue;

				hitWhat = "the landing gear";
			}
			else
			{
				// nose over, tail up
				// left/right wing
				// tail
				hitWhat = OnCrash(contactCollider);
			}

			// Only the first crash description is kept, but OnCrash still runs for later hits.
			if (Crashed == null)
			{				
				// get a better description of what we hit
				string hitDesc;
				if (collLayer == waterLayer)
					hitDesc = "the water";
				else if (collLayer == terrainLayer)
					hitDesc = "the ground";
				else if (collLayer == runwayLayer)
					hitDesc = "the runway";
				else
					hitDesc = "an object";
					
				Crashed = string.Format("You hit {0} with {1}!", hitDesc, hitWhat);
			}
			
			// Only the first contact that is not a harmless wheel touch is judged per collision.
			break;
		}
	}
	
	string OnCrash(Collider collider)
	{
		// crashed!
		string hitWhat;
		
		var wreckObject = GetComponent<AircraftWreck>();	// the wreck object will explode the aircraft on crash is on the same object
		CrashType crashType;

		// work out how the aircraft collided and apply a sudden rotation
		if (collider == LeftWingCollider)
        {
			crashType = CrashType.LeftWingHit;

			if (wreckObject != null)
				wreckObject.TearApart(crashType);

            // rotate the aircraft quickly to left and down to mimic collision
            RollInput = -2f;
            PitchInput = -0.5f;

            // Disabling the collider stops the same wing from registering again.
            LeftWingCollider.enabled = false;
            EmitParticles(ParticlesGenerators.Situation.WingFireL);

            hitWhat = "a wing";
        }
        else if (collider == RightWingCollider)
        {
			crashType = CrashType.RightWinHit;

			if (wreckObject != null)
				wreckObject.TearApart(crashType);
			
            // rotate the aircraft quickly to right and down to mimic collision
            RollInput = 2f;
            PitchInput = -0.5f;

            RightWingCollider.enabled = false;
            EmitParticles(ParticlesGenerators.Situation.WingFireR);

            hitWhat = "a wing";
        }
        else if (collider == BackFuselageCollider)
        {
			crashType = CrashType.TailHit;

			if (wreckObject != null)
				wreckObject.TearApart(crashType);
			
            // pitch the aircraft quickly to mimic collision
            PitchInput = 2f;

            BackFuselageCollider.enabled = false;

            hitWhat = "the back fuselage";
        }
        else
        {
			crashType = CrashType.HeadOn;

			if (wreckObject != null)
				wreckObject.TearApart(crashType);
			
            EmitParticles(ParticlesGenerators.Situation.Explosion);
            // startDelay is in seconds, so the wing fires start 1 s after the explosion.
            EmitParticles(ParticlesGenerators.Situation.WingFireL, 1);
            EmitParticles(ParticlesGenerators.Situation.WingFireR, 1);

            // you're dead
            // this will stop the player having any control either
            ParentColliders.gameObject.SetActive(false);

            hitWhat = "the fuselage";
        }
        
        // analyse crash
        if (!string.IsNullOrEmpty(crashCallbackFunction))
        {
			// The crash type is passed as the message argument.
			SendMessage(crashCallbackFunction, crashType, SendMessageOptions.DontRequireReceiver);
        }
        
        return hitWhat;
	}

	void EmitParticles(ParticlesGenerators.Situation emitSituation, float delay = 0)
	{
		// emit these particles according to aircraft movement/state
		foreach (var particles in particlesGenerators)
        {
            if (particles.EmitSituation == emitSituation)
            {
                var sys = particles.ParticleSys;
                
				// An emitter that is already playing is not restarted by a repeat crash.
				if (sys.isPlaying)
					continue;

                if (!sys.gameObject.activeSelf)
                {
                    sys.gameObject.SetActive(true);
                }

                sys.Clear(true);
                sys.startDelay = delay;
                sys.Play();
            }
		}
	}

	// any external code wants to end the game
	public void GameOver(string reason)
	{
		Crashed = reason;
	}
}
