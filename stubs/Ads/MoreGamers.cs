// Stand-in for the MoreGamers in-house ads SDK (MoreGamers, MG.*): there is no ad server here, so a
// banner request answers OnBannerFailedToLoad; only DeliverBanner, which a test calls, brings a banner.
using System;
using UnityEngine;

namespace MG.Enums
{
    public enum BannerSize { NORMAL, Standard }
}

namespace MG.Events
{
    public class EventBannerArgs : EventArgs
    {
        public string ClickURL;
        public Texture2D Image;
    }
}

namespace MG.Utils
{
    public class Singleton<T> where T : class, new()
    {
        static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null) mInstance = new T();
                return mInstance;
            }
        }
    }
}

public class MoreGamers
{
    public static event EventHandler<MG.Events.EventBannerArgs> OnBannerReceived;
    public static event EventHandler<EventArgs> OnBannerFailedToLoad;

    /// <summary>Asks for a banner; with no ad server the request fails.</summary>
    public void banner(MG.Enums.BannerSize size)
    {
        if (OnBannerFailedToLoad != null) OnBannerFailedToLoad(this, EventArgs.Empty);
    }

    /// <summary>Delivers one banner, as the ad server would (for tests).</summary>
    public void DeliverBanner(Texture2D image, string clickURL)
    {
        if (OnBannerReceived != null) OnBannerReceived(this, new MG.Events.EventBannerArgs { Image = image, ClickURL = clickURL });
    }
}
