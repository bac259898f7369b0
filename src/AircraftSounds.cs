/*
 * Drives all of the aircraft's audio from one component. Awake adds and configures one AudioSource
 * per sound on this GameObject and starts a coroutine that plays a random ambience clip at random
 * intervals. Each frame, Update sets the engine loop's pitch and volume from the
 * AircraftController's thrust, and the wind loop's from the rigidbody's speed. PlayWarningSound
 * and Update share warningTime: a warning sets it, and Update counts it down, then fades and stops
 * the looping alarm.
 */
using UnityEngine;
using System.Collections;

public class AircraftSounds : MonoBehaviour 
	{
	    [SerializeField] private AudioClip engineSound;
	    [SerializeField] private AudioClip windSound;
	    [SerializeField] private AudioClip gearSound;
	    [SerializeField] private AudioClip alarmSound;
	    [SerializeField] private AudioClip warningSound;
	    [SerializeField] private AudioClip pullUpSound;
	    [SerializeField] private AudioClip stallSound;
	
	    [SerializeField] private AudioClip m_tutorialOpenSound;
	    [SerializeField] private AudioClip[] m_randomFlightSounds;
	    [SerializeField] private float m_minTimeBetweenSounds;
	    [SerializeField] private float m_maxTimeBetweenSounds;

	    [SerializeField] private float engineMinThrottlePitch = 0.4f;
	    [SerializeField] private float engineMaxThrottlePitch = 2;
	    [SerializeField] [Range(0f, 1f)] private float engineMasterVolume = 0.5f;
	    [SerializeField] private float engineMinDist = 50;
	    [SerializeField] private float engineMaxDist = 1000;

	    [SerializeField] private float windMinPitch = 0.2f;
	    [SerializeField] private float windMaxPitch = 0.6f;
	    [SerializeField] private float windMaxSpeed = 100;
	    [SerializeField] [Range(0f, 1f)] private float windMasterVolume = 0.5f;
	    [SerializeField] private float windMinDist = 50;
	    [SerializeField] private float windMaxDist = 100;

	    [SerializeField] [Range(0f, 1f)] private float gearMasterVolume = 0.5f;
	    [SerializeField] private float gearMinDist = 50;
	    [SerializeField] private float gearMaxDist = 100;

	    [SerializeField] [Range(0f, 1f)] private float alarmMasterVolume = 0.5f;

	    [SerializeField] [Range(0f, 1f)] private float warningsMasterVolume = 0.9f;
	    [SerializeField] private float warningsRepeatTime = 2;

	    [SerializeField] [Range(0f, 1f)] private float randomSoundsVolume = 0.9f;

	    /// <summary>
	    /// Created in Awake, so none of these sources exist before Awake has run.
	    /// </summary>
	    private AudioSource engineSoundSource;
	    private AudioSource windSoundSource;
	    private AudioSource gearSoundSource;
	    private AudioSource alarmSoundSource;
	    private AudioSource warningSoundSource;
	    private AudioSource pullUpSoundSource;
	    private AudioSource stallSoundSource;
	
	    private AudioSource m_tutorialOpenSS;
		private AudioSource m_randomFlightSoundSource;
	
	    private AircraftController aircraft;
	    /// <summary>
	    /// Seconds left before another warning may fire; Update keeps lowering it past zero down to
	    /// -1 while the alarm fades out. It starts at 0, so on the first frames Update runs the
	    /// fade-out and a Stop on an alarm that is not playing.
	    /// </summary>
	    private float warningTime;
	
	    /// <summary>
	    /// None is 0 and the rest count up from Warning = 1; only Warning, PullUp and Stall have
	    /// their own voice clip in PlayWarningSound.
	    /// </summary>
	    public enum WarnType {
	        None, Warning = 1, PullUp, Stall,
			SpecialCase, Refuel, SystemFailure, SystemRestored, SpeedCritical
		};
		
	    private void Awake()
	    {
	        this.aircraft = this.GetComponent<AircraftController>();

	        // setup the engine sound source
	        this.engineSoundSource = gameObject.AddComponent<AudioSource>();
	        this.engineSoundSource.clip = this.engineSound;
	        this.engineSoundSource.loop = true;
	        // A level of 0 turns off Doppler pitch shifting on the engine loop, so only Update's
	        // throttle mapping changes its pitch.
	        this.engineSoundSource.dopplerLevel = 0;
	        this.engineSoundSource.minDistance = this.engineMinDist;
	        this.engineSoundSource.maxDistance = this.engineMaxDist;
	        // The engine and wind loops start playing silent at volume 0, and Update raises the
	        // volume from the first frame on.
	        this.engineSoundSource.volume      = 0;
	        this.engineSoundSource.Play();

	        // setup the wind sound source (it's always on)
	        this.windSoundSource = gameObject.AddComponent<AudioSource>();
	        this.windSoundSource.clip = this.windSound;
	        this.windSoundSource.loop = true;
	        this.windSoundSource.minDistance = this.windMinDist;
	        this.windSoundSource.maxDistance = this.windMaxDist;
	        this.windSoundSource.volume      = 0;
	        this.windSoundSource.Play();

	        // setup the gear sound source (played when the user toggles the gear)
	        this.gearSoundSource = gameObject.AddComponent<AudioSource>();
	        this.gearSoundSource.clip = this.gearSound;
	        this.gearSoundSource.loop = false;
	        this.gearSoundSource.minDistance = this.gearMinDist;
	        this.gearSoundSource.maxDistance = this.gearMaxDist;
	        this.gearSoundSource.volume      = this.gearMasterVolume;

	        // setup the alarm sound source
	        this.alarmSoundSource = gameObject.AddComponent<AudioSource>();
	        this.alarmSoundSource.clip = this.alarmSound;
	        // The alarm loops until Update stops it after the fade; its volume is only set when a
	        // warning starts it.
	        this.alarmSoundSource.loop = true;

	        // setup the warning sound source
	        this.warningSoundSource = gameObject.AddComponent<AudioSource>();
	        this.warningSoundSource.clip = this.warningSound;
	        this.warningSoundSource.loop = false;
	        this.warningSoundSource.volume = this.warningsMasterVolume;

	        // setup the pull-up sound source
	        this.pullUpSoundSource = gameObject.AddComponent<AudioSource>();
	        this.pullUpSoundSource.clip = this.pullUpSound;
	        this.pullUpSoundSource.loop = false;
	        this.pullUpSoundSource.volume = this.warningsMasterVolume;
	
	        // setup the stall sound source
	        this.stallSoundSource = gameObject.AddComponent<AudioSource>();
	        this.stallSoundSource.clip = this.stallSound;
	        this.stallSoundSource.loop = false;
	        this.stallSoundSource.volume = this.warningsMasterVolume;
	
	        this.m_tutorialOpenSS = gameObject.AddComponent<AudioSource>();
	        this.m_tutorialOpenSS.clip   = this.m_tutorialOpenSound;
	        this.m_tutorialOpenSS.loop   = false;
	        this.m_tutorialOpenSS.volume = this.warningsMasterVolume;
	
	        this.m_randomFlightSoundSource = this.gameObject.AddComponent<AudioSource>();
	        // Index 0 is read here, so m_randomFlightSounds needs at least one clip or Awake
	        // throws.
	        this.m_randomFlightSoundSource.clip   = this.m_randomFlightSounds[0];
	        this.m_randomFlightSoundSource.loop   = false;
	        this.m_randomFlightSoundSource.volume = this.randomSoundsVolume;

	        // Starts the endless random-sound cycle; each run of PlayRandomSound waits, plays a
	        // clip, then starts the next run.
	        this.StartCoroutine(this.PlayRandomSound());
	    }
	    
	    private IEnumerator PlayRandomSound() 
		{
			// The float overload of Random.Range includes both ends, so the wait is anywhere from
			// the min to the max setting in seconds.
			float timeInBetween = Random.Range(this.m_minTimeBetweenSounds, this.m_maxTimeBetweenSounds);
			yield return new WaitForSeconds(timeInBetween);

			// The int overload excludes the upper bound, giving an index from 0 to Length - 1.
			int soundPosition = Random.Range (0, this.m_randomFlightSounds.Length);
			this.m_randomFlightSoundSource.clip = this.m_randomFlightSounds[soundPosition];

			// If the last clip is still playing, this round plays nothing, so clips never overlap
			// on this source.
			if(!this.m_randomFlightSoundSource.isPlaying){
				this.m_randomFlightSoundSource.Play();
			}

			// A new coroutine instance carries on the loop, and this one ends after starting it.
			this.StartCoroutine(this.PlayRandomSound());
		}

	        public void PlayOpenTutorialSound()
		{
			// Does not restart the tutorial sound while it is still playing.
			if (this.m_tutorialOpenSS.isPlaying == false) {
				this.m_tutorialOpenSS.Play ();
			}
	        }
	    private void Update() 
		{
	        // update the engine sound's pitch and volume based on the
	        // engine's current thrust
	        float throttle = Mathf.InverseLerp(0, this.aircraft.MaxEngineThrust, this.aircraft.EngineThrust);
	        // The throttle is squared before the lerp, so pitch rises slowly at first: with
	        // defaults, half throttle gives 0.4 + 0.25 * 1.6 = 0.8.
	        this.engineSoundSource.pitch  = Mathf.Lerp(engineMinThrottlePitch, engineMaxThrottlePitch, throttle * throttle);
	        // This maps throttle 0 to 0.2 and throttle 1 to 1.0 of the master volume; half
	        // throttle gives 0.6 * 0.5 = 0.3 with the default master volume.
	        this.engineSoundSource.volume = (1 + (1-throttle) * -0.8f) * engineMasterVolume;

	        // update the wind sound's pitch and volume based on the aircraft's
	        // current speed
	        float windSpeed = Mathf.InverseLerp(0, this.windMaxSpeed ,this.rigidbody.velocity.magnitude);
	        // windSpeed is clamped to 0 to 1, so speeds above windMaxSpeed sound the same: at 50
	        // m/s with defaults, windSpeed is 0.5, pitch is 0.2 + 0.5 * 0.4 = 0.4 and volume is
	        // 0.25.
	        this.windSoundSource.pitch  = this.windMinPitch + (windSpeed * (this.windMaxPitch - this.windMinPitch));
	        this.windSoundSource.volume = windSpeed * this.windMasterVolume;

	        // if the warning time has been set (and isn't negative) count it
	        // down
	        if (this.warningTime > -1) {
	            // Counts down by Useful.RealDT rather than Time.deltaTime.
	            this.warningTime -= Useful.RealDT;

	            // fade the alarm out from the current value
	            float vol = Mathf.Clamp01(this.warningTime + 1);

	            // vol stays 1 while warningTime is at least 0, so the alarm holds full volume
	            // through the repeat window. It then falls off over the last second on an eased
	            // curve: at warningTime -0.5, vol is 0.5 and the volume is 0.75 of the alarm
	            // master volume.
	            this.alarmSoundSource.volume = (1 - (1-vol)*(1-vol)) 
	                                           * alarmMasterVolume;

	            // if we're fully faded then stop the alarm
	            if (this.warningTime <= -1) {
	                // Reached once, when the countdown crosses -1; after that the block above is
	                // skipped until a new warning sets warningTime again.
	                this.alarmSoundSource.Stop();
	            }
	        }
	    }


	    private void PlayGearSound()
		{
	        // A gear sound already playing is left to finish, not restarted.
	        if (!this.gearSoundSource.isPlaying) {
	            this.gearSoundSource.Play();
	        }
	    }

	    private void PlayWarningSound(WarnType warnType)
		{
	        // Ignores any warning while the repeat window is open, so warnings fire at most once
	        // every warningsRepeatTime seconds. During the fade, when warningTime is between 0 and
	        // -1, a new warning is accepted.
	        if (this.warningTime > 0) return;

	        // Restarting the window also puts the alarm back at full volume in Update, because vol
	        // is clamped to 1 while warningTime is non-negative.
	        this.warningTime = this.warningsRepeatTime;

	        // Other WarnType values play no voice clip, but they still start the repeat window and
	        // the alarm below.
	        switch (warnType) {
	            case WarnType.Warning:
	                this.warningSoundSource.PlayDelayed(0.2f);
	                break;
	            case WarnType.PullUp:
	                this.pullUpSoundSource.PlayDelayed(0.2f);
	                break;
	            case WarnType.Stall:
	                this.stallSoundSource.PlayDelayed(0.2f);
	                break;
	        }

	        // An alarm still fading is not restarted; only a stopped alarm gets its volume reset
	        // and is played.
	        if (!this.alarmSoundSource.isPlaying) {
	            this.alarmSoundSource.volume = this.alarmMasterVolume;
	            this.alarmSoundSource.Play();
	        }
	    }

}
