using UnityEngine;

/// <summary>
/// Rewarded ads: a fully watched ad gives the reward of CVS_UI and closes the ad panel.
/// </summary>
public class MN_Ads : MonoBehaviour
{
    private static MN_Ads instance;

    public static MN_Ads Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MN_Ads)) as MN_Ads;
                if (!instance)
                {
                    GameObject _object = new GameObject();
                    _object.name = "[MN_Ads]";

                    DontDestroyOnLoad(_object);

                    instance = _object.AddComponent(typeof(MN_Ads)) as MN_Ads;
                }
            }
            return instance;
        }
    }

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
