// Stand-in for Google Mobile Ads' reward: what a watched rewarded video pays out.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
    }
}
