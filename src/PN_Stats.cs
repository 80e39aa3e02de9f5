using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stats panel of the selected dragon: damage, range, stars, upgrade level and upgrade price.
/// </summary>
public class PN_Stats : MonoBehaviour
{
    public Text TXT_Damage;
    public Text TXT_Range;
    public Text TXT_Level;
    public Text TXT_Price;
    public Image[] IMG_Star;

    public void SetInfo(Dragon dragon)
    {
        int level = MN_Data.Instance.DragonUpgradeData[(int)dragon._type];

        // Same rule as the dragon's own damage, so a new upgrade level shows at once.
        int ad = dragon._ad_ > 0 ? dragon._ad_ : dragon._ad;
        ad += (int)(ad * 0.05f) * level;
        if (dragon._totemAd > 0)
            ad = (int)(ad * dragon._totemAd);

        TXT_Damage.text = ad.ToString();
        TXT_Range.text = dragon._range.ToString();
        TXT_Level.text = level.ToString();
        TXT_Price.text = (25 + level * 3).ToString();

        for (int i = 0; i < IMG_Star.Length; i++)
            IMG_Star[i].gameObject.SetActive(i < dragon._star);
    }
}
