using UnityEngine;

/// <summary>
/// Rewarded ads: a fully watched ad gives the reward of CVS_UI and closes the ad panel.
/// </summary>
public class MN_Ads : Singleton<MN_Ads>
{
    public void Init()
    {
        AdNetwork.Initialize();
    }

    public void ShowRewardAds()
    {
        CVS_UI ui = MN_Layer.Instance.CVS_UI;
        // The panel's content stays hidden while the ad plays, which also blocks the back key.
        GameObject content = ui._PN_Ads.GetComponent<PN_Ads>()._content;
        content.SetActive(false);
        AdNetwork.ShowRewarded(watched =>
        {
            content.SetActive(true);
            if (watched)
            {
                ui.Reward();
                ui._PN_Ads.SetActive(false);
            }
        });
    }
}
