/*
 * Shows the ranking for one map. RankPost resets the panel and posts the user and map numbers; the
 * Rank coroutine parses the JSON reply, fills the user's own row, turns the entries into _rankList
 * and asks scrollOpti for that many cells, which OnMakeCell fills by index. OnEnable and OnDisable
 * pair the back-key handler, and disabling clears the list and cells so the next opening starts
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CVS_Rank : MonoBehaviour 
{
    public Text TXT_Title;
    public GameObject TXT_RankDesc;
    public ScrollOptimization scrollOpti;
    public Cell_Rank _myRank;
    public GameObject TXT_Desc;

    private int _uuid;
    public List<stRankInfo> _rankList = new List<stRankInfo>();


    public Button BTN_Close;

    public void OnCLickCloseBtn()
    {
        // 맵선택 팝업이 켜져있다면,
        if (MN_Layer.Instance.CVS_MapSelect.PN_MapSelect.activeSelf)
            MN_Layer.Instance.CVS_MapSelect.BackKey(true);

        gameObject.SetActive(false);
    }

    void OnBackBtn() {
        BTN_Close.onClick.Invoke();
    }

    void OnDisable() {
        TXT_RankDesc.SetActive(false);
        _rankList.Clear();
        scrollOpti.CellRemoves();
        MN_Layer.Instance.OnClickBack -= OnBackBtn;
    }

    void OnEnable() {
        MN_Layer.Instance.OnClickBack += OnBackBtn;
    }

    public void OnMakeCell(GameObject cell, int idx)
    {
        Cell_Rank __cell = cell.GetComponent<Cell_Rank>();
        stRankInfo __info = _rankList[idx];

        __cell.TXT_Nick.text = __info.nick;
        __cell.TXT_Rank.text = string.Format("{0}{1}", __info.rank, MN_Data.Instance.GetLangText("st"));

        // Map 3 scores are shown as plain numbers; every other map's score is treated as seconds
        // and shown as a time.
        if (_uuid == 3) // 오버킬 모드
            __cell.TXT_Score.text = __info.score.ToString(); 
        else
            __cell.TXT_Score.text = Util.GetReplaceSecondsToTime(__info.score, eTimeRegular.KOR_HMS); 
    }

    public void RankPost(int uuid, string mapName="")
    {
        // The description is shown only for map numbers other than -1 that are below _baseMapCnt;
        // it is hidden again only in OnDisable.
        if (uuid != -1)
        {
            if (uuid < MN_Data.Instance._baseMapCnt)
                TXT_RankDesc.SetActive(true);
        }

        TXT_Desc.SetActive(false);

        _uuid = uuid;
        _myRank.gameObject.SetActive(false);

        TXT_Title.text = string.Format(MN_Data.Instance.GetLangText("map_rank_title"), mapName);

        Dictionary<string, string> __postDic = new Dictionary<string, string>();
        __postDic.Add("uno", MN_Data.Instance._userNo.ToString());   // 유저 고유번호
        __postDic.Add("uuid", uuid.ToString());   // 맵 고유번호

        // Without _aya no request is made, so the list and own row stay hidden.
        if(MN_Net.Instance._aya) {
            StartCoroutine(Rank(MN_Net.Instance.POST("http://api.example/api/df/map/getrank.php", __postDic)));
        }

    }

    IEnumerator Rank(WWW www)
    {
        yield return www;

        var __json = (Dictionary<string, object>)Json.Read(www.text);

        object __rank = __json["rank"];
        // "ur_rank" and "ur_score" must be present and integer-valued; a rank of 0 leaves the own
        // row hidden.
        int __urRank = int.Parse(__json["ur_rank"].ToString());
        int __urScore = int.Parse(__json["ur_score"].ToString());

        // 맵별 랭킹에 등록 되 있다면,
        if (__urRank != 0)
        {
            _myRank.gameObject.SetActive(true);
            _myRank.TXT_Nick.text = MN_Data.Instance._userNick;
            _myRank.TXT_Rank.text = string.Format("{0}{1}", __urRank, MN_Data.Instance.GetLangText("st"));

            if (_uuid == 3) // 오버킬 모드
                _myRank.TXT_Score.text = __urScore.ToString(); 
            else
                _myRank.TXT_Score.text = Util.GetReplaceSecondsToTime(__urScore, eTimeRegular.KOR_HMS); 
        }

        // When "rank" is an array its text is System.Object[], and then TXT_Desc is shown and no
        // cells are made; otherwise it is read as a keyed object whose values are entries.
        if (!__rank.ToString().Contains("System.Object[]"))
        {
            Dictionary<string, object> __dic = __rank as Dictionary<string, object>;

            if (__dic.Count > 0)
            {
                foreach (var item in __dic)
                {
                    Dictionary<string, object> __itemDic = item.Value as Dictionary<string, object>;

                    stRankInfo __info = new stRankInfo();

                    foreach (var item2 in __itemDic)
                    {
                        print(item2.Key);

                        // Keys are matched by substring, so any key containing "no", "nm" or "scr"
                        // sets the rank, nick or score, and a key matching two of them sets both.
                        if (item2.Key.Contains("no"))
                            __info.rank = int.Parse(item2.Value.ToString());
                        if (item2.Key.Contains("nm"))
                            __info.nick = item2.Value.ToString();
                        if (item2.Key.Contains("scr"))
                            __info.score = int.Parse(item2.Value.ToString());
                    }

                    _rankList.Add(__info);
                }

                scrollOpti.MakeCell(_rankList.Count);
            }
        }
        else
        {
            TXT_Desc.SetActive(true);
        }
    }
}
