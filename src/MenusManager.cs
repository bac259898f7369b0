using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Handles input events from menus as well
/// as animating the menus and enabling/disabling
/// the game itself.
/// </summary>
public class MenusManager : MonoBehaviour
{
    /// <summary>Used to set the wanted quality setting in order for effects to
    /// be disabled. On desktop it's on by default and there's no way to change it,
    /// but for mobile users it can be set through the options panel.
    /// </summary>
    [System.Serializable]
    public class TerrainQualityData {

        public static readonly string BumpSuffix = "Bump";
        public static readonly string DiffuseSuffix = "Diffuse";

        /// <summary>
        /// The prefix of the materials. For example if the material
        /// used is "materialName_NumSplats_Bump" then this prefix should be
        /// "materialName"
        /// </summary>
        public string Name;

        /// <summary>
        /// The terrains for which the change of material should be reflected.
        /// </summary>
        public GameObject[] Terrains;
    }

    /// <summary>
    /// Helper class for specifying some default graphics settings depending
    /// on the device where the game is running.
    /// </summary>
    [System.Serializable]
    public class DeviceQualityDefaults {

        public string Name;

        public bool Shadows;

        public bool LimitFrameRateAt40 = true;

        public bool TerrainBumpmap = true;

        [Range(1, 4)]
        public int TerrainQualityLevel = 4;
    }

    private const float TimeDisplayMessageLong = 10000f;
    private float updateRateInv = 1f / 4f;

    /// <summary>The time a message remains on screen before disappearing.</summary>
    public float TimeDisplayMessage = 2.5f;

    public int NumTerrainQualityLevels = 4;

    /// <summary>The prefab of the plane that we're instantiating when
    /// selecting a new route.
    /// </summary>
    public GameObject AircraftPrefab;

    /// <summary>Whether the game should listen for arrow keys and mouse
    /// like it would a touch event. Useful for debugging GUI on
    /// touch devices.
    /// </summary>
    public bool TestMouseTouch;

    public GameObject ThumbsUp;

    /// <summary>
    /// Extra constants.
    /// </summary>
    public static readonly string RouteKey = "Route";
    private static readonly string SoundVolKey = "SoundVolume";
    private static readonly string FrameRateLimitKey = "FPSLimit";
    private static readonly string ShadowsKey = "Shadows";
    private static readonly string TerrainBumpmapKey = "TerrainBumpmap";
    private static readonly string TerrainQualityKey = "TerrainQuality";

    /// <summary>
    /// References to GameObjects 
    /// </summary>
    public UIPanel InGame;
    public UIPanel MainMenu;
    public UIPanel LevelSelectMenu;
    public UIPanel RouteBriefingMenu;
    public UIPanel RouteSummaryMenu;
    public UIPanel OptionsMenu;
    public UIPanel PauseMenu;
    public UIPanel DeviceInfoMenu;

    /// <summary>
    /// Option menu sliders
    /// </summary>
    public UISlider SoundVolumeSlider;

    /// <summary>
    /// Option menu checkboxes
    /// </summary>
    public UICheckbox FrameRateLimitCheckbox;
    public UICheckbox ShadowsCheckbox;
    public UICheckbox TerrainBumpmapCheckbox;
    public UISlider TerrainQualitySlider;

    /// <summary>
    /// In-game labels.
    /// </summary>
    public UILabel RouteInfoLabel;
    public UILabel RouteSummaryLabel;
    public UIButton ContinueButton;
    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;

    /// <summary>
    /// FPS indicator label.
    /// </summary>
    public UILabel FPSLabel;

    /// <summary>
    /// The on-screen message label.
    /// </summary>
    public UILabel MessageLabel;
    public UILabel WarningMessageLabel;

    /// <summary>
    /// Label for the device info menu.
    /// </summary>
    public UILabel DeviceInfoLabel;

    /// <summary>
    /// The On-screen checkpoint arrow indicator.
    /// </summary>
    public GameObject ArrowCheckpoint;

    /// <summary>
    /// Iterative table of material names and terrain objects.
    /// </summary>
    public TerrainQualityData[] TerrainQualData;

    /// <summary>
    /// Reference to the main scene light (for turning shadows on/off).
    /// </summary>
    public Light MainLight;

    /// <summary>
    /// Needed for hiding the water after a mission is done.
    /// </summary>
    public GameObject Water;

    /// <summary>
    /// Settings to load from if there is no saved setting for current device.
    /// </summary>
    public DeviceQualityDefaults DesktopDefaults;
    public DeviceQualityDefaults MobileDefaults;

    /// <summary>
    /// Table of the specific devices and their ideal settings.
    /// </summary>
    public DeviceQualityDefaults[] MobileDevices;

    public bool AllLevelsUnlocked;

    /// <summary>
    /// Based on this reference, we set when the user is flying (in which
    /// case it's disabled and flight control works) and when the user is
    /// not flying over a route.
    /// </summary>
    private AircraftUserInput aircraftInput;

    /// <summary>
    /// The class which handles the spawning points and the camera start
    /// transforms of the route.
    /// </summary>
    private FlightRoutesManager routesManager;

    /// <summary>
    /// Reference to the attached component which displays indicators
    /// during flight and handles altitude warnings.
    /// </summary>
    private FlightParamsIndicators inGameIndicators;

    private TimeWeatherManager timeWeatherMng;

    private LevelButton[] levelButtons;

    /// <summary>
    /// The menu which is currently being displayed and which
    /// preceding menus.
    /// </summary>
    private LinkedList<UIPanel> crtMenuSequence;

    /// <summary>
    /// Useful for the camera button which tracks checkpoints.
    /// </summary>
    private SmoothFollow camFollow;

    private Transform camPivot;
    private bool camTrackCheckpoints;

    /// <summary>
    /// Fields used to compute the FPS.
    /// </summary>
    private int frameCount = 0;
    private float timePile = 0f;
    private float fps = 0f;

    /// <summary>
    /// Used to disappear the message after a while.
    /// </summary>
    private float messageTimer = 0f;

    /// <summary>
    /// Used to disappear the aircraft warning message after a while.
    /// </summary>
    private float warningMessageTimer = 0f;

    private bool dontLoadNewMaterials;

    private bool frozenInput;

    public UIButton m_freeFlightButton;
	public string[] m_endMissionStatements;

    public void ShowFire()
    {
        m_fireParticle.SetActive(true);
    }

    public void GameOver()
    {
        var foundAircraft = GameObject.FindObjectOfType<AircraftController>();
        foundAircraft.GameOver("You went over the altitude limit!");
    }

    public void HideFire()
    {
        m_fireParticle.SetActive(false);
    }
    public void ShowArrow()
    {
        canUseArrow = true;
    }
	public void HideArrow()
    {
        canUseArrow = false;
        ArrowCheckpoint.SetActive(false);
    }
    public void HideMessages()
    {
        MessageLabel.gameObject.SetActive(false);
    }
    public void ShowMessages()
    {
        MessageLabel.gameObject.SetActive(true);
    }
    public GameObject m_fireParticle;
    #region Unity Callback
    void Awake()
    {
        // Free flight is enabled only once the route with index 20 has a saved rating or unlock
        // entry.
        m_freeFlightButton.isEnabled = PlayerPrefs.HasKey(RouteKey + 20.ToString()) ? true : false;

        //Make sure we don't take in account mouse events
        Useful.UseTouchControls = TestMouseTouch || !Useful.IsDesktopApp;
    }

    // Use this for initialization
    void Start()
    {
        // The screen must not dim during flights that have no touch input.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //Get required references
        aircraftInput = FindObjectOfType<AircraftUserInput>();
        routesManager = FindObjectOfType<FlightRoutesManager>();
        inGameIndicators = GetComponent<FlightParamsIndicators>();
        timeWeatherMng = FindObjectOfType<TimeWeatherManager>();

        //Create the objects
        crtMenuSequence = new LinkedList<UIPanel>();

        //Get the camera who follows the aircraft
        camFollow = Camera.main.GetComponent<SmoothFollow>();
        if (camFollow != null)
        {
            camPivot = camFollow.Target;
        }

        //Disable the game so while in menus play doesn't start automatically
        EnableDisableGame(false);

        EnableDisableAutoRotateAroundAircraft(true);

        if (timeWeatherMng != null)
        {
            if (camFollow != null)
            {
                // The weather manager must know the camera before a preset is applied. The same
                // order is kept in ResetAircraftForNewRoute.
                timeWeatherMng.OnCameraMove(camFollow.camera);
            }
            timeWeatherMng.ApplyPreset(1);
        }
        //Click main menu to initialize the menu sequence
        GoToMenu(MainMenu, true);

        //These GUI elements should never be disabled manually.
        //Yet disable them if they were enabled in the editor.
        InGame.gameObject.SetActive(false);

        LevelSelectMenu.gameObject.SetActive(false);

        RouteBriefingMenu.gameObject.SetActive(false);

        RouteSummaryMenu.gameObject.SetActive(false);

        OptionsMenu.gameObject.SetActive(false);

        PauseMenu.gameObject.SetActive(false);

        DeviceInfoMenu.gameObject.SetActive(false);

        //Get saved sound setting
        SoundVolumeSlider.sliderValue = PlayerPrefs.GetFloat(SoundVolKey, .5f);
        OnSoundVolumeChanged(SoundVolumeSlider.sliderValue);
        //Get saved graphics setting
        //Old key. delete it.
        if (PlayerPrefs.HasKey("FrameRateLimit"))
        {
            PlayerPrefs.DeleteKey("FrameRateLimit");
            PlayerPrefs.DeleteKey(FrameRateLimitKey);
            PlayerPrefs.DeleteKey(ShadowsKey);
            PlayerPrefs.DeleteKey(TerrainBumpmapKey);
            PlayerPrefs.DeleteKey(TerrainQualityKey);
        }
        //Must have full quality settings.
        if (PlayerPrefs.HasKey(FrameRateLimitKey))
        {
            FrameRateLimitCheckbox.isChecked = PlayerPrefs.GetInt(FrameRateLimitKey) > 0;
            ShadowsCheckbox.isChecked = PlayerPrefs.GetInt(ShadowsKey) > 0;
            TerrainBumpmapCheckbox.isChecked = PlayerPrefs.GetInt(TerrainBumpmapKey) > 0;
            // The stored level is an integer 1..NumTerrainQualityLevels. It is turned back into a
            // 0..1 slider value, for example 3/4 = 0.75.
            TerrainQualitySlider.sliderValue = PlayerPrefs.GetInt(TerrainQualityKey, NumTerrainQualityLevels) / (float)NumTerrainQualityLevels;
        }
        else
        {
            //Load default and preselect settings.
            DeviceQualityDefaults defaults = null;

            if (Useful.IsDesktopApp)
            {
                defaults = DesktopDefaults;
            }
            else
            {
                var crtDeviceModel = SystemInfo.deviceModel;
                foreach (var device in MobileDevices)
                {
                    // Matching is by substring, and the first entry that matches wins, so more
                    // specific device names must come earlier in MobileDevices.
                    if (crtDeviceModel.Contains(device.Name))
                    {
                        defaults = device;
                        break;
                    }
                }
                if (defaults == null)
                {
                    defaults = MobileDefaults;
                }
            }

            //Set game settings
            FrameRateLimitCheckbox.isChecked = defaults.LimitFrameRateAt40;
            ShadowsCheckbox.isChecked = defaults.Shadows;
            TerrainBumpmapCheckbox.isChecked = defaults.TerrainBumpmap;
            TerrainQualitySlider.sliderValue = defaults.TerrainQualityLevel / (float)NumTerrainQualityLevels;
        }

        //Apply the graphics settings
        OnFrameRateLimitChecked(FrameRateLimitCheckbox.isChecked);
        OnShadowsChecked(ShadowsCheckbox.isChecked);
        // The bump handler would load materials using the quality value saved in PlayerPrefs. The
        // flag skips that load because OnTerrainQualityChanged loads them right after with both
        // values current.
        dontLoadNewMaterials = true;
        OnTerrainBumpmapChecked(TerrainBumpmapCheckbox.isChecked);
        dontLoadNewMaterials = false;
        OnTerrainQualityChanged(TerrainQualitySlider.sliderValue);
        //Get device info
        StringBuilder sb = new StringBuilder();
        sb.Append("[00FF00]OS: [FFFFFF]").Append(SystemInfo.operatingSystem);
        sb.Append("\n[00FF00]Device Model: [FFFFFF]").Append(SystemInfo.deviceModel);
        sb.Append("\n[00FF00]Graphics Device Name: [FFFFFF]").Append(SystemInfo.graphicsDeviceName);
        sb.Append("\n[00FF00]Graphics Device Vendor: [FFFFFF]").Append(SystemInfo.graphicsDeviceVendor);
        sb.Append("\n[00FF00]Graphics Device Version: [FFFFFF]").Append(SystemInfo.graphicsDeviceVersion);
        sb.Append("\n[00FF00]Graphics Device Memory: [FFFFFF]").Append(SystemInfo.graphicsMemorySize);
        sb.Append("\n[00FF00]Graphics Device Pixel Fillrate: [FFFFFF]").Append(SystemInfo.graphicsPixelFillrate);
        sb.Append("\n[00FF00]Graphics Device Shader Level: [FFFFFF]").Append(SystemInfo.graphicsShaderLevel);
        sb.Append("\n[00FF00]Max Texture Size: [FFFFFF]").Append(SystemInfo.maxTextureSize);
        sb.Append("\n[00FF00]Processor Count: [FFFFFF]").Append(SystemInfo.processorCount);
        sb.Append("\n[00FF00]Processor Type: [FFFFFF]").Append(SystemInfo.processorType);
        sb.Append("\n[00FF00]System Memory: [FFFFFF]").Append(SystemInfo.systemMemorySize);
        DeviceInfoLabel.text = sb.ToString();
    }
    public bool canUseArrow=true;
    // Update is called once per frame
    void Update()
    {
        //Based on current UI state display at various positions.
        float crtRatio = (float)Screen.width / Screen.height;
        // Useful.RealDT is used here because timeScale is 0 in menus. Fades and FPS must still
        // advance while the game is paused.
        float dt = Useful.RealDT;

        UIPanel crtMenu = null;
        if (crtMenuSequence.Last != null)
        {
            crtMenu = crtMenuSequence.Last.Value;
            if (crtMenu.gameObject.activeSelf)
            {
                if (crtMenu == InGame)
                {
                    //in flight, listen for pause command.
                    if (!frozenInput)
                    {
                        if (Input.GetKeyDown(KeyCode.Escape))
                        {
                            OnPauseMenu();
                        }
                    }
                }
                else
                {
                    // The menu is shifted left by a quarter of the UI width, which is worked out
                    // from NGUI's fixed manualHeight times the screen aspect. This keeps the
                    // offset correct at any resolution.
                    int menuHeight = UIRoot.list[0].manualHeight;
                    float menuWidth = menuHeight * crtRatio;
                    Useful.ChangeTransformLocalPos(crtMenu.transform, Useful.ElemName.X,
                        -menuWidth * .25f);
                   
                    if (!frozenInput)
                    {
                        if (Input.GetKeyDown(KeyCode.Escape))
                        {
                            if (crtMenu != this.MainMenu)
                            {
                                OnMainMenu();
                            }
                            else if (Application.platform == RuntimePlatform.Android
                                || Application.platform == RuntimePlatform.WindowsPlayer
                                || Application.platform == RuntimePlatform.WP8Player)
                            {
                                //Quit if the current menu is the main menu.
                                Application.Quit();
                            }
                        }
                    }
                }
            }
        }

        //Tick the messageTimer to zero.
        //During this elapse of time we fade the message out.
        if (messageTimer > 0f)
        {
            messageTimer -= dt;
            // The timer is mapped to 0..1 of TimeDisplayMessage and raised to the fifth power, so
            // the label stays almost opaque and fades only near the end. Long messages
            // (TimeDisplayMessageLong) have timers far above this range, so they stay fully opaque
            // until the last TimeDisplayMessage seconds.
            float fadeVal = Mathf.InverseLerp(0, TimeDisplayMessage, messageTimer);
            fadeVal = Mathf.Pow(1f - fadeVal, 5);
            Color txColor = MessageLabel.color;
            txColor.a = 1 - fadeVal;
            MessageLabel.color = txColor;
        }

        // With >= the label is cleared once, on the first frame the timer goes below zero. After
        // that the timer stays negative and nothing runs until a new warning resets it.
        if (warningMessageTimer >= 0f)
        {
            warningMessageTimer -= dt;
            if (warningMessageTimer < 0f)
            {
                WarningMessageLabel.text = string.Empty;
            }
        }

        //Compute FPS
        ++frameCount;
        timePile += dt;
        // Frames are averaged over windows of at least updateRateInv seconds (about 0.25 s).
        if (timePile > updateRateInv)
        {
            fps = frameCount / timePile;
            timePile = 0f;
            frameCount = 0;
        }

        FPSLabel.text = string.Format("FPS: {0:F0}", fps);

        if (crtMenu == InGame)
        {
            //If we're in flight, move the checkpoint arrow around.
            Transform target = routesManager.CrtTrackingPosition;
            if (target == null)
            {
                if (ArrowCheckpoint.activeSelf)
                {
                    ArrowCheckpoint.SetActive(false);
                }
            }
            else
            {
                //Compute the display position of the arrow pointing
                //to our checkpoint (this can be off-screen).
                Vector3 screenPos = target.position;
                screenPos = Camera.main.WorldToViewportPoint(screenPos);
                //Convert to -1, 1
                screenPos.x = screenPos.x * 2 - 1;
                screenPos.y = screenPos.y * 2 - 1;
                // The viewport z is negative when the target is behind the camera. Every
                // coordinate below is multiplied by this sign, so the projected point is mirrored
                // and the arrow still points the way the player must turn.
                float signZ = Mathf.Sign(screenPos.z);
                //Convert to current UI window
                float heightWindow = UIRoot.list[0].manualHeight * .5f;
                float widthWindow = heightWindow * crtRatio;
                float crtX = screenPos.x * widthWindow;
                float crtY = screenPos.y * heightWindow;
                const float epsilon = 0.1f;
                // Below 0.1 UI units the divisor is near zero, so the slope is pinned to
                // float.MaxValue and the arrow goes to the left or right edge. The slope is
                // |x|/|y| in UI units, not an angle.
                float wantedSlope = ((crtY > -epsilon) && (crtY < epsilon))
                        ? float.MaxValue
                        : Mathf.Abs(crtX / crtY);
                bool cameraBehind = false;
                // The slope is compared with the screen aspect (width/height) to find which edge
                // the ray from the centre hits first. For example, at 16:9 (1.78) a target at
                // x=300, y=100 has slope 3, so it meets a side edge and y is scaled down to
                // width/3.
                if (wantedSlope > crtRatio)
                {
                    float signX = Mathf.Sign(crtX);
                    // The arrow is clamped to the edge when the target is behind the camera or at
                    // or past the side edge. Otherwise the edge position is overwritten by the
                    // real on-screen position further down.
                    if ((signZ < 0) || (signX * crtX >= widthWindow))
                    {
                        cameraBehind = true;
                    }
                    Useful.ChangeTransformLocalPos(ArrowCheckpoint.transform, Useful.ElemName.XY,
                        signX * signZ * widthWindow, Mathf.Sign(crtY) * signZ * widthWindow / wantedSlope);
                }
                else
                {
                    float signY = System.Math.Sign(crtY);
                    if ((signZ < 0) || (signY * crtY >= heightWindow))
                    {
                        cameraBehind = true;
                    }
                    Useful.ChangeTransformLocalPos(ArrowCheckpoint.transform, Useful.ElemName.XY,
                        Mathf.Sign(crtX) * signZ * heightWindow * wantedSlope, signY * signZ * heightWindow);
                }
                // Only a target that is in front of the camera and inside the window gets its true
                // position. The edge placement above is then replaced.
                if (!cameraBehind)
                {
                    Useful.ChangeTransformLocalPos(ArrowCheckpoint.transform, Useful.ElemName.XY, crtX, crtY);
                }
                //Set arrow rotation
                Vector3 localEulers = ArrowCheckpoint.transform.localEulerAngles;
                // Vector2.Angle returns 0..180 whatever the direction, so it is signed by the x
                // side to turn the arrow clockwise or anticlockwise. The same z sign keeps it
                // consistent with the mirrored position.
                localEulers.z = -Vector2.Angle(Vector2.up, new Vector2(signZ * crtX, signZ * crtY))
                    * System.Math.Sign(signZ * crtX);
                ArrowCheckpoint.transform.localEulerAngles = localEulers;

                // The arrow is re-shown only while canUseArrow is set, so HideArrow keeps it
                // hidden on every later frame.
                if (!ArrowCheckpoint.activeSelf && canUseArrow)
                {
                    ArrowCheckpoint.SetActive(true);
                }
            }
        }
        else if (ArrowCheckpoint.activeSelf)
        {
            ArrowCheckpoint.SetActive(false);
        }
    }
    #endregion

    #region Helper methods
    /// <summary>
    /// Enables or disables flight controls.
    /// </summary>
    /// <param name="enable">tells whether to enable or disable the game</param>
    private void EnableDisableGame(bool enable, bool goToInGameMenu = true)
    {
        if (enable)
        {
            GoToMenu(goToInGameMenu ? InGame : MainMenu, true);
            if (aircraftInput != null)
            {
                aircraftInput.Suspended = false;
            }
            Time.timeScale = 1f;
        }
        else
        {
            if (aircraftInput != null)
            {
                aircraftInput.Suspended = true;
            }
            Time.timeScale = 0f;
        }
    }

    private void EnableDisableButtons(UIPanel menu, bool enable)
    {
        UIButtonMessage[] buttonMessages = menu.GetComponentsInChildren<UIButtonMessage>();
        foreach (UIButtonMessage btn in buttonMessages)
        {
            btn.enabled = enable;
        }
    }

    /// <summary>
    /// Set the camera to track or not the aircraft, and also enables/disables
    /// the ocean's collider.
    /// </summary>
    private void EnableDisableAfterRouteOver(bool enable, bool autoRotateAroundAircraft = false)
    {
        if (camFollow != null)
        {
            camFollow.Target = enable ? camPivot : null;
            camFollow.AutoRotateAroundTarget = autoRotateAroundAircraft;
        }
        if (Water != null)
        {
            Water.collider.enabled = enable;

            var wfol = Water.GetComponent<WaterplaneFollow>();
            if (wfol != null)
            {
                //For faster effect...
                wfol.Reset();
            }
        }
        MessageLabel.text = string.Empty;
    }

    /// <summary>
    /// Set to auto-rotate the camera or the rotation can be controlled by the user.
    /// </summary>
    /// <param name="enable">whether the camera should auto-rotate</param>
    private void EnableDisableAutoRotateAroundAircraft(bool enable)
    {
        if (camFollow != null)
        {
            camFollow.AutoRotateAroundTarget = enable;
        }
    }

    /// <summary>
    /// Set the camera to track checkpoints or not.
    /// </summary>
    /// <param name="enable">whether the camera should track checkpoints</param>
    private void EnableDisableCamTrackCheckpoints(bool enable)
    {
        camTrackCheckpoints = enable;
        inGameIndicators.ChangeCamTrackLabelColor(enable);
        if (camFollow == null)
        {
            return;
        }
        if (enable)
        {
            camFollow.SetTrackOther(routesManager.CrtTrackingPosition);
        }
        else
        {
            camFollow.SetTrackOther(null);
        }
    }

    /// <summary>
    /// Show the desired menu or if no menu is passed,
    /// the previous menu.
    /// </summary>
    /// <param name="menu">The menu to show or default to the previous menu.</param>
    /// <param name="reset">
    /// If true, all the menus prior to the desired menu will
    /// be hidden and essentially forgotten. When they're reselected they
    /// will not show.
    /// </param>
    private void GoToMenu(UIPanel menu = null, bool reset = false)
    {
        if (menu == null)
        {
            //Go to the previous menu
            var prevMenuNode = crtMenuSequence.Last.Previous;
            if (prevMenuNode != null)
            {
                menu = prevMenuNode.Value;
            }
            else
            {
                menu = MainMenu;
                reset = true;
            }
        }
        if (!reset)
        {
            //Find the desired menu in the chain and blat anything above it.
            var menuNode = crtMenuSequence.Find(menu);
            if (menuNode != null)
            {
                var crtNode = crtMenuSequence.Last;
                while (menuNode != crtNode && crtNode != null)
                {
                    //Dissapear the last.
                    crtNode.Value.gameObject.SetActive(false);

                    crtMenuSequence.RemoveLast();
                    crtNode = crtMenuSequence.Last;
                }
            }
            else
            {
                //Dissapear the last.
                var menuNode1 = crtMenuSequence.Last;
                if (menuNode1 != null)
                {
                    menuNode1.Value.gameObject.SetActive(false);
                }
                crtMenuSequence.AddLast(menu);
            }
        }
        else
        {
            //Blat everything
            if (crtMenuSequence.Count > 0)
            {
                crtMenuSequence.Last.Value.gameObject.SetActive(false);
                crtMenuSequence.Clear();
            }
            crtMenuSequence.AddLast(menu);
        }
        menu.gameObject.SetActive(true);
    }

    private void OpenLevelSelectMenu(bool reset)
    {
        GoToMenu(LevelSelectMenu, reset);
        //Get saved route settings to see which routes are available
        FindObjectOfType<LevelSelect>().RefreshMenu();
    }

    private void OpenRouteBriefingMenu(int idxRoute, bool reset = false)
    {
        if (idxRoute >= 0)
        {
            routesManager.IdxCrtRoute = idxRoute;
        }
        RouteInfoLabel.text = routesManager.GetRouteInfo(idxRoute);

        GoToMenu(RouteBriefingMenu, reset);
    }

    /// <summary>
    /// Destroy the current airplane and plant a new one in the new start position
    /// for this round.
    /// </summary>
    /// <param name="inGamePlay">determines which GUI elements to show at the end</param>
    private IEnumerator ResetAircraftForNewRoute(bool inGamePlay)
    {
        //Enable the game.
        EnableDisableGame(true, inGamePlay);
        //Just in case, suspend user input right away.
        //It will be enabled at the end.
        aircraftInput.Suspended = true;
        //Freeze this menu.
        EnableDisableButtons(inGamePlay ? InGame : MainMenu, false);
        frozenInput = true;


        //Wait till fixed update...
        float waitForFixedUpdate = Time.fixedTime + Time.fixedDeltaTime;
        do
        {
            yield return 0;
        } while (waitForFixedUpdate >= Time.fixedTime);
        //Reset object used in flight
        inGameIndicators.ResetAircraft(null);
        routesManager.ResetAircraft(null);

        //Remove camera pivot from current object before destroying it.
        if (camFollow != null)
        {
            // The camera target is cleared before Destroy so the camera never follows a destroyed
            // transform.
            camFollow.Target = null;
        }
        camPivot = null;
        //Get warning receivers so we can refill the new aircraft with them.
        var oldAircraft = aircraftInput.GetComponent<AircraftController>();
        // The warning receiver objects are copied by index. The new aircraft must have at least as
        // many WarningReceivers slots as the old one.
        var oldWarningReceivers = new GameObject[oldAircraft.WarningReceivers.Length];
        for (int i = oldWarningReceivers.Length - 1; i >= 0; --i)
        {
            oldWarningReceivers[i] = oldAircraft.WarningReceivers[i].ReceiverObject;
        }
        //Destroy current aircraft.
        Destroy(aircraftInput.gameObject);
        aircraftInput = null;

        // Going back to the main menu always resets to route 0.
        if (inGamePlay == false)
        {
            routesManager.IdxCrtRoute = 0;
        }

        //Find next route and place the aircraft and camera over there.
        Transform[] crtRoute = routesManager.SelectRoute(routesManager.IdxCrtRoute);
        Camera cam = Camera.main;
        // Index 1 is the optional camera start transform. Without it the camera starts at the
        // spawn point at index 0.
        Transform camTr = (crtRoute[1] != null) ? crtRoute[1] : crtRoute[0];
        cam.transform.position = camTr.position;
        cam.transform.rotation = camTr.rotation;
        if (timeWeatherMng != null)
        {
            //!!!!! THIS SHOULD BE CALLED FIRST !!!!!
            timeWeatherMng.OnCameraMove(cam);

            // Apply time weather preset
            timeWeatherMng.ApplyPreset(routesManager.GetCrtRouteTimeWeatherId());
        }
        EnableDisableAfterRouteOver(true, !inGamePlay);

        //Wait a frame, otherwise the following particle system won't show up.
        yield return 0;

        waitForFixedUpdate = Time.fixedTime + Time.fixedDeltaTime;
        do
        {
            yield return 0;
        } while (waitForFixedUpdate >= Time.fixedTime);

        //Instantiate new aircraft at new start position
        GameObject newAircraftObj = (GameObject)Instantiate(AircraftPrefab, crtRoute[0].position, crtRoute[0].rotation);
        newAircraftObj.name = "C-130 New";
        var newAircraft = newAircraftObj.GetComponent<AircraftController>();
        //Fill in the new aircraft
        routesManager.ResetAircraft(newAircraft);
        //Fill in the warning receivers
        for (int i = oldWarningReceivers.Length - 1; i >= 0; --i)
        {
            var evRec = newAircraft.WarningReceivers[i];
            evRec.ReceiverObject = oldWarningReceivers[i];
            // The element is written back after its change, which would be required if
            // WarningReceivers held a struct type.
            newAircraft.WarningReceivers[i] = evRec;
        }
        //Recapture input
        aircraftInput = newAircraftObj.GetComponent<AircraftUserInput>();

        //Reset camera
        if (camFollow != null)
        {
            // The camera follows a "CamPivot" child when there is one, otherwise the aircraft's
            // root.
            camPivot = newAircraftObj.transform.FindChild("CamPivot");
            if (camPivot == null)
            {
                camPivot = newAircraftObj.transform;
            }
            camFollow.Target = camPivot;
        }


        if (inGamePlay)
        {
            //Reset indicators
            EnableDisableCamTrackCheckpoints(camTrackCheckpoints);
            inGameIndicators.ResetAircraft(newAircraft);
            aircraftInput.Suspended = false;
        }
        else
        {
            //Restore
            EnableDisableGame(false);
        }
        //Unfreeze menu
        EnableDisableButtons(inGamePlay ? InGame : MainMenu, true);
        frozenInput = false;


        // Route 0 starts the tutorial. This also holds after OnMainMenu, which sets route 0.
        if (routesManager.IdxCrtRoute == 0)
        {
            Tutorial.instance.InitializeTutorial();
        }
    }
    #endregion

    #region UI Callbacks
    private void OnBack()
    {
        GoToMenu();
    }

    private void OnPlay()
    {
        string keyRoute = RouteKey + 0.ToString();
        // On a first run, route 0 is unlocked and its briefing opens directly. Once any progress
        // exists (or AllLevelsUnlocked is set), level select is used.
        if (!PlayerPrefs.HasKey(keyRoute) && !AllLevelsUnlocked)
        {
            PlayerPrefs.SetInt(keyRoute, 0);
            OpenRouteBriefingMenu(0, true);
        }
        else
        {
            OpenLevelSelectMenu(false);
        }
    }
    private void OnPlayFreeflight()
    {
        routesManager.IdxCrtRoute = FlightRoutesManager.IdxFreeflightRoute;
        Tutorial.LevelNumber = 99;
        OnStartFlight();
    }

    private void OnStartFlight()
    {

        // The flight starts only in the ad callback. If ShowAd never calls back, the aircraft is
        // not reset.
        FindObjectOfType<AdManager>().ShowAd(() => { StartCoroutine(ResetAircraftForNewRoute(true));
        if (Tutorial.instance != null) Tutorial.instance.DisableTutorial();
        if (Tutorial.LevelNumber == 99)
            FindObjectOfType<AdManager>().ScreenChanged("Level: Free Flight");
        else
            FindObjectOfType<AdManager>().ScreenChanged("Level: " + Tutorial.LevelNumber);
        // On route index 1, a refuel message is shown one second after the start.
        if (routesManager.IdxCrtRoute == 1)
        {
            StartCoroutine(ShowRefuelMessage());
        }});
    }

    IEnumerator ShowRefuelMessage()
    {
        yield return new WaitForSeconds(1f);
        OnDisplayWarningMessage(AircraftSounds.WarnType.Refuel);
    }

    private void OnMainMenu()
    {
        StartCoroutine(ResetAircraftForNewRoute(false));
    }

    private void OnRestart()
    {
        if (routesManager.IdxCrtRoute != FlightRoutesManager.IdxFreeflightRoute)
        {
            // -1 keeps the current route index and only refreshes the briefing text.
            OpenRouteBriefingMenu(-1, true);
            Debug.Log("first");
        }
        else
        {
            OnStartFlight();
        }
    }

    private void OnLevelSelect()
    {
        OpenLevelSelectMenu(false);
    }

    /// <summary>
    /// Receive a gameobject sender and interpret it as level index, opening
    /// the briefing menu for it.
    /// </summary>
    private void OnLevelSelected(GameObject sender)
    {
        Tutorial.LevelNumber = sender.GetComponent<LevelButton>().IdxLevel;
        Debug.Log("set int=" + sender.GetComponent<LevelButton>().IdxLevel);
        PlayerPrefs.SetInt("LastLevelPlayed", sender.GetComponent<LevelButton>().IdxLevel);
        OpenRouteBriefingMenu(sender.GetComponent<LevelButton>().IdxLevel, true);
    }

    private void OnPauseMenu()
    {
        EnableDisableGame(false);
        EnableDisableAutoRotateAroundAircraft(true);
        GoToMenu(PauseMenu);
    }

    private void OnResume()
    {
        EnableDisableGame(true);
        EnableDisableAutoRotateAroundAircraft(false);
    }

    private void OnCamTrack()
    {
        EnableDisableCamTrackCheckpoints(!camTrackCheckpoints);
    }

    private void OnCheckpoint(bool collected)
    {
        int checkpointsLeft = routesManager.GetCheckpointsRemaining();
        MessageLabel.text = collected ? "Checkpoint Collected!" : "Checkpoint Missed!";
        // With more than three checkpoints left the message fades normally. Near the end a landing
        // hint is added and the long timer keeps it on screen.
        if (checkpointsLeft > 3)
        {
            messageTimer = TimeDisplayMessage;
        }
        else
        {
            if (checkpointsLeft > 1)
            {
                MessageLabel.text += string.Format("\nPrepare for landing, only {0} checkpoints left", checkpointsLeft);
            }
            else if (checkpointsLeft == 1)
            {
                MessageLabel.text += "\nPrepare for landing, only 1 checkpoint left";
            }
            else
            {
                MessageLabel.text += "\nLand on the runway and stop in the marked area";
            }
            messageTimer = TimeDisplayMessageLong;
        }
        //We switch target so override the auto behaviour
        EnableDisableCamTrackCheckpoints(camTrackCheckpoints);
    }

    private void OnCrashed()
    {
        EnableDisableAfterRouteOver(false, false);
    }
    private void OnContinue() //next lvl
    {
        // The next route is not checked against the route count here. The Continue button is
        // disabled on the last route.
        Tutorial.LevelNumber = routesManager.IdxCrtRoute + 1;
        OpenRouteBriefingMenu(routesManager.IdxCrtRoute + 1, true);
    }

    private void OnDisplayWarningMessage(AircraftSounds.WarnType warnType)
    {
        if (warnType == AircraftSounds.WarnType.PullUp)
        {
            WarningMessageLabel.text = "PULL UP!";
        }
        else if (warnType == AircraftSounds.WarnType.Warning)
        {
            WarningMessageLabel.text = "COLLISION WARNING!";
        }
        else if (warnType == AircraftSounds.WarnType.Stall)
        {
            WarningMessageLabel.text = "STALLING!";
        }
        else if (warnType == AircraftSounds.WarnType.SpecialCase)
        {
            WarningMessageLabel.text = "ALTITUDE WARNING";
        }
        else if (warnType == AircraftSounds.WarnType.Refuel)
        {
            WarningMessageLabel.text = "REFUELING FINISHED";
        }
        warningMessageTimer = 1.1f;
    }

    private void OnLanded(bool success)
    {
        MessageLabel.text = success ? "Mission Complete!" : "Crashed!";
        messageTimer = TimeDisplayMessage;
    }

    private void OnRouteEnded(FlightRoutesManager.Result result)
    {
        EnableDisableGame(false, true);
        //Enable the route menu with the new text
        GoToMenu(RouteSummaryMenu, true);

        //Save result
        if (result.IdxRoute != FlightRoutesManager.IdxFreeflightRoute)
        {
            string keyRoute = RouteKey + result.IdxRoute.ToString();
            // A missing key reads as 0, so any star count above 0 is saved on a first completion.
            int oldStarRes = PlayerPrefs.GetInt(keyRoute);
            int crtStarRes = result.GetNumStars();
            if (result.Crashed == null)
            {
                ThumbsUp.SetActive(true);
                // The end statement is looked up by route index. m_endMissionStatements needs an
                // entry for every route index.
                RouteSummaryLabel.text = string.IsNullOrEmpty(m_endMissionStatements[routesManager.IdxCrtRoute]) ? "Flight Route Completed Succesfully!" : m_endMissionStatements[routesManager.IdxCrtRoute];
				
                Star1.gameObject.SetActive(true);
                Star2.gameObject.SetActive(true);
                Star3.gameObject.SetActive(true);

                Star1.spriteName = crtStarRes < 1 ? LevelButton.StarEmpty : LevelButton.StarFull;
                Star2.spriteName = crtStarRes < 2 ? LevelButton.StarEmpty : LevelButton.StarFull;
                Star3.spriteName = crtStarRes < 3 ? LevelButton.StarEmpty : LevelButton.StarFull;

                if (crtStarRes > oldStarRes)
                {
                    PlayerPrefs.SetInt(keyRoute, crtStarRes);
                    if (levelButtons != null)
                    {
                        levelButtons[result.IdxRoute].SetStatus(crtStarRes);
                    }
                }

                int idxNextroute = result.IdxRoute + 1;
                // The next route is unlocked by creating its key with 0 stars. A key that already
                // exists keeps its higher rating.
                if (idxNextroute < routesManager.Routes.Length)
                {
                    keyRoute = RouteKey + idxNextroute.ToString();
                    if (!PlayerPrefs.HasKey(keyRoute))
                    {
                        PlayerPrefs.SetInt(keyRoute, 0);
                        if (levelButtons != null)
                        {
                            levelButtons[idxNextroute].SetStatus(0);
                        }
                    }
                    ContinueButton.isEnabled = true;
                }
                else
                {
                    RouteSummaryLabel.text += "\n\n[00FF00]Fight Training Completed!";
                    //Last route. disable next route button
                    ContinueButton.isEnabled = false;
                }
            }
        }
        // Crashed holds the crash reason. When it is set, stars are hidden and Continue is
        // disabled, also for free flight.
        if (result.Crashed != null)
        {
            //Will display a message about why did you crash and not display stars
            //not allow to continue but obviosly allow to try again.
            ThumbsUp.SetActive(false);
            RouteSummaryLabel.text = result.Crashed;
            Star1.gameObject.SetActive(false);
            Star2.gameObject.SetActive(false);
            Star3.gameObject.SetActive(false);
            ContinueButton.isEnabled = false;
        }

        MessageLabel.text = string.Empty;
    }

    private void OnOptions()
    {
        GoToMenu(OptionsMenu);
    }
    private void OnDeviceInfo()
    {
        GoToMenu(DeviceInfoMenu);
    }
    private void OnSoundVolumeChanged(float sliderVal)
    {
        AudioListener.volume = sliderVal;
        PlayerPrefs.SetFloat(SoundVolKey, sliderVal);
    }

    private void OnFrameRateLimitChecked(bool checkedVal)
    {
        // -1 means no frame rate target is set.
        Application.targetFrameRate = checkedVal ? 40 : -1;
        PlayerPrefs.SetInt(FrameRateLimitKey, checkedVal ? 1 : 0);
    }
    private void OnShadowsChecked(bool checkedVal)
    {
        MainLight.shadows = checkedVal ? LightShadows.Hard : LightShadows.None;
        PlayerPrefs.SetInt(ShadowsKey, checkedVal ? 1 : 0);
    }
    private void OnTerrainBumpmapChecked(bool checkedVal)
    {
        if (!dontLoadNewMaterials)
        {
            //Change terrain quality
            int terrQualLevel = PlayerPrefs.GetInt(TerrainQualityKey, NumTerrainQualityLevels);
            LoadAndSetNewMaterials(terrQualLevel, checkedVal);
        }
        PlayerPrefs.SetInt(TerrainBumpmapKey, checkedVal ? 1 : 0);
    }
    private void OnTerrainQualityChanged(float sliderVal)
    {
        // The slider value is mapped to an integer level. For example, 0.75 with 4 levels gives 3;
        // a value of 0 gives 0.
        int newQuality = Mathf.RoundToInt(sliderVal * NumTerrainQualityLevels);
        bool bump = PlayerPrefs.GetInt(TerrainBumpmapKey, 1) > 0;
        LoadAndSetNewMaterials(newQuality, bump);
        PlayerPrefs.SetInt(TerrainQualityKey, newQuality);
    }
    /// <summary>
    /// The material is tried as Name_N_Bump or Name_N_Diffuse, with N stepping down from numSplats
    /// to 1 until a resource is found. If none is found, the terrain keeps its current material.
    /// </summary>
    private void LoadAndSetNewMaterials(int numSplats, bool bump)
    {
        string suffix = string.Format("_{0}_{1}", numSplats,
            bump ? TerrainQualityData.BumpSuffix : TerrainQualityData.DiffuseSuffix);
        foreach (var terrainData in TerrainQualData)
        {
            string tempSuffix = suffix;
            // At the top of the loop tempSuffix still holds the number from the previous pass.
            // Level 0 is never tried, because the loop stops before loading it.
            for (int i = numSplats - 1; i >= 0; --i)
            {
                Material newMat = Resources.Load<Material>(terrainData.Name + tempSuffix);
                if (newMat != null)
                {
                    foreach (var terr in terrainData.Terrains)
                    {
                        terr.renderer.sharedMaterial = newMat;
                    }
                    break;
                }
                tempSuffix = string.Format("_{0}_{1}", i,
                    bump ? TerrainQualityData.BumpSuffix : TerrainQualityData.DiffuseSuffix);
            }
        }
    }
    #endregion UI Callbacks
}
