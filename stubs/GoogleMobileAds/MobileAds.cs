// Stand-in for the Google Mobile Ads SDK entry: no ad network here; initialising only logs.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds: initialized " + appId);
        }
    }
}
