using UnityEngine;

/// <summary>
/// The rewarded-ad panel; its content is hidden while an ad plays.
/// </summary>
public class PN_Ads : MonoBehaviour
{
    public GameObject _content;
}
