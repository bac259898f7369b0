/*
 * Runs the game's ads, its store links and its analytics events. Awake picks the store link for
 * the platform, hides the web interstitial and checks reachability. If the device is online, it
 * also subscribes to the banner and interstitial events. ShowAd stores the caller's callback and
 * shows the web interstitial. That callback runs when the web interstitial closes or when the
 * interstitial dismiss event fires, and each path then requests a new ad. Analytics methods send
 * category, action and label hits through m_gua, which is only set in Start, so they need Start to
 * have run first.
 */
using UnityEngine;




public class AdManager : MonoBehaviour
{
    public int afterFirstTime;
    public int numberOfPlaysToShowAd;
    public GoogleUniversalAnalytics m_gua;
    /// <summary>
    /// Serialized choice of store. ChangeLinkToPlatform maps it to m_currentLink, which the More
    /// Games buttons open.
    /// </summary>
    [SerializeField] private Platform m_platform = Platform.Android;
    public delegate void SimpleCallBack();

    private int currentNumberOfPlays;
    /// <summary>
    /// Holds the callback from the latest ShowAd call. Each call overwrites it, and
    /// HandleOnDismissScreenInterstitial invokes it.
    /// </summary>
    private AdManager.SimpleCallBack callbackMethod;
    private bool recievedAd;
    /// <summary>
    /// Set once in Awake from the reachability at that moment. LoadInterstitialAd requests nothing
    /// while it is false.
    /// </summary>
    private bool isConnectedToInternet;
    private bool firstTimeInit = true;
    private string googlePlayLink = "https://play.google.com/store/apps/developer?id=Sample.Publisher";
    private string amazonLink = "amzn://apps/android?s=Sample%20Publisher";
    private string iosLink = "https://itunes.apple.com/us/artist/sample-publisher/id000000000";
    private string windowsLink = "http://www.windowsphone.com/en-GB/store/publishers?publisherId=Sample%20Publisher";
    private string mobileWebLink = "http://www.arcade-hub.example/?utm_source=&utm_medium=unity-game&utm_campaign=C130FlightSimTraining";
    private string m_currentLink;
    private InterstitialWeb m_webInter;
    private string m_urlToOpen;

    /// <summary>
    /// These strings are used as event categories in the analytics hits below.
    /// </summary>
    public struct EventType
    {
        public static string InternalAd = "Internal Advertisement";
        public static string ExternalAd = "External Advertisement";
        public static string MoreGames = "More Games";
        public static string WebLink = "Web mobile";
    }
	public struct ActionType
	{
		public static string AdClicked = "AdClicked";
		public static string AdShown = "AdShown";
		public static string ButtonClicked = "ButtonClicked";
	}
    public enum Platform
    {
        Android,
        Amazon,
        Windows,
        iOS
    }
		
	void Awake ()
	{
        var dataPathUri = new System.Uri(Application.dataPath);
        // utm_source is filled with the host part of Application.dataPath, so a build served from
        // a web page reports that page's host.
        mobileWebLink = "http://www.arcade-hub.example/?utm_source=" + dataPathUri.Host + "&utm_medium=unity-game&utm_campaign=C130FlightSimTraining";
        // Find the web interstitial object
        m_webInter = FindObjectOfType<InterstitialWeb>();
        // An InterstitialWeb must exist in the scene, because the result of FindObjectOfType is
        // used without a null check.
        m_webInter.HideInterstitial();
        
        // change the link to open based on the platform
        ChangeLinkToPlatform();
        
        // check if the device is connected to internet
        isConnectedToInternet = (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
        Debug.Log(Application.internetReachability);
		// Keeps this object across scene loads, so the subscriptions stay in place and
		// OnLevelWasLoaded runs on each later load.
		DontDestroyOnLoad (this);

        // The subscriptions are made only if the device is online when Awake runs. When offline,
        // no ad events are handled at all.
        if (isConnectedToInternet && firstTimeInit){
            Debug.Log("Awoken");
            MoreGamers.OnBannerReceived += HandleOnIASAdReceived;

            // load interstitial
            AdmobAd.Instance().LoadInterstitialAd(true);

            // if first time call back methods are loaded, no need to call more than once
            AdmobAdAgent.OnFailedToReceiveAdInterstitial += HandleOnFailedToReceiveAdInterstitial;
            AdmobAdAgent.OnReceiveAdInterstitial += HandleOnReceiveAdInterstitial;
            AdmobAdAgent.OnDismissScreenInterstitial += HandleOnDismissScreenInterstitial;
            firstTimeInit = false;
        }
	}
    // change the link to open based on the platform
    private void ChangeLinkToPlatform()
    {
        switch (m_platform)
        {
            case Platform.Android:
                m_currentLink = googlePlayLink;
                break;
            case Platform.Amazon:
                m_currentLink = amazonLink;
                break;
            case Platform.iOS:
                m_currentLink = iosLink;
                break;
            case Platform.Windows:
                m_currentLink = windowsLink;
                break;
        }
    }
    private void Start()
    {
        // Start runs after Awake, so when online this is a second load request on top of the one
        // made in Awake.
        LoadInterstitialAd();
        m_gua = Analytics.gua;
    }
    public void ShowAd(AdManager.SimpleCallBack callback = null)
    {
        Debug.Log("ShowAd called in Ad Manager");
        currentNumberOfPlays++;
        callbackMethod = callback;
        // The web interstitial's completion action calls the same callback stored in
        // callbackMethod, then requests the next ad.
        m_webInter.ShowInterstitial(() =>
            {
                // what to do after web interstitial has failed
                if (callback != null)
                {
                    callback();
                }
                LoadInterstitialAd();
            });
    }
    // load interstitial ads
    public void LoadInterstitialAd()
    {
        if (isConnectedToInternet)
        {
            AdmobAd.Instance().LoadInterstitialAd(true);
            // The banner request throws if the MoreGamers singleton is unavailable. The exception
            // is caught and logged, so the interstitial request above still stands.
            try
            {
                MG.Utils.Singleton<MoreGamers>.Instance.banner(MG.Enums.BannerSize.Standard);
            }
            catch (System.Exception)
            {
                Debug.Log("No IAS found. In-game area");
            }
        }
    }
    
    #region More_Games
    private void HandleOnIASAdReceived(object sender, MG.Events.EventBannerArgs e)
    {
        IASShown("Level: " + Tutorial.LevelNumber);
        // An object tagged "IHAD" must exist, and each UITexture under it needs an AdOpener.
        // Passing true also includes inactive children.
        GameObject hookForAds = GameObject.FindGameObjectWithTag("IHAD");
        UITexture[] textures = hookForAds.GetComponentsInChildren<UITexture>(true);
        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].mainTexture = e.Image;
            textures[i].GetComponent<AdOpener>().ParseURL(e.ClickURL);
        }
    }
    
     private void OnIASClick()
    {
        Application.OpenURL(m_urlToOpen);
    }
    #endregion
    #region Admob_ad
    private void OnLevelWasLoaded(int level)
    {
        LoadInterstitialAd();
    }
    private void HandleOnDismissScreenInterstitial()
    {
        Debug.Log("Dismissed Interstitial");
        if (callbackMethod != null)
        {
            callbackMethod();
        }
        LoadInterstitialAd();
    }
    private void HandleOnReceiveAdInterstitial()
    {
        Debug.Log("Recieved Ad");
        recievedAd = true;
    }
    private void HandleOnFailedToReceiveAdInterstitial(string err)
    {
        Debug.Log("Failed to recieve ad with error:" + err);
        // A failure immediately triggers another load request, so loading is retried until an ad
        // arrives.
        AdmobAd.Instance().LoadInterstitialAd(true);
        recievedAd = false;
    }
    private void HandleOnLeaveApplicationInterstitial()
    {
        // Level number 99 is reported as "Free Flight"; any other level is reported by its number.
        if (Tutorial.LevelNumber == 99)
        {
            InterstitialClicked("Level: Free Flight");
        }
        else
        {
            InterstitialClicked("Level: " + Tutorial.LevelNumber);
        }
    }
    #endregion
    #region Analytics

    public void IASShown()
    {
        // Every hit passes -1 as the event value. The label is "Screen: " followed by the scene
        // name or the screen that was given.
        m_gua.sendEventHit(AdManager.EventType.InternalAd, "AdShown", "Screen: " + Application.loadedLevelName, -1);
    }
    public void IASShown(string screen)
    {
        m_gua.sendEventHit(AdManager.EventType.InternalAd, "AdShown", "Screen: " + screen, -1);
    }
    public void IASClicked(string link)
    {
        // For example, link "x" in scene "Menu" gives the label "Screen: Menu | Game: x".
        m_gua.sendEventHit(AdManager.EventType.InternalAd, "AdClicked", "Screen: " + Application.loadedLevelName + " | Game: " + link, -1);
    }
    public void IASClicked(string link, string screen)
    {
        m_gua.sendEventHit(AdManager.EventType.InternalAd, "AdClicked", "Screen: " + screen + " | Game: " + link, -1);
    }
    public void InterstitialShown()
    {
        m_gua.sendEventHit(AdManager.EventType.ExternalAd, "AdShown", "Screen: " + Application.loadedLevelName, -1);
    }
    public void InterstitialShown(string screen)
    {
        m_gua.sendEventHit(AdManager.EventType.ExternalAd, "AdShown", "Screen: " + screen, -1);
    }
    public void InterstitialClicked()
    {
        m_gua.sendEventHit(AdManager.EventType.ExternalAd, "AdClicked", "Screen: " + Application.loadedLevelName, -1);
    }
    public void InterstitialClicked(string screen)
    {
        m_gua.sendEventHit(AdManager.EventType.ExternalAd, "AdClicked", "Screen: " + screen, -1);
    }
    public void MoreGamesBtnClicked()
    {
        // The link is opened before the hit is sent. m_currentLink is set in Awake, based on
        // m_platform.
        Application.OpenURL(m_currentLink);
        m_gua.sendEventHit(AdManager.EventType.MoreGames, "ButtonClicked", "Screen: " + Application.loadedLevelName, -1);
    }
    public void MoreGamesBtnClicked(string screen)
    {
        Application.OpenURL(m_currentLink);
        m_gua.sendEventHit(AdManager.EventType.MoreGames, "ButtonClicked", "Screen: " + screen, -1);
    }
    /// <summary>
    /// Used to open a web Link for mobile games. This link will open the device's web browser
    /// </summary>
    public void MoreMobileGamesBtnClicked()
    {
        // Unlike the More Games buttons, this opens the web link built in Awake and does not use
        // the platform store link.
        Application.OpenURL(mobileWebLink);
        m_gua.sendEventHit(AdManager.EventType.WebLink, "ButtonClicked", "Screen: " + Application.loadedLevelName, -1);
    }
    public void ScreenChanged(string screen)
    {
        m_gua.sendAppScreenHit(screen);
    }
    #endregion
}
