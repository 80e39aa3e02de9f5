/*
 * Reads and writes map data as XML. The cell table (CfgField rows) comes from Resources and is
 * pushed into MN_Cfg. It must be loaded before any map, because LoadMapXml and SaveCustomField
 * look up each cell's position by number. Maps are parsed by LoadMapXml whether they come from
 * Resources, the CustomMap and DownMap folders, or a gzip+Base64 string. SaveMapXml writes the
 * same desc, uuid, name, field and enemy layout. A map's _url records its source file, and the
 * text "null" marks a map with none, which SaveMapXml turns into a new timestamped file.
 */
using obsavia;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Unity.IO.Compression;
using UnityEngine;

public class MN_Xml : MonoBehaviour
{
    public static MN_Xml Instance = null;


    public int mapIdx;

    public string path;

    void Awake()
    {
        Instance = this;
        // Standard Unity URI form for the assets inside an Android APK. CfgFieldWrite saves under
        // it.
        path = "jar:file://" + Application.dataPath + "!/assets";
    }

    public void CfgFieldWrite(List<CfgField> cfgFieldList)
    {
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("rows");

        document.AppendChild(root);
        

        for ( int i = 0; i < cfgFieldList.Count; i ++ )
        {
            XmlElement node = document.CreateElement("row");
            node.SetAttribute("No", cfgFieldList[i].No.ToString());
            node.SetAttribute("TileNo", cfgFieldList[i].TileNo.ToString());
            // Floats are written and parsed with a dot whatever the device's culture.
            node.SetAttribute("X", cfgFieldList[i].Pos.x.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("Y", cfgFieldList[i].Pos.y.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("Z", cfgFieldList[i].Pos.z.ToString(CultureInfo.InvariantCulture));

            root.AppendChild(node);
        }

        document.Save(path + "/CfgField.xml");
    }

    public void CfgFieldRead()
    {
        // Each row is stored in MN_Cfg under its No, the number that maps refer to through their
        // field "no" and waypoint "tnoref".
        TextAsset xmlText = Resources.Load<TextAsset>("CfgField");

        XmlDocument document = new XmlDocument();

        document.LoadXml(xmlText.text);

        XmlElement xeItemList = document["rows"];

        foreach (XmlElement ItemElement in xeItemList.ChildNodes)
        {
            int     No       = int.Parse(ItemElement.GetAttribute("No"));
            int     TileNo   = int.Parse(ItemElement.GetAttribute("TileNo"));
            float   x        = float.Parse(ItemElement.GetAttribute("X"), CultureInfo.InvariantCulture);
            float   y        = float.Parse(ItemElement.GetAttribute("Y"), CultureInfo.InvariantCulture);
            float   z        = float.Parse(ItemElement.GetAttribute("Z"), CultureInfo.InvariantCulture);

            CfgField cfgField = new CfgField();

            cfgField.SetData(No, TileNo, x, y, z);

            MN_Cfg.Instance.PushCfgField(No, cfgField);
        }
    }
    //Map.xml 로드
    void CustomMapLoad()
    {

        // Both folders are created if missing, so GetFiles below does not fail on a first run.
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/CustomMap/");
        if (directoryInfo.Exists == false)
            directoryInfo.Create();

        DirectoryInfo directoryInfo2 = new DirectoryInfo(Application.persistentDataPath + "/DownMap/");
        if (directoryInfo2.Exists == false)
            directoryInfo2.Create();



        //우선 Map 폴더 안의 map.xml이 존재하는지 확인하여 list add
        string[] filePaths = Directory.GetFiles(Application.persistentDataPath + "/CustomMap/");
        List<string> fileUrls = new List<string>();

        foreach (string fileUrl in filePaths)
        {
            //xml파일만 마춰서 가져오기
            if (fileUrl.Substring(fileUrl.Length - 3).Contains("xml"))
            {
                fileUrls.Add(fileUrl);
            }
        }

        for (int i = 0; i < fileUrls.Count; i++)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs or entities while
            // loading.
            document.XmlResolver = null;
            document.Load(fileUrls[i]);

            XmlElement xeItemList = document["data"];

            //맵정보 파이프에 수령
            Map map = LoadMapXml(xeItemList, fileUrls[i]);

            //맵 리스트에 추가
            MN_Data.Instance.mapList.Add(map);

        }
    }

    /// <summary>
    /// Parses maps from the DownMap folder the same way as CustomMapLoad but returns them instead
    /// of adding them to mapList.
    /// </summary>
    public List<Map> DownMapLoad()
    {
        List<Map> pipeList = new List<Map>();

        DirectoryInfo directoryInfo2 = new DirectoryInfo(Application.persistentDataPath + "/DownMap/");
        if (directoryInfo2.Exists == false)
            directoryInfo2.Create();

        string[] filePaths = Directory.GetFiles(Application.persistentDataPath + "/DownMap/");
        List<string> fileUrls = new List<string>();

        foreach (string fileUrl in filePaths)
        {
            //xml파일만 마춰서 가져오기
            if (fileUrl.Substring(fileUrl.Length - 3).Contains("xml"))
            {
                fileUrls.Add(fileUrl);
            }
        }

        for (int i = 0; i < fileUrls.Count; i++)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileUrls[i]);

            XmlElement xeItemList = document["data"];

            //맵정보 파이프에 수령
            Map map = LoadMapXml(xeItemList, fileUrls[i]);

            //맵 리스트에 추가
            pipeList.Add(map);

        }

        return pipeList;
    }


    //Resources 낸 map.xml 로드
    public void BaseLoadXml()
    {
        // The list is rebuilt from scratch: first the BaseMap_0 to BaseMap_{n-1} assets, then the
        // custom maps added after them by CustomMapLoad.
        MN_Data.Instance.mapList.Clear();

        for(int i = 0; i < MN_Data.Instance._baseMapCnt; i ++ )
        {
            TextAsset xmlText = Resources.Load<TextAsset>("BaseMap_" + i);

            XmlDocument document = new XmlDocument();

            document.LoadXml(xmlText.text);

            XmlElement xeItemList = document["data"];

            MN_Data.Instance.mapList.Add(LoadMapXml(xeItemList));
        }


        CustomMapLoad();
    }

    /// <summary>
    /// Inverse of CompressElementContent: the Base64 gzip text is unpacked to XML and parsed as a
    /// map with no url.
    /// </summary>
    public Map LoadStringToXml(string compress)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(Decompress(compress));

        XmlElement xeItemList = document["data"];
        return     LoadMapXml(xeItemList);
    }

    //xml 화 되어있는 xml element를 map으로 compile시켜줌
    Map LoadMapXml(XmlElement ItemListElement, string url = "null")
    {
        Map pipeMap = new Map();

        //Uuid
        XmlElement uuidElement = ItemListElement["uuid"];

        // desc is the only optional element. uuid, name, field and enemy, with its waypoints and
        // waves, are read without null checks.
        if (ItemListElement["desc"] != null)
            pipeMap._desc = ItemListElement["desc"].InnerText;
        else
        {
            pipeMap._desc = string.Empty;
        }

        //Name
        XmlElement Name = ItemListElement["name"];

        XmlElement fieldListElement = ItemListElement["field"];

        XmlElement enemyElement = ItemListElement["enemy"];
        XmlElement wayPointElement = enemyElement["waypoints"];
        XmlElement waveElement = enemyElement["waves"];

        List<Field> FieldList = new List<Field>();
        List<Road> RoadList = new List<Road>();
        List<EnemyInfo> EnemyInfoList = new List<EnemyInfo>();

        foreach (XmlElement ItemElement in fieldListElement.ChildNodes)
        {
            int No = int.Parse(ItemElement.GetAttribute("no"));
            int TileNo = int.Parse(ItemElement.GetAttribute("type"));
            int PosY = int.Parse(ItemElement.GetAttribute("elvt"));

            Field field = new Field();
            field.CfgFieldNo = No;
            field.CfgField = MN_Cfg.Instance.GetCfgField(No);

            field.TileNo = TileNo;
            field.PosYNo = PosY;

            FieldList.Add(field);
        }
        foreach (XmlElement item in wayPointElement.ChildNodes)
        {
            int cfgfieldNo = int.Parse(item.GetAttribute("tnoref"));

            Road road = new Road();
            road.CfgFieldNo = cfgfieldNo;

            // A waypoint stores only a cell number, and its position comes from the cell table, so
            // MN_Cfg must already hold that cell. The height is then fixed at 1.26 for every road
            // point.
            road.Pos = MN_Cfg.Instance.GetCfgField(cfgfieldNo).Pos;
            //로드시 하나로 고정되는 버그 픽스
            road.Pos.y = 1.26f;
            RoadList.Add(road);
        }

        foreach (XmlElement wayElement in waveElement.ChildNodes)
        {
            int no = int.Parse(wayElement.GetAttribute("no"));
            int hp = int.Parse(wayElement.GetAttribute("hp"));
            int gold = int.Parse(wayElement.GetAttribute("p"));
            // Only "1" means boss. Any other integer is a normal wave.
            bool isBoss = int.Parse(wayElement.GetAttribute("ib")) == 1;

            EnemyInfo enemyInfo = new EnemyInfo();
            enemyInfo._no       = no;
            enemyInfo._hp        = hp;
            enemyInfo._gold      = gold;
            enemyInfo._isBoss    = isBoss;

            EnemyInfoList.Add(enemyInfo);
        }

        pipeMap._uuid = int.Parse(uuidElement.InnerText);
        pipeMap._memo = Name.InnerText;

        pipeMap._url = url;

        pipeMap.fieldList = FieldList;
        pipeMap.roadList = RoadList;
        pipeMap.enemyInfoList = EnemyInfoList;

        return pipeMap;
    }




    /// <summary>
    /// The "null" defaults act as markers: a url containing that text makes a new file, and mapId
    /// -1 is written to uuid as it is.
    /// </summary>
    public void SaveMapXml(List<Field> fieldList, List<Road> roadList, List<EnemyInfo> enemyInfoList, string name = "null", int mapId = -1, string url = "null", string descStr = "")
    {
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("data");
        document.AppendChild(root);


        XmlElement descElement = document.CreateElement("desc");
        descElement.InnerText = descStr;
        root.AppendChild(descElement);

        XmlElement uuidElement = document.CreateElement("uuid");

        uuidElement.InnerText = mapId.ToString();
        root.AppendChild(uuidElement);

        XmlElement nameElement = document.CreateElement("name");
        nameElement.InnerText = name;
        root.AppendChild(nameElement);




        XmlElement fieldListElement = document.CreateElement("field");
        root.AppendChild(fieldListElement);

        XmlElement enemyElement = document.CreateElement("enemy");
        root.AppendChild(enemyElement);
        XmlElement wayPointElement = document.CreateElement("waypoints");
        XmlElement waveElement = document.CreateElement("waves");
        enemyElement.AppendChild(wayPointElement);
        enemyElement.AppendChild(waveElement);

        for (int key = 0; key < fieldList.Count; key++)
        {

            Field field = fieldList[key];


            XmlElement dataElement = document.CreateElement("tile");
            dataElement.SetAttribute("no", field.CfgFieldNo.ToString());
            dataElement.SetAttribute("type", field.TileNo.ToString());
            dataElement.SetAttribute("elvt", field.PosYNo.ToString());
            fieldListElement.AppendChild(dataElement);
        }

        for (int i = 0; i < roadList.Count; i++)
        {
            Road road = roadList[i];

            XmlElement wpElement = document.CreateElement("wp");
            // Only the cell number is written. LoadMapXml rebuilds the position from the cell
            // table.
            wpElement.SetAttribute("tnoref", road.CfgFieldNo.ToString());


            wayPointElement.AppendChild(wpElement);
        }

        // 향후 웨이브 추가될수 있을수 있기 때문에 위치 변경하지 말고 둘것

        for (int i = 0; i < enemyInfoList.Count; i++)
        {

            EnemyInfo enemyInfo = enemyInfoList[i];
            XmlElement waveElements = document.CreateElement("wave");
            waveElements.SetAttribute("no", enemyInfo._no.ToString());
            waveElements.SetAttribute("hp", enemyInfo._hp.ToString());
            waveElements.SetAttribute("p", enemyInfo._gold.ToString());
            // Booleans are stored as 0 or 1, matching the ib check in LoadMapXml.
            int val = (enemyInfo._isBoss == false) ? 0 : 1;
            waveElements.SetAttribute("ib", val.ToString());

            waveElement.AppendChild(waveElements);
        }

        //저장장소는 여기서 결정해준다.


        if (url.Contains("null"))
        {
            // New maps go to CustomMap under a name built from the current local time. Any other
            // url is overwritten in place.
            document.Save(Application.persistentDataPath + string.Format("/CustomMap/Map_{0}.xml", System.DateTime.Now.ToString("yyy-MM-dd-HH-mm-ss")));
        }
        else
        {
            document.Save(url);
        }
    }

    public void SaveCustomField()
    {
        //최소 게임을 하기위한 조건확인
        if(MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Count <2)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("map_create_5"));
            return;
        }



        List<EnemyInfo> enemyInfoList = new List<EnemyInfo>();

        // Only the first _stageCnt wave entries from the editor are saved.
        for(int i = 0; i < MN_Layer.Instance.CVS_MapEditor.Presenter._stageCnt; i ++ )
        {
            enemyInfoList.Add(MN_Layer.Instance.CVS_MapEditor.Presenter.enemyInfoList[i]);
        }


        List<Field > allFieldList = new List<Field>();

        //길이 하나도 깔리지 않은 존재하지 않는 필드일 경우 Tile No가 0이다.
        for (int i = 0; i < MN_Layer.Instance.DragonGrounds.childCount; i++)
        {
            //모든 타일을 검토하여 리스트에 담는다.
            Transform tr = MN_Layer.Instance.DragonGrounds.GetChild(i);

            // Tiles with TileNo 0 are left out of the saved field list.
            if (tr.GetComponent<FieldController>().Field.TileNo == 0)
                continue;

            //도로, 평지 등 필드를 저장한다.
            allFieldList.Add(tr.GetComponent<FieldController>().Field);
        }



        List<Road> newRoadList = new List<Road>();

        // Road positions are taken from the cell table by cell number, not from the editor's road
        // objects.
        for (int i = 0; i < MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList.Count; i ++ )
        {
            int cfgNo       = MN_Layer.Instance.CVS_MapEditor.Presenter.RoadList[i].CfgFieldNo;
            CfgField field  = MN_Cfg.Instance.GetCfgField(cfgNo);

            Road newRoad = new Road();
            newRoad.CfgFieldNo  = cfgNo;
            newRoad.Pos         = field.Pos;

            newRoadList.Add(newRoad);
        }



        Instance.SaveMapXml(allFieldList, newRoadList, enemyInfoList,
            MN_Layer.Instance.CVS_MapEditor.Presenter._mapName, MN_Layer.Instance.CVS_MapEditor._uuid,
            MN_Layer.Instance.CVS_MapEditor.CustomUrl, MN_Layer.Instance.CVS_MapEditor.Presenter._inputDesc.text);


        // After saving, the editor is hidden and the map selection screen is shown and
        // re-initialised to list the maps.
        MN_Layer.Instance.CVS_MapEditor.gameObject.SetActive(false);
        MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(true);
        MN_Layer.Instance.CVS_MapSelect.Init();

    }

    //기본 깔아둔 타일, 웨이폰트 = 현재 사용하지않음. 개발용
    void BaseTileSave()
    {
        List<CfgField> cfgFieldList = new List<CfgField>();

        // Each child of this object becomes cell number i, with tile 0 and its world position, in
        // child order.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform tr = this.transform.GetChild(i);

            CfgField cfgField = new CfgField();
            cfgField.SetData(i, 0, tr.position.x,
                tr.position.y, tr.position.z);
            cfgFieldList.Add(cfgField);
        }

        Instance.CfgFieldWrite(cfgFieldList);
    }

    //-------------------
    //Compress Test
    public string CompressElementContent(string url)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(url);
        string strtest = doc.InnerXml;
        // The writer and gzip stream are disposed before ToArray, so the compressed data is
        // flushed. MemoryStream still returns its bytes after being closed.
        using (MemoryStream output = new MemoryStream())
        {
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                using (var writer = new StreamWriter(gzip))
                {
                    writer.Write(strtest);
                }
            }

            return Convert.ToBase64String(output.ToArray());
        }
    }

    public string Decompress(string compress)
    {
        string decompress;

        // The string must be Base64 of gzip data. The text is decoded with StreamReader's default
        // encoding, which matches the writer in CompressElementContent.
        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(compress)))
        {
            using (var gzip = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                using (var reader = new StreamReader(gzip))
                {
                    decompress = reader.ReadToEnd();
                }
            }
        }

        return decompress;
    }
}
