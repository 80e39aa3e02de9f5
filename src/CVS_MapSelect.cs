/*
 * Drives the map-selection screen. Start caches the ground tiles under DragonGrounds and calls
 * Init, which reloads the map list from XML, rebuilds the scroll cells and selects the first one.
 * Selecting a cell (OnClickCell) clears the board, copies that map's fields onto the cached tiles
 * and raises them with staggered tweens, and it swaps between the base-map and custom-map button
 * groups. The buttons then hand off to play, the editor, the share screen or the leaderboard, or
 * upload or delete a custom map after a two-tap confirmation timed by DOTween. selectCellIdx is
 * the shared state: -1 means nothing is selected, and indices below _baseMapCnt are the built-in
 * maps, which cannot be edited, uploaded or deleted.
 */
using obsavia;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;

public class CVS_MapSelect : MonoBehaviour {
    public GameObject PN_MapSelect;
    public ScrollOptimization ScrollOpti;
    /// <summary>
    /// Start fills this from the children of DragonGrounds in sibling order, so TileList[n] and
    /// TileMeshList[n] are the same tile, and map fields address them by CfgFieldNo.
    /// </summary>
    public Transform[] TileList;
    public MeshRenderer[] TileMeshList;
    public Cell_Minimap CS_CellMiniMap;
    public CanvasGroup PN_BtnGroup;
    public CanvasGroup PN_BaseBtnGroup;
    public Text TXT_BaseDesc;
    public GameObject PN_Exit;

    /// <summary>
    /// These are two-tap confirmation counters for Remove and Upload: 0 means idle and 1 means the
    /// warning toast was shown within the last four seconds; Upload also uses 3 to ignore further
    /// taps until Init sets it back to 0.
    /// </summary>
    int deleteCnt;
    int uploadCnt;
    /// <summary>
    /// Counts Love calls while the canvas is enabled; OnDisable resets it.
    /// </summary>
    int loveCnt;
    public GameObject _love;

    public void OnClickAchive()
    {

    }

    public void OnClickExit()
    {
        Application.Quit();
    }

    public void Love()
    {
        loveCnt++;
        // The 26th call is the first one with loveCnt above 25.
        if (loveCnt > 25)
        {
            _love.SetActive(true);
        }
    }

    void OnBackBtn()
    {
        PN_Exit.SetActive(!PN_Exit.activeSelf);
    }

    public void BackKey(bool plus)
    {
        // Adds OnBackBtn to the shared back event or removes it from that event. Each add must be
        // paired with a remove, because a second add would make one back press toggle the exit
        // panel twice and leave it unchanged.
        if (plus)
            MN_Layer.Instance.OnClickBack += OnBackBtn;
        else
            MN_Layer.Instance.OnClickBack -= OnBackBtn;
    }

    /// <summary>
    /// init is false until Start has subscribed. The first OnEnable runs before Start, so this flag
    /// keeps that first enable from subscribing a second time.
    /// </summary>
    bool init;
    void OnEnable()
    {
        if (init)
            BackKey(true);
    }
    void OnDisable()
    {
        BackKey(false);
        loveCnt = 0;
        _love.SetActive(false);
    }

    public void ShowAdsTest()
    {
    }

    public void OnClickMapShare()
    {
        // The share screen can only be opened while _aya is true; otherwise a server_3 toast is
        // shown.
        if (!MN_Net.Instance._aya)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("server_3"));
            return;
        }

        // The back handler is detached and the map-select state is cleared (no map index, reset
        // data, no tiles) before the share canvas is shown.
        BackKey(false);
        PN_BtnGroup.alpha = 0;
        PN_BaseBtnGroup.alpha = 0;
        MN_Layer.Instance.CVS_UI._mapIdx = -1;
        MN_Data.Instance.ResetData();
        MN_Layer.Instance.CVS_MapShare.gameObject.SetActive(true);
        PN_MapSelect.SetActive(false);
        RemoveAllTile();
    }

    public int selectCellIdx = -1;
    void Start()
    {
        MN_Ads.Instance.Init();

        // Subscribes once here; init then lets later OnEnable calls subscribe again.
        BackKey(true);
        init = true;

        OutlineOff();

        //타일을 하이어라키에 저장
        int cnt = MN_Layer.Instance.DragonGrounds.childCount;
        // Caches every tile and its renderer once, so later loads reuse the same objects instead
        // of creating new ones.
        TileList = new Transform[cnt];
        TileMeshList = new MeshRenderer[cnt];
        for (int i = 0; i < cnt; i++)
        {
            Transform child = MN_Layer.Instance.DragonGrounds.GetChild(i);
            TileList[i] = child;
            TileMeshList[i] = child.GetComponent<MeshRenderer>();
        }

        // The field configuration is read before Init, which loads and shows the first map.
        MN_Xml.Instance.CfgFieldRead();
        Init();
    }

    public void OnShowLeaderBoard()
    {
        if (!MN_Net.Instance._aya)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("server_3"));
            return;
        }

        // Does nothing without a selection. A uuid of -1 marks a map that exists only locally, so
        // instead of opening the ranking the code shows a map_upload_desc2 toast.
        if (selectCellIdx != -1)
        {
            if (MN_Data.Instance.mapList[selectCellIdx]._uuid != -1)
            {
                BackKey(false);
                MN_Layer.Instance.CVS_Rank.gameObject.SetActive(true);
                MN_Layer.Instance.CVS_Rank.RankPost(MN_Data.Instance.mapList[selectCellIdx]._uuid, MN_Data.Instance.mapList[selectCellIdx]._memo);
            }
            else
            {
                MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_upload_desc2"));
            }
        }
    }

    void OutlineOff()
    {
        MN_Layer.Instance.CVS_MapEditor.OutLineActive(false);
    }
    /// <summary>
    /// Returns the screen to its starting state and reselects the first map: buttons hidden, road
    /// numbers pooled, touch locked, selection cleared and board emptied, then maps reloaded from
    /// XML and cells rebuilt for mapList.Count. selectCellIdx is set to -1 before OnClickCell so
    /// that cell 0 counts as a new selection; cellList must have an entry at index 0, so the map
    /// list must not be empty.
    /// </summary>
    public void Init()
    {
        uploadCnt = 0;
        PN_BtnGroup.alpha = 0;
        PN_BaseBtnGroup.alpha = 0;
        TXT_BaseDesc.text = string.Empty;
        ResetRoadNumber();
        MN_Touch.Instance.HtouchInput.TouchLock = true;
        selectCellIdx = -1;

        RemoveAllTile();

        //맵구성 읽기
        MN_Xml.Instance.BaseLoadXml();

        ScrollOpti.MakeCell(MN_Data.Instance.mapList.Count);

        OnClickCell(ScrollOpti.cellList[0], 0);
    }

    public void ResetRoadNumber()
    {
        // Each road-number label goes back to the pool under "CVS_RoadNumber" before the
        // presenter's list is cleared, so LoadCustomRoad can pop the labels again.
        foreach (CVS_RoadNumber number in MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList)
        {
            Singleton<MN_ObjectPool>.Instance.PushToPool("CVS_RoadNumber", number.gameObject);
        }
        MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Clear();
    }
    
    public void Play()
    {
        // This needs a selected map. It unlocks touch and swaps this canvas for the game UI, whose
        // _mapIdx, _mapDesc and enemyInfoList OnClickCell has already set.
        if (selectCellIdx != -1)
        {
            MN_Touch.Instance.HtouchInput.TouchLock = false;
            MN_Layer.Instance.CVS_UI.gameObject.SetActive(true);
            MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(false);
        }
        else
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_select_desc"));
        }
    }

    /// <summary>
    /// Sends the server delete for uuid mapid with the user number. The map handed to the callback
    /// is read from mapList[selectCellIdx] at call time, and nothing is sent while _aya is false.
    /// </summary>
    public void RemovePost(int mapid)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uuid", mapid.ToString());
        dic.Add("uno", MN_Data.Instance._userNo.ToString());
        if (MN_Net.Instance._aya)
            StartCoroutine(CallBackRemove(MN_Net.Instance.POST("http://maps.example/api/df/map/deletemap.php", dic), MN_Data.Instance.mapList[selectCellIdx]));
    }

    /// <summary>
    /// The server answers "1" on success; the map that was selected when the request went out is
    /// then saved again locally with uuid -1 so it counts as local-only.
    /// </summary>
    IEnumerator CallBackRemove(WWW www, Map map)
    {
        yield return www;
        if (int.Parse(www.text) == 1)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_remove_desc2"));
            MN_Xml.Instance.SaveMapXml(map.fieldList, map.roadList, map.enemyInfoList, map._memo, -1, map._url, map._desc);
            Init();
        }
        else
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_remove_desc3"));
        }
    }
    /// <summary>
    /// Deleting takes two taps within four seconds. The first tap shows a warning and sets
    /// deleteCnt to 1, and a DOTween callback four seconds later sets it back to 0. Base maps
    /// (index below _baseMapCnt) are refused with their own toast.
    /// </summary>
    public void Remove()
    {
        if (selectCellIdx != -1 && selectCellIdx >= MN_Data.Instance._baseMapCnt)
        {
            if (deleteCnt == 0)
            {
                MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_remove_desc1"));
                deleteCnt = 1;
                Sequence seq = DOTween.Sequence();
                seq.InsertCallback(4, ()=>
                {
                    deleteCnt = 0;
                });
            }
            else
            {
                //로컬에만 존재할 때
                if (MN_Data.Instance.mapList[selectCellIdx]._uuid == -1)
                {
                    // A local-only map (uuid -1) is removed by deleting its file at _url and
                    // reloading the list. A map that is also on the server goes through
                    // RemovePost, whose callback saves it again with uuid -1, so the next delete
                    // removes the file.
                    deleteCnt = 0;
                    File.Delete(MN_Data.Instance.mapList[selectCellIdx]._url);
                    Init();
                }
                //서버, 로컬 둘다 존재할때
                else
                {
                    if (!MN_Net.Instance._aya)
                    {
                        MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("server_3"));
                        return;
                    }

                    RemovePost(MN_Data.Instance.mapList[selectCellIdx]._uuid);
                }
            }
        }
        else if (selectCellIdx != -1 && selectCellIdx < MN_Data.Instance._baseMapCnt)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_base_desc2"));
        }
        else
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_select_desc"));
        }
    }

    public void Edit()
    {
        // Base maps are refused. For a custom map, tiles left empty (TileNo 0) are made visible
        // with material 0. The editor then gets the map's road labels, file path, uuid and enemy
        // list, and Presenter.Init runs last, after all of these are set.
        if (selectCellIdx != -1 && selectCellIdx < MN_Data.Instance._baseMapCnt)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_base_desc"));
        }
        else if (selectCellIdx != -1)
        {
            for (int i = 0; i < TileList.Length; i++)
            {
                Field field = TileList[i].GetComponent<FieldController>().Field;

                if (field.TileNo == 0)
                {
                    TileList[i].gameObject.SetActive(true);
                    TileMeshList[i].material = MN_Res.Instance.GetTileMaterial(0);
                }
            }
            MN_Touch.Instance.HtouchInput.TouchLock = false;
            MN_Layer.Instance.CVS_MapEditor.gameObject.SetActive(true);
            MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(false);
            LoadCustomRoad(selectCellIdx);
            MN_Layer.Instance.CVS_MapEditor.CustomUrl = MN_Data.Instance.mapList[selectCellIdx]._url;
            MN_Layer.Instance.CVS_MapEditor._uuid = MN_Data.Instance.mapList[selectCellIdx]._uuid;
            MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList = MN_Data.Instance.mapList[selectCellIdx].enemyInfoList;
            MN_Layer.Instance.CVS_MapEditor.Presenter.Init();
        }
        else
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_select_desc"));
        }
    }

    /// <summary>
    /// Starts a new map from the base layout: the selection and data are cleared, and LoadBaseTile
    /// places every configured tile and opens the editor. The enemy list is set after LoadBaseTile
    /// returns, but Presenter.Init runs inside ActTileUpEffect after a wait of at least 0.05 s, so
    /// it sees the list taken from mapList[0].
    /// </summary>
    public void NewEdit()
    {
        MN_Layer.Instance.CVS_UI._mapIdx = -1;
        MN_Data.Instance.ResetData();
        selectCellIdx = -1;
        RemoveAllTile();
        LoadBaseTile();
        MN_Touch.Instance.HtouchInput.TouchLock = false;
        MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList = MN_Data.Instance.mapList[0].enemyInfoList;
    }
    public void SelectEdit(int idx)
    {
    }

    /// <summary>
    /// Fills one scroll cell for map idx. Each non-empty field colours the minimap image at its
    /// CfgFieldNo by tile type, empty fields leave that image's colour unchanged, and the memo
    /// becomes the cell's label.
    /// </summary>
    public void OnMakeCell(GameObject cell, int idx)
    {
        Cell_Minimap miniMap = cell.GetComponent<Cell_Minimap>();
        List<Field> fieldList = MN_Data.Instance.mapList[idx].fieldList;
        for (int i = 0; i < fieldList.Count; i++)
        {
            Field field = fieldList[i];
            if (field.TileNo != 0)
            {
                miniMap.IMG_MiniTile[field.CfgFieldNo].color = MN_Res.Instance.GetTileColor(field.TileNo);
            }
        }

        miniMap.TXT_Memo.text = MN_Data.Instance.mapList[idx]._memo;
        // The map number is shown only for custom maps (idx at least _baseMapCnt) whose uuid is
        // neither 0 nor -1. For example, with _baseMapCnt 3, idx 3 with uuid 57 shows it and idx 2
        // never does.
        if (MN_Data.Instance.mapList[idx]._uuid != 0 && MN_Data.Instance.mapList[idx]._uuid != -1 && idx > MN_Data.Instance._baseMapCnt - 1)
        {
            miniMap.TXT_MapId.text = string.Format("{0}\n{1}", MN_Data.Instance.GetLangText("map_no"), MN_Data.Instance.mapList[idx]._uuid);
        }
    }

    //서버에 올린다
    public void Upload()
    {
        if (!MN_Net.Instance._aya)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("server_3"));
            return;
        }

        // A selectCellIdx of -1 is also below _baseMapCnt whenever that count is 0 or more, so
        // having no selection ends in this branch too.
        if (selectCellIdx < MN_Data.Instance._baseMapCnt)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_upload_desc3"));
        }
        else if (selectCellIdx != -1)
        {
            if (MN_Data.Instance._userNo != 0)
            {
                // This uses the same two-tap confirmation as Remove. The second tap sets uploadCnt
                // to 3, which matches neither branch, so further taps do nothing until Init sets
                // it back to 0.
                if (uploadCnt == 0)
                {
                    MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_upload_desc"));
                    uploadCnt = 1;
                    Sequence seq = DOTween.Sequence();
                    seq.InsertCallback(4, ()=>
                    {
                        uploadCnt = 0;
                    });
                }
                else if (uploadCnt == 1)
                {
                    uploadCnt = 3;
                    
                    // A uuid other than -1 means the map already carries a server id from
                    // CallBackUpload, so it is not sent again.
                    if(MN_Data.Instance.mapList[selectCellIdx]._uuid != -1)
                    {
                        MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_upload_desc4"));
                    }
                    else
                    {
                        // The file at _url is compressed into "dat"; "uuid" is always -1 in this
                        // branch.
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("uno", MN_Data.Instance._userNo.ToString());
                        dic.Add("mnm", MN_Data.Instance.mapList[selectCellIdx]._memo);
                        dic.Add("dat", MN_Xml.Instance.CompressElementContent(MN_Data.Instance.mapList[selectCellIdx]._url));
                        dic.Add("uuid", MN_Data.Instance.mapList[selectCellIdx]._uuid.ToString());

                        if (MN_Net.Instance._aya)
                            StartCoroutine(CallBackUpload(MN_Net.Instance.POST("http://maps.example/api/df/map/newmap.php", dic), MN_Data.Instance.mapList[selectCellIdx]));
                    }
                }
            }
            else
            {
                MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("login_2"));
            }
        }
    }

    IEnumerator CallBackUpload(WWW www, Map map)
    {
        yield return www;

        // The reply body is the new uuid; it is stored in the file of the map that was sent so
        // later views treat the map as uploaded.
        int uuid;
        if (int.TryParse(www.text, out uuid))
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_upload_desc5"));
            map._uuid = uuid;
            MN_Xml.Instance.SaveMapXml(map.fieldList, map.roadList, map.enemyInfoList, map._memo, map._uuid, map._url, map._desc);
            Init();
        }
    }

    /// <summary>
    /// Selecting the current cell again does nothing. Otherwise the board is cleared and rebuilt
    /// from map idx, and the map's roads, description and enemy list are handed to the game UI. The
    /// scale highlight then moves to the new cell, and the button groups fade over 0.5 s.
    /// </summary>
    public void OnClickCell(GameObject cell, int idx)
    {
        if (selectCellIdx != idx)
        {
            // Selecting cell 0 while nothing is selected, as Init does, plays no click sound.
            if (selectCellIdx == -1 && idx == 0)
            {

            }
            else
            {
                MN_Sound.Instance.PlayEffect("DM-CGS-21");
            }
            
            MN_Data.Instance._wavePoints = MN_Data.Instance.mapList[idx].roadList;
            RemoveAllTile();
            MN_Layer.Instance.CVS_UI._mapIdx = idx;
            MN_Layer.Instance.CVS_UI._mapDesc = MN_Data.Instance.mapList[idx]._desc;
            MN_Layer.Instance.CVS_UI.enemyInfoList = MN_Data.Instance.mapList[idx].enemyInfoList;
            LoadCustomField(MN_Data.Instance.mapList[idx]);
            selectCellIdx = idx;

            if (CS_CellMiniMap != null)
                CS_CellMiniMap.ActScaleDown();
            CS_CellMiniMap = cell.GetComponent<Cell_Minimap>();
            CS_CellMiniMap.ActScaleUP();

            // Kills a fade still running from the previous selection, so two tweens never drive
            // the same alpha.
            DOTween.Kill("Btn_Alpha");
            // Map index 2 keeps the current data and every other map resets it. When index 2
            // finishes loading, ActTileUpEffect also runs DragonMixCheck for each entry of
            // _myDragonList.
            if (idx != 2) {
                MN_Data.Instance.ResetData();
            }

            // Base maps fade in the base button group and make it accept raycasts; custom maps do
            // the reverse. A base index other than 0, 1 or 2 keeps whatever description text was
            // there before.
            if (idx < MN_Data.Instance._baseMapCnt)
            {
                if (idx == 0 || idx == 1)
                {
                    TXT_BaseDesc.text = MN_Data.Instance.GetLangText("map_desc_1");
                }
                else if (idx == 2)
                {
                    TXT_BaseDesc.text = MN_Data.Instance.GetLangText("map_desc_2");
                }

                Sequence seq = DOTween.Sequence();
                seq.SetId("Btn_Alpha");
                seq.Append(DOTween.To(() => PN_BtnGroup.alpha, x => PN_BtnGroup.alpha = x, 0, 0.5f));
                seq.Join(DOTween.To(() => PN_BaseBtnGroup.alpha, x => PN_BaseBtnGroup.alpha = x, 1, 0.5f));

                PN_BaseBtnGroup.blocksRaycasts = true;
                
            }
            else
            {
                Sequence seq = DOTween.Sequence();
                seq.SetId("Btn_Alpha");
                seq.Append(DOTween.To(() => PN_BtnGroup.alpha, x => PN_BtnGroup.alpha = x, 1, 0.5f));
                seq.Join(DOTween.To(() => PN_BaseBtnGroup.alpha, x => PN_BaseBtnGroup.alpha = x, 0, 0.5f));
                // With raycasts off, the faded base buttons stop catching taps meant for the
                // custom-map buttons.
                PN_BaseBtnGroup.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// Clears the touch selection and puts the camera back to field of view 60 at (20, 13, -28). It
    /// then finishes any running tile-rise tweens (id "seq_"), marks every tile empty (TileNo 0)
    /// and hides it, which gives the loaders a blank board.
    /// </summary>
    public void RemoveAllTile()
    {
        MN_Touch.Instance.SelectObjectNull();
        MN_Layer.Instance.MainCamera.fieldOfView = 60;
        MN_Layer.Instance.MainCamera.transform.position = new Vector3(20, 13, -28);
        DOTween.Kill("seq_",true);

        for (int i = 0; i < TileList.Length; i++)
        {
            TileList[i].GetComponent<FieldController>().Field.TileNo = 0;
            TileList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places one tile per configured field, using its configured position and TileNo, height step
    /// 0 and material 0, and leaves it hidden. field.No indexes TileList, so it must be below the
    /// tile count. ActTileUpEffect with baseField true then raises every tile and opens the editor.
    /// </summary>
    void LoadBaseTile()
    {
        foreach (CfgField field in MN_Cfg.Instance.FieldDict.Values)
        {
            Transform trsTile = TileList[field.No];
            Field tile = trsTile.GetComponent<FieldController>().Field;
            tile.CfgField = field;
            tile.CfgFieldNo = field.No;
            tile.TileNo = field.TileNo;
            tile.PosYNo = 0;
            TileMeshList[field.No].material = MN_Res.Instance.GetTileMaterial(0);

            trsTile.SetParent(MN_Layer.Instance.DragonGrounds);
            trsTile.name = field.No.ToString();
            trsTile.position = field.Pos;
            trsTile.gameObject.SetActive(false);
        }

        StartCoroutine(ActTileUpEffect(0.05f, true));
    }

    /// <summary>
    /// Pops one pooled label per road of map idx and parents it to the road's tile, numbering the
    /// labels from 1 in road order; the text is the list count plus one, read before the label is
    /// added. The tile is found by its DragonGrounds child index, the same order Start used for
    /// TileList.
    /// </summary>
    public void LoadCustomRoad(int idx)
    {
        MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Clear();
        List<Road> roadList = MN_Data.Instance.mapList[idx].roadList;
        for (int i = 0; i < roadList.Count; i++)
        {
            FieldController field = MN_Layer.Instance.DragonGrounds.GetChild(roadList[i].CfgFieldNo).GetComponent<FieldController>();
            GameObject roadNumber = Singleton<MN_ObjectPool>.Instance.PopFromPool("CVS_RoadNumber");
            CVS_RoadNumber cvsRoadNumber = roadNumber.GetComponent<CVS_RoadNumber>();
            cvsRoadNumber.TXT_Number.text = (MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Count + 1).ToString();
            roadNumber.SetActive(true);
            roadNumber.transform.SetParent(field.transform);
            roadNumber.transform.localPosition = Vector3.zero;
            cvsRoadNumber.CfgFieldNo = field.Field.CfgFieldNo;
            MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Add(cvsRoadNumber);
        }
    }

    /// <summary>
    /// Copies each saved field onto the tile at its CfgFieldNo and sets its height to -0.6 plus 0.2
    /// per PosYNo step; for example, PosYNo 3 gives y 0.0. Non-empty tiles get the material for
    /// their TileNo. Every tile is left hidden, and ActTileUpEffect with baseField false shows and
    /// raises only the tiles with a non-zero TileNo.
    /// </summary>
    public void LoadCustomField(Map map)
    {
        List<Field> fieldList = map.fieldList;
        for (int j = 0; j < fieldList.Count; j++)
        {
            Field field_ = fieldList[j];
            Transform trsTile = TileList[field_.CfgFieldNo];
            FieldController fieldController = trsTile.GetComponent<FieldController>();
            fieldController.Field.CopyData(field_);

            trsTile.SetParent(MN_Layer.Instance.DragonGrounds);
            trsTile.name = fieldController.Field.CfgFieldNo.ToString();
            trsTile.position = fieldController.Field.CfgField.Pos;
            trsTile.position = new Vector3(trsTile.position.x, -0.6f + fieldController.Field.PosYNo * 0.2f, trsTile.position.z);

            if (field_.TileNo == 0)
            {
                trsTile.gameObject.SetActive(false);
            }
            else
            {
                TileMeshList[field_.CfgFieldNo].material = MN_Res.Instance.GetTileMaterial(field_.TileNo);
            }

            trsTile.gameObject.SetActive(false);
        }
        StartCoroutine(ActTileUpEffect(0.05f, false));
    }

    /// <summary>
    /// Finishes earlier rise tweens and waits delay. It then gives each chosen tile (all tiles, or
    /// only non-empty ones) its own "seq_" sequence, which shows the tile after i × 0.02 s and
    /// moves it to its height step over a random 1 to 3 s; with 100 tiles the last one appears at
    /// 1.98 s.
    /// </summary>
    IEnumerator ActTileUpEffect(float delay, bool baseField)
    {
        DOTween.Kill("seq_",true);
        yield return new WaitForSeconds(delay);

        List<Transform> childList = new List<Transform>();
        for (int i = 0; i < TileList.Length; i++)
        {
            Transform child = TileList[i];
            Field field = child.GetComponent<FieldController>().Field;

            if (baseField)
            {
                childList.Add(child);
            }
            else
            {
                if (field.TileNo != 0)
                    childList.Add(child);
            }

        }

        int mapIdx = MN_Layer.Instance.CVS_UI._mapIdx;

        for (int i = 0; i < childList.Count; i++)
        {
            Transform child = childList[i];
            Field field = child.GetComponent<FieldController>().Field;
            int ii = i;
            child.gameObject.SetActive(false);
            // The tile is dropped 3 units first, so the DOMoveY below becomes a rise to its
            // resting height.
            child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y -3, child.localPosition.z);
            Sequence seq = DOTween.Sequence();
            seq.SetId("seq_");
            seq.InsertCallback(i * 0.02f, () => {
                child.gameObject.SetActive(true);


                // Only the last tile's callback runs the map-2 dragon checks, so they happen once
                // per load.
                if (ii == childList.Count - 1)
                {
                    if (MN_Layer.Instance.CVS_UI._mapIdx == 2)
                    {
                        for (int k = 0; k < MN_Data.Instance._myDragonList.Count; k++)
                        {
                            MN_Data.Instance.DragonMixCheck(MN_Data.Instance._myDragonList[k]._no);
                        }
                    }
                }
            });
            seq.Join(child.DOMoveY(-0.6f + field.PosYNo * 0.2f, UnityEngine.Random.Range(1f, 3f)));
        }

        // The editor opens as soon as the tweens are scheduled, not when they finish.
        if (baseField)
        {
            MN_Layer.Instance.CVS_MapEditor.gameObject.SetActive(true);
            MN_Layer.Instance.CVS_MapEditor.Presenter.Init();
            MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(false);
        }
    }


}
