/*
 * Drives one row of the enemy editor list. SetCell fills in the stage number, gold, HP and boss
 * toggle from an EnemyInfo. The edit callbacks write changes back into the Presenter's
 * enemyInfoList, reached through MN_Layer, and each number's text is tinted by how many digits it
 * has.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell_Tile : MonoBehaviour
{


    public Image IMG_ThumTile;
    public Text TXT_Desc;
    public Text TXT_RoadCnt;

    public GameObject GO_Check;
    public GameObject GO_Map;
    public GameObject GO_EnemyInfo;

    public InputField _input_Hp;
    public InputField _input_Gold;
    public Toggle _toggle_Boss;
    public Text TXT_StageNo;

    /// <summary>
    /// Index into enemyInfoList, taken from the EnemyInfo in SetCell; edits write through it, not
    /// through the displayed row index.
    /// </summary>
    int _no; // 배열인덱스

    /// <summary>
    /// Picks a colour by digit count, and white outside 4 to 9; for example "12345" has length 5
    /// and gets light blue (0, 0.7, 1).
    /// </summary>
    Color TextColor(int length)
    {
        Color cor = Color.white; //기본

        switch (length)
        {
            case 4: cor = new Color(0.0f, 1.0f, 0.0f, 1.0f); break; //녹색
            case 5: cor = new Color(0.0f, 0.7f, 1.0f, 1.0f); break; //하늘
            case 6: cor = new Color(0.0f, 0.0f, 1.0f, 1.0f); break; //파랑
            case 7: cor = new Color(1.0f, 1.0f, 0.0f, 1.0f); break; //노랑
            case 8: cor = new Color(1.0f, 0.8f, 0.0f, 1.0f); break; //주황
            case 9: cor = new Color(1.0f, 0.0f, 0.0f, 1.0f); break; //빨강
        }

        return cor;

    }

    public void GoldEdit(string str)
    {
        // Empty text is ignored, so the stored gold keeps its value; int.Parse throws on text that
        // is not an integer or is outside the int range.
        if (str.Length == 0) return;
        MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList[_no]._gold = int.Parse(str);
        _input_Gold.textComponent.color = TextColor(str.Length);
    }


    public void HpEdit(string str)
    {
        if(str.Length == 0) return;
        MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList[_no]._hp = int.Parse(str);
        _input_Hp.textComponent.color = TextColor(str.Length);
    }

    public void BossEdit(bool boss)
    {
        MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList[_no]._isBoss = boss;
    }

    public void SetCell(int idx, EnemyInfo enemyInfo)
    {
        GO_EnemyInfo.SetActive(true);
        GO_Map.SetActive(false);

        _no = enemyInfo._no;

        // The displayed number is one-based: idx 0 shows "1".
        TXT_StageNo.text = string.Format("{0}", idx + 1); //타일의 번호
        _input_Gold.text = enemyInfo._gold.ToString();
        _input_Hp.text = enemyInfo._hp.ToString();
        _toggle_Boss.isOn = enemyInfo._isBoss;

        _input_Gold.textComponent.color = TextColor(_input_Gold.text.Length);
        _input_Hp.textComponent.color = TextColor(_input_Hp.text.Length);

    }

}
