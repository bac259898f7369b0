/*
 * Collects roll, pitch, yaw, throttle, gear and air-brake input and passes it on each physics step
 * to AircraftController.Move. With touch controls the values arrive through the Receive methods;
 * otherwise FixedUpdate reads them from input axes. Suspended skips the Move call, auto mode sends
 * fixed controls, and ZeroThrottle forces the throttle to -1.
 */
using UnityEngine;

/// <summary>
/// A generic input class for the aircraft. It doesn't move the aircraft,
/// just generates input for other components to use.
/// </summary>

[RequireComponent(typeof(AircraftController))]
public class AircraftUserInput : MonoBehaviour {
	[HideInInspector] public bool InAutoMode = false;
    [HideInInspector] public bool Suspended = true;
    [HideInInspector] public bool ZeroThrottle = false;

    public int FixedUpdatesCount { get; private set; }

    private AircraftController aircraftCtrl;
    private float roll, pitch, yaw, throttle;
	private bool airBrakes;
	private bool gear;
	
	private void Start()
    {
        aircraftCtrl = GetComponent<AircraftController>();
        InAutoMode = false;
    }

    private void FixedUpdate()
    {
        // Counted before the Suspended check, so it counts every physics step, even while
        // suspended.
        FixedUpdatesCount++;

        if (Suspended) return;

        float _deltaTime = Time.fixedDeltaTime;

        bool _simpleControlsMode;

        if (Useful.UseTouchControls)
        {
            // In touch mode the axis fields keep whatever the Receive methods last stored.
            _simpleControlsMode = true;
        }
        else
        {
            roll                = Input.GetAxis("Roll");
            pitch               = Input.GetAxis("Pitch");
            yaw                 = Input.GetAxis("Yaw");
            throttle            = Input.GetAxis("Throttle");
            gear                = Input.GetAxis("Gear") > 0;
            airBrakes           = Input.GetAxis("Brakes") > 0;
            
            _simpleControlsMode = false;
        }

        if (InAutoMode)
        {
	    	gear = InAutoMode;
            // Auto mode passes zero roll, pitch and yaw, full throttle, no air brakes and gear
            // true.
            aircraftCtrl.Move(_deltaTime, 0, 0, 0, 1, _simpleControlsMode, false, gear);
        }
        else if (ZeroThrottle)
        {
            aircraftCtrl.Move(_deltaTime, roll, pitch, yaw, -1, _simpleControlsMode, airBrakes, gear);
        }
        else
        {
            aircraftCtrl.Move(_deltaTime, roll, pitch, yaw, throttle, _simpleControlsMode, airBrakes, gear);
        }

        // Gear toggling only lasts one frame
        gear = false;
    }
	
	///Roll and Pitch come together
	private void ReceiveRollPitchInput(Vector2 input)
	{
		roll = input.x;
		pitch = input.y;
	}

	private void ReceiveThrottleInput(Vector2 input){
		throttle = input.y;
	}
	
	private void ReceiveYawInput(Vector2 input)
	{
		yaw = input.x;
	}
	private void ReceiveGearInput()
	{
		gear = true;
	}

	private void ReceiveBrakeInput()
	{
		// Each touch on the brake button flips the brakes. In axis mode the value is instead
		// overwritten every step.
		airBrakes  = !airBrakes;
	}

}
