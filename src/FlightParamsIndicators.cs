/*
 * Runs the flight HUD for the aircraft that ResetAircraft binds. Start hides the touch joysticks
 * and buttons unless touch controls are in use, and caches the default colours of each label. When
 * touch controls are used, ResetAircraft sends the joystick and button events to the aircraft's
 * GameObject. Update fills the throttle, altitude, brakes and gear texts, blinks warnings using
 * warningAnim, swaps the switch sprites and turns the speed needle.
 */
using UnityEngine;

public class FlightParamsIndicators : MonoBehaviour {
	const string BUTTON_ON_SPRITE_NAME  = "_0000_Switch_left";
	const string BUTTON_OFF_SPRITE_NAME = "_0001_Switch_right";

	public UILabel ThrottleLabel;
	public UILabel AltitudeLabel;
	public UILabel GroundDistLabel;
	public UILabel BrakesLabel;
	public UILabel GearLabel;
	public UILabel StallLabel;
	public Transform SpeedIndicator;
	
	public AxJoystick ThrottleJoystick, RollPitchJoystick, YawJoystick;
	public UIButtonMessage GearButton,BrakesButton;
	
	public UIWidget GearButtonLabel, BrakesButtonLabel;
	public UIWidget CamTrackLabel;
	
	AircraftController aircraft;

	public float IndicatorAngleZeroSpeed = 120;
	public float IndicatorAngleMaxSpeed = -120;
	public float DialMaxSpeed = 1000;

	static readonly Color WarningColor = new Color(1, 0.7f, 0);
	
	float warningAnim;

	Color defaultGearButtonColor, defaultBrakesButtonColor;
	Color defaultGearLabelColor, defaultBrakesLabelColor, defaultStallLabelColor;
	Color defaultCamTrackLabelColor;
	
	public UISprite m_gearBtnSprite;
	public UISprite m_brakeBtnSprite;
	
	/// <summary>
	/// Both start false, so if the gear starts down, the first Update switches its sprite.
	/// </summary>
	bool m_previousGearState;
	bool m_previousBrakeState;

	void Start () 
	{
		if(!Useful.UseTouchControls)
		{
			ThrottleJoystick.transform.parent.gameObject.SetActive(false);
			RollPitchJoystick.transform.parent.gameObject.SetActive(false);
			YawJoystick.transform.parent.gameObject.SetActive(false);
			GearButton.transform.parent.gameObject.SetActive(false);
			BrakesButton.transform.parent.gameObject.SetActive(false);
		}
		
		defaultGearButtonColor = GearButtonLabel.color;
		defaultBrakesButtonColor = BrakesButtonLabel.color;
		
		defaultGearLabelColor = GearLabel.color;
		defaultBrakesLabelColor = BrakesLabel.color;
		defaultStallLabelColor = StallLabel.color;
		defaultCamTrackLabelColor = CamTrackLabel.color;
	}
	
	public void ResetAircraft(AircraftController newAircraft)
	{
		aircraft = newAircraft;
		
		// A null aircraft clears the event targets, and Update then does nothing.
		GameObject go = (newAircraft != null ? newAircraft.gameObject : null);
		
		if(Useful.UseTouchControls)
		{
			ThrottleJoystick.eventReceiver = go;
			RollPitchJoystick.eventReceiver = go;
			YawJoystick.eventReceiver = go;
			GearButton.target = go;
			BrakesButton.target = go;
		}
		
		if(newAircraft != null)
		{
			ThrottleJoystick.ResetThumbPos();
			RollPitchJoystick.ResetThumbPos();
			YawJoystick.ResetThumbPos();
		}
	}

	public void ChangeCamTrackLabelColor(bool activated)
	{
		CamTrackLabel.color = activated ? WarningColor : defaultCamTrackLabelColor;
	}
	
	private void SwitchButton(UISprite targetButton, bool ON = true)
	{
		targetButton.spriteName = ON ? BUTTON_ON_SPRITE_NAME : BUTTON_OFF_SPRITE_NAME;
	}
	
	private void CheckNewHUDBtns()
	{
		// The sprite only changes when the state differs from the one last shown.
		if(m_previousGearState != aircraft.GearDown)
		{
			SwitchButton(m_gearBtnSprite, aircraft.GearDown);
			
			m_previousGearState = aircraft.GearDown;
		}
		
		if(m_previousBrakeState != aircraft.AirBrakes)
		{
			SwitchButton(m_brakeBtnSprite, aircraft.AirBrakes);
			
			m_previousBrakeState = aircraft.AirBrakes;
		}
	}

	void Update(){
		
		if(aircraft == null)
			return;
		
		ThrottleLabel.text = string.Format("{0:F0}%", aircraft.Throttle * 100);
		
		AltitudeLabel.text = string.Format("{0:F0}m", aircraft.Altitude);
		GroundDistLabel.text = string.Format("{0:F0}m", aircraft.GroundDist);

		BrakesLabel.text = string.Format("{0}", aircraft.AirBrakes ? "ON" : "OFF");
		GearLabel.text = string.Format("{0}", aircraft.GearDown ? "DOWN" : "UP");
		
		warningAnim += Time.deltaTime * 2;
		// warningAnim cycles from 0 to 1 twice a second, so each blink phase lasts 0.25 s.
		warningAnim %= 1;

		CheckNewHUDBtns();
		
		
		if(aircraft.GearDown)
		{
			// With the gear down, the labels show steady warning colour at or below
			// GearUpWarningSpeed, and blink above it.
			if (aircraft.ForwardSpeed > aircraft.GearUpWarningSpeed && warningAnim < 0.5f)
			{
				GearButtonLabel.color = defaultGearButtonColor;
				GearLabel.color = defaultGearLabelColor;
			}
			else
				GearButtonLabel.color = GearLabel.color = WarningColor;
		}
		else
		{
			GearButtonLabel.color = defaultGearButtonColor;
			GearLabel.color = defaultGearLabelColor;
		}
		
		if(aircraft.AirBrakes && warningAnim > 0.5f)
			BrakesButtonLabel.color = BrakesLabel.color = WarningColor;
		else
		{
			BrakesButtonLabel.color = defaultBrakesButtonColor;
			BrakesLabel.color = defaultBrakesLabelColor;
		}
		
		// The stall label is shown only while stalling and then blinks; it is hidden otherwise.
		if(aircraft.IsStalling)
		{
			if(!StallLabel.enabled)
				StallLabel.enabled = true;
			
			StallLabel.color = warningAnim > 0.5f ? WarningColor : defaultStallLabelColor;
		}
		else if(StallLabel.enabled)
			StallLabel.enabled = false;
		
		
		// ForwardSpeed times 3.6 converts m/s to km/h.
		float speedKmH = aircraft.ForwardSpeed * 3.6f;
		
		Vector3 euler = SpeedIndicator.localEulerAngles;
		// The needle angle is lerped between the two angles and clamped at DialMaxSpeed: 250 m/s
		// is 900 km/h, or 0.9 of the dial, so 120 + 0.9 * -240 = -96 degrees.
		euler.z = IndicatorAngleZeroSpeed +
			Mathf.Clamp01(speedKmH / DialMaxSpeed) *
			(IndicatorAngleMaxSpeed - IndicatorAngleZeroSpeed);
		SpeedIndicator.localEulerAngles = euler;
	}
}
