// Stand-in for the AdMob plugin (AdmobAd, AdmobAdAgent): no ad network exists here, so interstitial
// load requests are only counted and no ad ever arrives.
using System;

public class AdmobAd
{
    static AdmobAd mInstance;

    /// <summary>How many interstitials have been requested.</summary>
    public int LoadRequests { get; private set; }

    public static AdmobAd Instance()
    {
        if (mInstance == null) mInstance = new AdmobAd();
        return mInstance;
    }

    public void LoadInterstitialAd(bool isHidden)
    {
        LoadRequests++;
    }
}

public static class AdmobAdAgent
{
    public static event Action OnReceiveAdInterstitial;
    public static event Action<string> OnFailedToReceiveAdInterstitial;
    public static event Action OnDismissScreenInterstitial;
}
