using System.Collections.Generic;
using System.Xml.Serialization;
using obsavia;
using UnityEngine;

/// <summary>
/// Serializable so tile layout can be stored in the map data.
/// </summary>
[System.Serializable]
public class Field
{
    public CfgField CfgField; // field정보
    public int CfgFieldNo;
    public int TileNo; // 타일 배치 순서
    public int PosYNo; // 높이 배치 순서

    /// <summary>
    /// Re-looks up the config by number instead of copying the reference, so both stay consistent.
    /// </summary>
    public void CopyData(Field field)
    {
        CfgField = MN_Cfg.Instance.GetCfgField(field.CfgFieldNo); // field정보
        CfgFieldNo = field.CfgFieldNo;
        TileNo= field.TileNo; // 타일 배치 순서
        PosYNo = field.PosYNo; // 높이 배치 순서
    }
    public void SetData(int cfgFieldNo,int tileNo, int posYNo)
    {
        CfgFieldNo = cfgFieldNo;
        CfgField = MN_Cfg.Instance.GetCfgField(cfgFieldNo); // field정보
        TileNo= tileNo; // 타일 배치 순서
        PosYNo = posYNo; // 높이 배치 순서
    }
}
public class EnemyInfo
{
    public int _no;
    public int _hp;
    public int _gold;
    public bool _isBoss;
}
public class Road
{
    public int CfgFieldNo;
    public Vector3 Pos;
}

public class Map
{
    public int _uuid;
    public string _memo;
    public string _url;
    /// <summary>
    /// One entry per tile, carrying its config and height row.
    /// </summary>
    public List<Field> fieldList = new List<Field>(); // 타일 관련 정보
    /// <summary>
    /// Path positions; enemies follow these as waypoints.
    /// </summary>
    public List<Road> roadList = new List<Road>(); // 길(Way) 위치 정보
    public string _desc;
    public List<EnemyInfo> enemyInfoList = new List<EnemyInfo>();
}
