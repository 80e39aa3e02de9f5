/*
 * Drives a three-tab map-sharing panel backed by two parallel list arrays. mapList holds parsed
 * Map objects and mapInfoList holds server metadata, both read at the same tab and cell index.
 * Enabling the panel asks the server for all tabs, and MapLoad fills them from the reply. OnSearch
 * replaces them with one found map, and OnDownLoad fills the current tab from locally saved maps.
 * _mode tells the cell and play handlers which source is shown: 0 for server lists, 1 for a search
 * result and 2 for downloaded maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UnityEngine.UI;

using System.IO;
using DG.Tweening;

public class CVS_MapShare : MonoBehaviour
{
	public ScrollOptimization scroll;
	public int selectIdx;
    public InputField _inputField;
    public Transform _ScrollContent;
    public int _mode;
    public Text _title;
    public GameObject BTN_Delete;
    public Transform _active;
    /// <summary>
    /// The outer index is the tab (0 to 2). Awake seeds each list with one blank entry, and
    /// ListClear removes it before any load.
    /// </summary>
    public List<stMapInfo>[] mapInfoList = new List<stMapInfo>[3];
    public List<Map>[] mapList = new List<Map>[3];
    public Button BTN_Close;
    /// <summary>
    /// Two-step delete: 1 means the first tap was seen, and a second tap within four seconds
    /// deletes the file.
    /// </summary>
    int deleteCnt = 0;
    CanvasGroup _cg;
    /// <summary>
    /// The tab index is parsed from the tab button's name, so tab objects must be named 0, 1 or 2,
    /// or int.Parse throws.
    /// </summary>
    int selectTab = 0;
    public List<Map> GetMapList()
    {
        return mapList[selectTab];
    }

    public List<stMapInfo> GetMapInfoList()
    {
        return mapInfoList[selectTab];
    }

    public void OnClickTab(Transform trs)
    {
        // Switching tabs drops the preview and selection. In mode 0 all three tabs are already
        // loaded, so only the cells are rebuilt; in other modes the server lists are fetched
        // again.
        MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
        selectIdx = -1;
        selectTab = int.Parse(trs.name);
        _active.position = trs.position;
        print(mapList[selectTab].Count+ "---------asd");
        if (_mode == 0)
            scroll.MakeCell(mapList[selectTab].Count);
        else OnReLoad();
      
    }

    /// <summary>
    /// Empties all three tabs, including the blank seed entries from Awake.
    /// </summary>
    void ListClear()
    {
        for (int a =0; a < 3; a++)
        {
            mapList[a].Clear();
            mapInfoList[a].Clear();
        }
    }

    void OnBackBtn()
    {
        BTN_Close.onClick.Invoke();
    }
    private void OnDisable()
    {
        // This pairs with the subscription in OnEnable, so the back event closes this panel only
        // while it is active.
        MN_Layer.Instance.OnClickBack -= OnBackBtn;
    }
    // Use this for initialization
    void Awake()
    {
        _cg = GetComponent<CanvasGroup>();
        // Every tab list exists from Awake onward, so GetMapList and the other readers never see a
        // null list.
        for (int a = 0; a < 3; a++)
        {
            mapInfoList[a] = new List<stMapInfo>();
            mapInfoList[a].Add(new stMapInfo());
        }

        for (int a = 0; a < 3; a++)
        {
            mapList[a] = new List<Map>();
            mapList[a].Add(new Map());
        }
    }

    private void OnEnable()
    {
        // Each enable subscribes to the back event, sets the title, reloads from the server and
        // fades the panel in from alpha 0 over half a second.
        MN_Layer.Instance.OnClickBack += OnBackBtn;

        _title.text = MN_Data.Instance.GetLangText("hot_map");

        OnReLoad();
        _cg.alpha = 0;
       DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 1.0f, 0.5f);
    }

    public void OnClickReward()
    {

        // While a network request is in progress, the reward click is ignored.
        if (MN_Net.Instance._ing) return;
        if (selectIdx != -1)
        {
            MN_Layer.Instance.CVS_Rank.gameObject.SetActive(true);
            // The ranking view is opened for the selected map's _uuid and _memo.
            MN_Layer.Instance.CVS_Rank.RankPost(mapList[selectTab][selectIdx]._uuid, mapList[selectTab][selectIdx]._memo);
        }
        else MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_select_desc"));
    }

    public void OnClickDell()
    {
        if (MN_Net.Instance._ing) return;
        if (selectIdx != -1)
        {
            // The first tap shows a warning and arms the delete. The sequence's callback disarms
            // it four seconds later.
            if(deleteCnt ==0)
            {
                MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_remove_desc1"));
                deleteCnt = 1;
                Sequence seq = DOTween.Sequence();
                seq.InsertCallback(4.0f, () => deleteCnt =0);
            }
            else
            {
                deleteCnt = 0;
                // 파일 삭제
                string[] fileLists = System.IO.Directory.GetFiles(Application.persistentDataPath + "/CustomMap/");

                List<string> strFileLists = new List<string>();

                foreach (string file in fileLists)
                {
                    if (file.Substring(file.Length - 3).Contains("xml"))
                    {
                        strFileLists.Add(file);
                    }
                }

                // Deletes the file at the selected map's _url. OnDownLoad then rebuilds the
                // downloaded list, which also resets the selection.
                File.Delete(mapList[selectTab][selectIdx]._url);
                OnDownLoad();
            }
        }
    }



    public void OnReLoad()
    {
        // This returns before clearing anything while a request is in progress.
        if (MN_Net.Instance._ing) return;
        MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
       
        BTN_Delete.SetActive(false);
        _inputField.text = string.Empty;
        selectIdx = -1;
        scroll.CellRemoves();
        _mode = 0;
        // When _aya is false, no request is sent, but the selection, input and cells have still
        // been cleared.
        if (MN_Net.Instance._aya)
        { 
            StartCoroutine(MapLoad(
                MN_Net.Instance.POST("http://mapserver.example/api/df/map/favmap_v2.php", null)));
        }
    }

    public void OnDownLoad()
    {
        selectIdx = -1;
        MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
        deleteCnt = 0;
        // The delete button is shown only for downloaded maps; the reload and search paths hide
        // it.
        BTN_Delete.SetActive(true);
        _title.text = MN_Data.Instance.GetLangText("down_map");
        _mode = 2;

        // ListClear empties every tab, so after this only the current tab holds data, and that
        // data comes from DownMapLoad.
        ListClear();

        mapList[selectTab] = MN_Xml.Instance.DownMapLoad();

        print(mapList[selectTab].Count);
        scroll.MakeCell(mapList[selectTab].Count);

        _ScrollContent.localPosition = new Vector2(_ScrollContent.localPosition.x, _ScrollContent.localPosition.y +100);
    }


    public void OnSearch()
    {
        // An empty field sends nothing. Otherwise the typed text goes to the server as the "uuid"
        // form value.
        if(_inputField.text.Length !=0)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            form.Add("uuid", _inputField.text);
            if(MN_Net.Instance._aya)
            StartCoroutine(MapSearchLoad(
                MN_Net.Instance.POST("http://mapserver.example/api/df/map/search.php", form)));
        }
    }

    public void OnCloseBtn()
    {
        MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
        MN_Layer.Instance.CVS_MapSelect.Init();
        MN_Layer.Instance.CVS_MapSelect.BackKey(true);
    }

    /// <summary>
    /// MapLoad calls this after it fills each tab. It always builds cells for the current tab,
    /// whichever tab was just parsed.
    /// </summary>
    public void CellMapLoad()
    {
        _title.text = MN_Data.Instance.GetLangText("hot_map");
        scroll.MakeCell(mapInfoList[selectTab].Count);
        _ScrollContent.localPosition = new Vector2(_ScrollContent.localPosition.x, _ScrollContent.localPosition.y + 100);
    }
    public void OnClickPlay()
    {
        if (selectIdx == -1)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_select_desc"));
            return;
        }

        // The map-select panel is reactivated and its canvas hidden, touch input is unlocked, and
        // this panel gives way to the game UI.
        MN_Layer.Instance.CVS_MapSelect.PN_MapSelect.SetActive(true);
        MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(false);
        MN_Touch.Instance.HtouchInput.TouchLock = false;
    
        
        this.gameObject.SetActive(false);
        MN_Layer.Instance.CVS_UI.gameObject.SetActive(true);
        // Server and search maps (mode 0 or 1) are written to DownMap/Map_<mapId>.xml before play;
        // mode 2 maps are not saved again.
        if (_mode != 2)
            MN_Xml.Instance.SaveMapXml(mapList[selectTab][selectIdx].fieldList,mapList[selectTab][selectIdx].roadList , mapList[selectTab][selectIdx].enemyInfoList, mapList[selectTab][selectIdx]._memo, mapInfoList[selectTab][selectIdx].mapId, Application.persistentDataPath + string.Format("/DownMap/Map_{0}.xml", mapInfoList[selectTab][selectIdx].mapId),mapList[selectTab][selectIdx]._desc);
    }

    public void OnCellClick(GameObject cell, int idx)
    {
        // Clicking the already selected cell does nothing, so the preview is not reloaded.
        if (selectIdx == idx) return;
        selectIdx = idx;
        MN_Sound.Instance.PlayEffect("DM-CGS-21");
        // The selected map's enemies, road and description are copied into the game UI and data
        // singletons, and its field is drawn as the preview.
        MN_Layer.Instance.CVS_UI.enemyInfoList = mapList[selectTab][idx].enemyInfoList;
        MN_Data.Instance._wavePoints = mapList[selectTab][idx].roadList;

        MN_Layer.Instance.CVS_UI._mapDesc = mapList[selectTab][idx]._desc;
        MN_Layer.Instance.CVS_UI._mapIdx = -1;
        MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
        MN_Layer.Instance.CVS_MapSelect.LoadCustomField(mapList[selectTab][idx]);
    }

    public void OnCellMake(GameObject cell, int idx)
    {

        // Mode 2 maps come from local files and have no play count or author, so those labels are
        // blanked.
        if (_mode == 2)
        {
            Cell_MapShare _cell = cell.GetComponent<Cell_MapShare>();

            _cell.TXT_PlayCnt.text = string.Empty;
            _cell.LB_PlayCnt.text = string.Empty;

            _cell.TXT_MapId.text = mapList[selectTab][idx]._uuid.ToString();
             _cell.TXT_MapName.text = mapList[selectTab][idx]._memo + "";
            _cell.TXT_Nick.text = string.Empty;
            _cell.LB_Nick.text = string.Empty;
            List<Field> fieldSizeList =  mapList[selectTab][idx].fieldList;
            int tileCount = _cell.IMG_MiniTile.Count();
            for (int i = 0; i< fieldSizeList.Count; i++)
            {
                Field field = fieldSizeList[i];
                // Fields whose CfgFieldNo lies outside the minimap tiles are skipped; with 36
                // tiles, for example, -1 and 36 are skipped. TileNo 0 leaves the tile's colour
                // unchanged.
                if (field.CfgFieldNo < 0 || field.CfgFieldNo >= tileCount) continue;
                if (field.TileNo != 0)
                {
                    _cell.IMG_MiniTile[field.CfgFieldNo].color = MN_Res.Instance.GetTileColor(field.TileNo);
                }
            }


        }
        else
        {
            Cell_MapShare _cell = cell.GetComponent<Cell_MapShare>();

            _cell.TXT_MapId.text = mapInfoList[selectTab][idx].mapId.ToString();
            _cell.TXT_Nick.text = mapInfoList[selectTab][idx].nick;
            _cell.TXT_PlayCnt.text = mapInfoList[selectTab][idx].playCnt.ToString();
            _cell.TXT_MapName.text = mapInfoList[selectTab][idx].mapName + "";

            // The labels come from mapInfoList but the minimap comes from mapList at the same idx,
            // so both lists must grow together.
            List<Field> fieldSizeList =  mapList[selectTab][idx].fieldList;
            int tileCount = _cell.IMG_MiniTile.Count();
            for(int i = 0; i< fieldSizeList.Count; i++)
            {
                Field field = fieldSizeList[i];
                if (field.CfgFieldNo < 0 || field.CfgFieldNo >= tileCount) continue;
                if (field.TileNo != 0)
                {
                    _cell.IMG_MiniTile[field.CfgFieldNo].color = MN_Res.Instance.GetTileColor(field.TileNo);
                }
            }
        }
    }

    IEnumerator MapSearchLoad(WWW www)
    {
        yield return www;

        string strResult =    www.text;
        // The reply is JSON with an "rst" result code. A missing key or a non-numeric value throws
        // and ends the coroutine.
        object rst = ((Dictionary<string, object>)Json.Read(strResult))["rst"];
        int result = int.Parse(rst.ToString());
        // 실패
        if (result == 0)
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("serach_not"));

        else // 성공
        {
            // A found map replaces the lists; with none found the shown list stays.
            ListClear();
            // The raw reply is appended to MN_Layer's TXT_Test text.
            MN_Layer.Instance.TXT_Test.text +=   www.text;
            var json = (Dictionary<string, object>)Json.Read(www.text);

            foreach (KeyValuePair<string, object> item in json)
            {
                // Each top-level key containing "data" is treated as one map.
                if (item.Key.Contains("data"))
                {
                    stMapInfo _info = new stMapInfo();

                    var data = item.Value as Dictionary<string, object>;

                    foreach (KeyValuePair<string, object> _data in data)
                    {

                        // Keys are matched by substring, not equality, so a key such as "mapid"
                        // still sets mapId. nick is set only when its value is not null.
                        if (_data.Key.Contains("id")) _info.mapId = int.Parse(_data.Value.ToString());
                        if (_data.Key.Contains("pc")) _info.playCnt = int.Parse(_data.Value.ToString());
                        if (_data.Key.Contains("md")) _info.mapData = _data.Value.ToString();

                        if (_data.Key.Contains("nm")) _info.mapName = _data.Value.ToString();

                        if (_data.Key.Contains("nick") && _data.Value != null)
                        {
                            _info.nick = _data.Value.ToString();
                        }

                    }
                   MN_Layer.Instance.CVS_MapSelect.RemoveAllTile();
                    // The XML text from "md" is parsed into a Map and given the server id as
                    // _uuid, then both lists grow together so their indices match.
                    Map _map = MN_Xml.Instance.LoadStringToXml(_info.mapData);
                    _map._uuid = _info.mapId;
                    mapList[selectTab].Add(_map);
                    mapInfoList[selectTab].Add(_info);

                    _mode = 1;
                    // Only one cell is built, showing the first entry of the current tab. Mode 1
                    // makes OnClickPlay save that map before play.
                    scroll.MakeCell(1);
                    _ScrollContent.localPosition = new Vector2(_ScrollContent.localPosition.x, _ScrollContent.localPosition.y + 100);
                    BTN_Delete.SetActive(false);
                    _title.text = MN_Data.Instance.GetLangText("serach_result");
                }
            }
            }
        }
    
    IEnumerator MapLoad(WWW www)
    {
        yield return www;
        // All tabs are emptied before parsing, including the blank seed entries.
        ListClear();

        var json = (Dictionary<string, object>)Json.Read(www.text);
        foreach (KeyValuePair<string, object> item in json)
        {
            // 다운 map
            int idx = -1;
            // Top-level keys choose the tab: d_pc goes to 0, t_pc to 1 and na to 2. A value that
            // prints as System.Object[] is an array rather than a keyed object, so it is skipped
            // and that tab stays empty.
            if (item.Key.Contains("d_pc"))
            {
                if (item.Value.ToString().Contains("System.Object[]")) continue;
                idx = 0;
            }

            else if (item.Key.Contains("t_pc"))
            {
                if (item.Value.ToString().Contains("System.Object[]")) continue;
                idx = 1;
            }

            else if (item.Key.Contains("na"))
            {
                if (item.Value.ToString().Contains("System.Object[]")) continue;
                idx = 2;
            }
            // Any other key (a result code, say) is no list.
            if (idx == -1) continue;
            {
                var data = item.Value as Dictionary<string, object>;

                // Each entry in the tab's object is one map's field set, read with the same
                // substring matching as a search result.
                foreach (KeyValuePair<string, object> _data in data)
                {
                    stMapInfo _info = new stMapInfo();

                    var _map = _data.Value as Dictionary<string, object>;

                    foreach (KeyValuePair<string, object> __map in _map)
                    {

                        if (__map.Key.Contains("id")) _info.mapId = int.Parse(__map.Value.ToString());
                        if (__map.Key.Contains("pc")) _info.playCnt = int.Parse(__map.Value.ToString());
                        if (__map.Key.Contains("md")) _info.mapData = __map.Value.ToString();

                        if (__map.Key.Contains("nm")) _info.mapName = __map.Value.ToString();

                        if (__map.Key.Contains("nick") && __map.Value != null)
                        {
                            _info.nick = __map.Value.ToString();
                        }

                    }

                    Map _map1 = MN_Xml.Instance.LoadStringToXml(_info.mapData);
                    _map1._uuid = _info.mapId;
                    mapList[idx].Add(_map1);
                    mapInfoList[idx].Add(_info);
                }
                // This runs once for each tab that was filled, so the cells are rebuilt after
                // every tab.
                CellMapLoad();
            }
        }
    }
   

}
