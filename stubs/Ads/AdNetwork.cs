// Stand-in for the ad network: a rewarded ad is always watched to the end.
using System;

public static class AdNetwork
{
    // Nothing to set up: there is no ad service here.
    public static void Initialize()
    {
    }

    public static void ShowRewarded(Action<bool> onFinished)
    {
        onFinished(true);
    }
}
