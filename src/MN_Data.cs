using System.Collections.Generic;
using System.Xml;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's and the map's state. On the endless map (map 2) gold, upgrade levels, mission
/// counts and the stage are kept in ObscuredPrefs while it is being played.
/// </summary>
public class MN_Data : Singleton<MN_Data>
{
    const int START_GOLD = 300;
    public const int MAX_HP = 20;
    public const int MAX_MANA = 100;

    public List<Map> mapList = new List<Map>();
    /// <summary>
    /// Maps 0 and 1 are stage maps, 2 is the endless map; custom maps follow.
    /// </summary>
    public int _baseMapCnt = 3;
    public List<Road> _wavePoints = new List<Road>();
    public List<GameObject> _enemyList = new List<GameObject>();
    public List<Dragon> _myDragonList = new List<Dragon>();

    // Five prefabs a tier: numbers 1-5, 6-10, 11-15, 16-20.
    public List<GameObject> _dragon1List = new List<GameObject>();
    public List<GameObject> _dragon2List = new List<GameObject>();
    public List<GameObject> _dragon3List = new List<GameObject>();
    public List<GameObject> _dragon4List = new List<GameObject>();
    /// <summary>
    /// Totem prefabs 70, 60 and 80, one per mission.
    /// </summary>
    public List<GameObject> Totem = new List<GameObject>();

    public Text TXT_Gold;

    public int _userGold = START_GOLD;
    public int _userHp = MAX_HP;
    public int _userMana;
    public int _userNo;
    public string _userNick = "";
    public bool _speedx2;
    public bool AutoStage;

    /// <summary>
    /// Upgrade level per eParticle_Type.
    /// </summary>
    public int[] DragonUpgradeData = new int[6];
    /// <summary>
    /// Dragons gained of tiers 2, 3 and 4; 5 makes that totem ready, 6 means it is placed.
    /// </summary>
    public int[] _missionCountList = new int[3];

    private Dictionary<string, string> langDict;

    CVS_UI UI
    {
        get { return MN_Layer.Instance.CVS_UI; }
    }

    // Saves are written only while the endless map is being played.
    bool RpgSave
    {
        get { return UI._mapIdx == 2 && UI.gameObject.activeSelf; }
    }

    public void SetGold(int d)
    {
        _userGold += d;
        TXT_Gold.text = _userGold.ToString();
        if (RpgSave)
            ObscuredPrefs.SetInt("Gold", _userGold);
    }

    public void SetHp(int d)
    {
        _userHp = Mathf.Clamp(_userHp + d, 0, MAX_HP);
        UI.HpUpdate();
    }

    public void SetMana(int d)
    {
        _userMana = Mathf.Clamp(_userMana + d, 0, MAX_MANA);
        UI.ManaUpdate();
    }

    /// <summary>
    /// Starts the values over; the owned dragons stay only when the endless map is the current one,
    /// whose dragons are kept on their tiles.
    /// </summary>
    public void ResetData()
    {
        _userGold = START_GOLD;
        _userHp = MAX_HP;
        _userMana = 0;
        _speedx2 = false;
        for (int i = 0; i < DragonUpgradeData.Length; i++)
            DragonUpgradeData[i] = 0;
        for (int i = 0; i < _missionCountList.Length; i++)
            _missionCountList[i] = 0;

        if (UI._mapIdx != 2)
        {
            foreach (Dragon dragon in _myDragonList.ToArray())
            {
                if (dragon != null)
                {
                    dragon.GroundCheck();
                    dragon.OnDragonDestroy();
                }
            }
            _myDragonList.Clear();
        }

        TXT_Gold.text = _userGold.ToString();
        UI.HpUpdate();
        UI.ManaUpdate();
        MissionDragonAdd(-1);
    }

    /// <summary>
    /// Loads the endless map's saved gold, upgrade levels and missions (CVS_UI reads the stage).
    /// </summary>
    public void SetRpgModeData()
    {
        _userGold = ObscuredPrefs.GetInt("Gold", START_GOLD);
        for (int i = 0; i < DragonUpgradeData.Length; i++)
            DragonUpgradeData[i] = ObscuredPrefs.GetInt(string.Format("Upgrade_{0}", i), 0);
        for (int i = 0; i < _missionCountList.Length; i++)
            _missionCountList[i] = ObscuredPrefs.GetInt(string.Format("Mission_{0}", i), 0);

        TXT_Gold.text = _userGold.ToString();
        MissionDragonAdd(-1);
    }

    /// <summary>
    /// Runs after each enemy leaves the field: keeps the endless stage, and with AutoStage on
    /// starts the next wave once the current one is over.
    /// </summary>
    public void AutoStageCheck()
    {
        if (RpgSave)
            ObscuredPrefs.SetInt("Stage", UI._stage);

        if (AutoStage && _enemyList.Count == 0 && DOTween.IsTweening("EnemyCreate", false) == false)
            UI.OnClickEnemyCreate();
    }

    public void DragonUpgrade(eParticle_Type type)
    {
        int idx = (int)type;
        int gold = 25 + DragonUpgradeData[idx] * 3;
        if (_userGold < gold)
            return;

        SetGold(-gold);
        DragonUpgradeData[idx]++;
        if (RpgSave)
            ObscuredPrefs.SetInt(string.Format("Upgrade_{0}", idx), DragonUpgradeData[idx]);
    }

    /// <summary>
    /// Counts a dragon gained of tier 2, 3 or 4 toward missions 0, 1, 2 (up to 5); -1 only refreshes
    /// the ready mark.
    /// </summary>
    public void MissionDragonAdd(int no)
    {
        int idx = -1;
        if (no >= 6 && no < 11)
            idx = 0;
        else if (no >= 11 && no < 16)
            idx = 1;
        else if (no >= 16 && no < 21)
            idx = 2;

        if (idx != -1 && _missionCountList[idx] < 5)
        {
            _missionCountList[idx]++;
            if (RpgSave)
                ObscuredPrefs.SetInt(string.Format("Mission_{0}", idx), _missionCountList[idx]);
        }

        bool ready = false;
        for (int i = 0; i < _missionCountList.Length; i++)
        {
            if (_missionCountList[i] == 5)
                ready = true;
        }
        UI.MissionCheck.SetActive(ready);
    }

    /// <summary>
    /// Shows the merge mark on the grounds of dragons of that number while three or more are owned.
    /// </summary>
    public void DragonMixCheck(int no)
    {
        List<Dragon> same = _myDragonList.FindAll(d => d != null && d._no == no);
        foreach (Dragon dragon in same)
        {
            if (dragon.DragonGround == null)
                continue;
            if (same.Count >= 3)
                dragon.DragonGround.OnMixUi();
            else
                dragon.DragonGround.OffMixUi();
        }
    }

    /// <summary>
    /// The pool name of a type's attack effect.
    /// </summary>
    public string ReplaceParticleType(eParticle_Type type)
    {
        return "Atk_" + type;
    }

    public string GetLangText(string key)
    {
        if (langDict == null)
        {
            langDict = new Dictionary<string, string>();
            TextAsset xmlText = Resources.Load<TextAsset>("LangText");
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmlText.text);
            foreach (XmlNode node in document["rows"].ChildNodes)
            {
                XmlElement row = node as XmlElement;
                if (row != null)
                    langDict[row.GetAttribute("Key")] = row.GetAttribute("Text");
            }
        }

        string text;
        return langDict.TryGetValue(key, out text) ? text : key;
    }
}
