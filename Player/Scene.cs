// Stand-in for the engine's scene file: the game's scene built in code, with blank art.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BitBenderGames;
using cakeslice;
using SciFiArsenal;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The scene as the engine would load it: cameras, managers, the field, every screen with its
/// fields and events wired, and the prefabs and pools. It holds no game logic.
/// </summary>
public partial class Scene
{
    /// <summary>
    /// The scene from the last Build that returned normally. A Build whose Make throws leaves the
    /// earlier scene here.
    /// </summary>
    public static Scene Current;

    /// <summary>
    /// Every top-level object made through Root, in the order it was made. Children made through Ui
    /// go under a parent and are not listed.
    /// </summary>
    public readonly List<GameObject> Roots = new List<GameObject>();
    public Camera MainCamera, OutlineCamera, UiCamera;
    public MN_Layer Layer;
    public MN_Data Data;
    public MN_Res Res;
    public MN_ObjectPool Pool;
    public MN_Xml Xml;
    public MN_Cfg Cfg;
    public MN_Touch Touch;
    public MN_Net Net;
    public HTouchInputController TouchInput;
    public CVS_Intro Intro;
    public CVS_NickName NickName;
    public CVS_MapSelect MapSelect;
    public CVS_MapEditor MapEditor;
    public CVS_UI Game;
    public CVS_Rank Rank;
    public CVS_MapShare MapShare;
    public CVS_BackGround BackGround;
    public DragPick DragPick;
    public Transform DragonGrounds, Dragons, FireList, BatchTiles;
    public BoxCollider SkillPlane;
    public Transform SelectArrow, SkillMarker1, SkillMarker3;

    /// <summary>
    /// Starts over (every object, timer and tween goes), then builds the scene; the first Tick runs
    /// the Starts.
    /// </summary>
    public static Scene Build(string dataDir = null, string serverUrl = null)
    {
        PlayerLoop.Reset();
        // Both the default for new threads and this thread's culture are set. Culture-sensitive
        // number and date formatting and parsing then give the same text on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // A given dataDir becomes the persistent data path, made absolute. Without one, the
        // current path stays. CreateDirectory does nothing if the folder already exists.
        if (dataDir != null)
            Application.persistentDataPath = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(Application.persistentDataPath);

        Scene s = new Scene();
        // The finally makes EndScene run even when Make throws. Current is assigned only after
        // Make has finished.
        PlayerLoop.BeginScene();
        try
        {
            s.Make(serverUrl);
        }
        finally
        {
            PlayerLoop.EndScene();
        }
        Current = s;
        return s;
    }

    GameObject Root(string name, params System.Type[] types)
    {
        // The components in types are added when the object is made. The object is recorded in
        // Roots before it is returned.
        GameObject go = new GameObject(name, types);
        Roots.Add(go);
        return go;
    }

    /// <summary>
    /// A full-screen canvas of one screen, at the centre of the 640x960 UI.
    /// </summary>
    GameObject Canvas(string name, bool active)
    {
        // The 640x960 rect centred on (320,480) spans screen pixels (0,0) to (640,960), the frame
        // Ui.Rect places into. It reads UiCamera, so MakeCameras must run before any Canvas call.
        GameObject go = Root(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(640, 960);
        go.transform.position = new Vector3(320, 480, 0);
        go.AddComponent<Canvas>().worldCamera = UiCamera;
        go.SetActive(active);
        return go;
    }

    void Make(string serverUrl)
    {
        // The order matters. Canvases and the editor read UiCamera and OutlineCamera, and the art
        // and field need Res, Xml and Cfg. MakeGame takes SelectArrow, the skill markers and
        // SkillPlane, all made in MakeField.
        MakeCameras();
        MakeManagers(serverUrl);
        MakeArt();
        MakeField();
        MakePrefabs();
        MakeIntro();
        MakeNickName();
        MakeMapSelect();
        MakeMapEditor();
        MakeGame();
        MakeRank();
        MakeMapShare();
        MakeBackGround();

        // References go to the managers only after every screen exists, because the screen fields
        // are null until their Make step has run.
        Layer.CVS_UI = Game;
        Layer.CVS_MapSelect = MapSelect;
        Layer.CVS_MapEditor = MapEditor;
        Layer.CVS_Rank = Rank;
        Layer.CVS_MapShare = MapShare;
        Layer.CVS_BackGround = BackGround;
        Layer.MainCamera = MainCamera;
        Layer.DragonGrounds = DragonGrounds;
        Layer._dragons = Dragons;
        // The test label is parented under the MapShare canvas, at (320,40).
        Layer.TXT_Test = Ui.Label("TXT_Test", MapShare.transform, 320, 40);

        Touch._CvsUI = Game;
        Touch.HtouchInput = TouchInput;
        Touch.BatchTiles = BatchTiles;

        // The touch input's pick: the editor's tile touch while the editor is open, else the
        // dragon touch on the tile's ground.
        TouchInput.OnPickItem.AddListener(picked =>
        {
            // The editor check runs on every pick. Opening or closing the editor switches the
            // handler with no rewiring.
            if (MapEditor.gameObject.activeSelf)
            {
                Touch.OnTouchOutlineGround(picked);
            }
            else
            {
                // Outside the editor, a picked object without a DragonGround is ignored.
                DragonGround ground = picked.GetComponent<DragonGround>();
                if (ground != null)
                    Touch.OnTouchDragon(ground);
            }
        });
    }

    void MakeCameras()
    {
        GameObject main = Root("Main Camera");
        main.tag = "MainCamera";
        MainCamera = main.AddComponent<Camera>();
        MainCamera.fieldOfView = 60;
        // The camera looks from (20,13,-28) towards (20,0,4). That direction is (0,-13,32), a tilt
        // of about 22 degrees down. The look point is also SkillPlane's centre.
        main.transform.position = new Vector3(20, 13, -28);
        main.transform.rotation = Quaternion.LookRotation(new Vector3(20, 0, 4) - main.transform.position);
        main.AddComponent<HCamera>();
        // MakeGame hands this same bloom component to CVS_UI as BloomEffect.
        main.AddComponent<BloomOptimized>();

        // The outline camera is the main camera's first child; the editor turns it and its
        // effects on.
        GameObject outline = Ui.Go("OutlineCamera", main.transform, Vector3.zero);
        // MakeMapEditor fetches OutlineEffect and OutlineAnimation with GetComponent from this
        // camera's object. Both must stay on it.
        OutlineCamera = outline.AddComponent<Camera>();
        OutlineCamera.enabled = false;
        outline.AddComponent<OutlineEffect>().enabled = false;
        outline.AddComponent<OutlineAnimation>().enabled = false;

        GameObject ui = Root("UI_Camera");
        // Every canvas made by Canvas sets its worldCamera to this camera.
        UiCamera = ui.AddComponent<Camera>();
        ui.AddComponent<UI_Camera>();
    }

    void MakeManagers(string serverUrl)
    {
        // Layer shares its object with AndroidNative. Likewise, MN_Touch and HTouchInputController
        // share one object.
        GameObject layer = Root("MN_Layer");
        Layer = layer.AddComponent<MN_Layer>();
        layer.AddComponent<AndroidNative>();
        Data = Root("MN_Data").AddComponent<MN_Data>();
        Res = Root("MN_Res").AddComponent<MN_Res>();
        Pool = Root("MN_ObjectPool").AddComponent<MN_ObjectPool>();
        Xml = Root("MN_Xml").AddComponent<MN_Xml>();
        GameObject touch = Root("MN_Touch");
        Touch = touch.AddComponent<MN_Touch>();
        TouchInput = touch.AddComponent<HTouchInputController>();
        Net = Root("MN_Net").AddComponent<MN_Net>();
        // ServerUrl stays null when Build was called without one.
        Net.ServerUrl = serverUrl;
        Cfg = Root("MN_Cfg").AddComponent<MN_Cfg>();
    }

    /// <summary>
    /// Blank art: plain-coloured materials and blank sprites.
    /// </summary>
    void MakeArt()
    {
        // Index 0 is the translucent material (alpha 0.2) that MakeField gives every tile, so this
        // entry must stay first.
        Res.TileMaterialList.Add(Ui.Mat("Tile_Empty", 1f, 1f, 1f, 0.2f));
        Res.TileMaterialList.Add(Ui.Mat("Tile_Grass", 0.35f, 0.75f, 0.3f));
        Res.TileMaterialList.Add(Ui.Mat("Tile_Sand", 0.85f, 0.75f, 0.5f));
        Res.TileMaterialList.Add(Ui.Mat("Tile_Road", 0.55f, 0.55f, 0.55f));
        Res.TileMaterialList.Add(Ui.Mat("Tile_Water", 0.25f, 0.5f, 0.9f));
        Res.TileMaterialList.Add(Ui.Mat("Tile_Rock", 0.3f, 0.3f, 0.3f));
        // One blank thumbnail per tile material keeps both lists the same length: six, Thum_0 to
        // Thum_5.
        for (int i = 0; i < Res.TileMaterialList.Count; i++)
            Res.TileThumSpriteList.Add(new Sprite { name = "Thum_" + i });
        // The colour moves with the index: i=0 gives (0.9, 0.3, 0.2) and i=9 gives (0.18, 0.75,
        // 0.83).
        for (int i = 0; i < 10; i++)
            Res.EnemyMaterialList.Add(Ui.Mat("Enemy_" + i, 0.9f - i * 0.08f, 0.3f + i * 0.05f, 0.2f + i * 0.07f));
    }

    /// <summary>
    /// One tile per CfgField row (as the game's reader reads them), named by its number, at its place.
    /// </summary>
    void MakeField()
    {
        DragonGrounds = Root("DragonGrounds").transform;
        // The read comes before the loop over Cfg.FieldDict, which runs on what the read left
        // there.
        Xml.CfgFieldRead();
        foreach (var row in Cfg.FieldDict.Values)
        {
            int no = row.No;
            // row.Pos is a local position under DragonGrounds. The tile's name is its config
            // number.
            GameObject tile = Ui.Go(no.ToString(), DragonGrounds, row.Pos);
            tile.tag = "DragonGrounds";
            tile.AddComponent<MeshRenderer>().material = Res.TileMaterialList[0];
            // The tile's top is 0.6 above its centre, where dragons stand (PosYNo * 0.2).
            tile.AddComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 2f);
            // The Field carries the row's config number and tile number.
            FieldController fc = tile.AddComponent<FieldController>();
            fc.Field = new Field { CfgFieldNo = no, TileNo = row.TileNo };
            tile.AddComponent<DragonGround>();
            tile.AddComponent<Outline>().enabled = false;
            tile.AddComponent<cakeslice.Toggle>();
        }

        // Empty roots that fill at run time. Dragons goes to Layer._dragons and BatchTiles to
        // Touch. FireList is kept only on this scene.
        Dragons = Root("Dragons").transform;
        FireList = Root("FireList").transform;
        BatchTiles = Root("BatchTiles").transform;

        GameObject arrow = Root("SelectArrow");
        arrow.AddComponent<MeshRenderer>().material = Ui.Mat("Arrow", 1f, 0.9f, 0.2f);
        arrow.AddComponent<Rotate>();
        // At the bottom of its bob (CVS_UI's loop runs between 1.7 and 1.4 from here).
        arrow.transform.position = new Vector3(0, 1.4f, 0);
        // The arrow starts hidden. MakeGame gives it to CVS_UI.
        arrow.SetActive(false);
        SelectArrow = arrow.transform;

        // Markers exist only for skills 1 and 3, the same two skills in DragPick's pick list.
        SkillMarker1 = SkillMarker("TRS_Skill_1", 1);
        SkillMarker3 = SkillMarker("TRS_Skill_3", 3);

        // The plane that a dragged skill marker is cast onto; on only while a skill is dragged.
        GameObject plane = Root("SkillPlane");
        // The plane is centred where the main camera looks: 80x80 across x and z and 0.02 thick.
        // It starts disabled.
        plane.transform.position = new Vector3(20, 0, 4);
        SkillPlane = plane.AddComponent<BoxCollider>();
        SkillPlane.size = new Vector3(80f, 0.02f, 80f);
        SkillPlane.enabled = false;
    }

    Transform SkillMarker(string name, int no)
    {
        // Each marker is an inactive root with its skill number, an SciFiRotation of (0,90,0) and
        // an empty SpriteRenderer.
        GameObject go = Root(name);
        Skill skill = go.AddComponent<Skill>();
        skill._no = no;
        go.AddComponent<SciFiRotation>().rotateVector = new Vector3(0, 90, 0);
        go.AddComponent<SpriteRenderer>();
        go.SetActive(false);
        return go.transform;
    }

    void MakeIntro()
    {
        // Intro, NickName and MapSelect start active. The editor, game, rank and share canvases
        // start hidden.
        GameObject root = Canvas("CVS_Intro", true);
        Intro = root.AddComponent<CVS_Intro>();
        Intro._cg = root.AddComponent<CanvasGroup>();
    }

    void MakeNickName()
    {
        GameObject root = Canvas("CVS_NickName", true);
        NickName = root.AddComponent<CVS_NickName>();
        // The nickname field and its Confirm button sit inside a 500x300 panel at (320,520).
        NickName.PN_Nick = Ui.Panel("PN_Nick", root.transform, true, 320, 520, 500, 300);
        NickName._inputField = Ui.Input("IF_Nick", NickName.PN_Nick.transform, 320, 540, null);
        Ui.Btn("BTN_Confirm", NickName.PN_Nick.transform, 320, 440, NickName.OnClickConfirm);
    }

    void MakeMapSelect()
    {
        GameObject root = Canvas("CVS_MapSelect", true);
        CVS_MapSelect ms = MapSelect = root.AddComponent<CVS_MapSelect>();
        // Empty arrays rather than null, so the screen starts with no tiles.
        ms.TileList = new Transform[0];
        ms.TileMeshList = new MeshRenderer[0];

        ms.PN_MapSelect = Ui.Panel("PN_MapSelect", root.transform, true);
        Transform pn = ms.PN_MapSelect.transform;
        // The screen's OnMakeCell fills each cell made from the prefab, and OnClickCell handles a
        // tapped cell.
        ms.ScrollOpti = Scroll("ScrollOpti", pn, 320, 120, MakeCellMinimap());
        ms.ScrollOpti.onMakeCell.AddListener(ms.OnMakeCell);
        ms.ScrollOpti.onClickCell.AddListener(ms.OnClickCell);

        Ui.Btn("BTN_Play", pn, 540, 260, ms.Play);
        Ui.Btn("BTN_NewEdit", pn, 100, 260, ms.NewEdit);
        Ui.Btn("BTN_MapShare", pn, 100, 900, ms.OnClickMapShare);
        Ui.Btn("BTN_Rank", pn, 240, 900, ms.OnShowLeaderBoard);
        Ui.Btn("BTN_Love", pn, 380, 900, ms.Love);
        Ui.Btn("BTN_Exit", pn, 560, 900, ms.OnClickExit);

        // Custom maps show Edit, Remove and Upload; base maps show their description.
        GameObject btnGroup = Ui.Rect("PN_BtnGroup", pn, 320, 200, 400, 60).gameObject;
        ms.PN_BtnGroup = btnGroup.AddComponent<CanvasGroup>();
        Ui.Btn("BTN_Edit", btnGroup.transform, 200, 200, ms.Edit);
        Ui.Btn("BTN_Remove", btnGroup.transform, 320, 200, ms.Remove);
        Ui.Btn("BTN_Upload", btnGroup.transform, 440, 200, ms.Upload);
        GameObject baseGroup = Ui.Rect("PN_BaseBtnGroup", pn, 320, 200, 400, 60).gameObject;
        ms.PN_BaseBtnGroup = baseGroup.AddComponent<CanvasGroup>();
        ms.TXT_BaseDesc = Ui.Label("TXT_BaseDesc", baseGroup.transform, 320, 200);

        ms.PN_Exit = Ui.Panel("PN_Exit", root.transform, false, 320, 480, 400, 240);
        // Yes calls the same OnClickExit that BTN_Exit calls.
        Ui.Btn("BTN_Yes", ms.PN_Exit.transform, 250, 440, ms.OnClickExit);
        // The lambda captures this local. No hides the panel made here even if ms.PN_Exit is later
        // reassigned.
        GameObject exit = ms.PN_Exit;
        Ui.Btn("BTN_No", ms.PN_Exit.transform, 390, 440, () => exit.SetActive(false));
        ms._love = Ui.Panel("PN_Love", root.transform, false, 320, 480, 400, 400);
    }

    void MakeMapEditor()
    {
        GameObject root = Canvas("CVS_MapEditor", false);
        // The model's Awake fills its tile list before the presenter's OnEnable reads it.
        M_MapEditor model = root.AddComponent<M_MapEditor>();
        // The model, view, presenter and screen all go on one canvas, in this order. The canvas is
        // inactive, so none of them is enabled yet.
        V_MapEditor view = root.AddComponent<V_MapEditor>();
        P_MapEditor p = root.AddComponent<P_MapEditor>();
        CVS_MapEditor ed = MapEditor = root.AddComponent<CVS_MapEditor>();
        Transform t = root.transform;
        // The screen knows the view and presenter, and the presenter knows the view and model. The
        // outline parts come from the camera built in MakeCameras.
        ed.View = view;
        ed.Presenter = p;
        ed.outlineCamera = OutlineCamera;
        ed.outline = OutlineCamera.GetComponent<OutlineEffect>();
        ed.outlineAni = OutlineCamera.GetComponent<OutlineAnimation>();
        p.View = view;
        p.Model = model;

        // The tile list sits at y 110. The screen fills each cell and handles taps.
        view.ScrollOpti = Scroll("ScrollOpti", t, 320, 110, MakeCellTile());
        view.ScrollOpti.onMakeCell.AddListener(ed.OnCellMake);
        view.ScrollOpti.onClickCell.AddListener(ed.OnClickCell);

        // The step label starts at "1/3".
        p.TXT_Step = Ui.Label("TXT_Step", t, 60, 920, "1/3");
        p.TXT_Desc = Ui.Label("TXT_Desc", t, 320, 920);
        p.BTN_Close = Ui.Btn("BTN_Close", t, 590, 920, ed.OnClickCloseBtn);
        Button next = Ui.Btn("BTN_Next", t, 560, 220, p.NextStep);
        // TXT_Next is a child of the Next button, on the same spot.
        p.TXT_Next = Ui.Label("TXT_Next", next.transform, 560, 220);
        // Only the GameObjects of Prev and EnemyTest are stored, not their Button components.
        p.GO_BtnPrev = Ui.Btn("BTN_Prev", t, 80, 220, p.PrevStep).gameObject;
        p.GO_BtnEnemyTest = Ui.Btn("BTN_EnemyTest", t, 320, 220, p.EnemyTest).gameObject;

        p.GO_Height = Ui.Rect("PN_Height", t, 320, 280, 400, 50).gameObject;
        // The 400x40 slider sits inside the 400x50 PN_Height row. Any change calls OnValueChange,
        // and the new value itself is dropped.
        view.SliderHeight = Ui.Rect("Slider", p.GO_Height.transform, 320, 280, 400, 40).gameObject.AddComponent<Slider>();
        view.SliderHeight.onValueChanged.AddListener(v => ed.OnValueChange());

        // The stage field sits at the same pixel as PN_Height. Its end-edit goes to StageCnt.
        InputField stage = Ui.Input("IF_Stage", t, 320, 280, p.StageCnt);
        p.GO_InputStage = stage.gameObject;

        // Two hidden panels. The description panel's Next advances a step, and the name panel's
        // field calls SetName on end-edit. Two objects are named BTN_Next, under different
        // parents.
        p.GO_PnDesc = Ui.Panel("PN_Desc", t, false, 320, 520, 520, 300);
        p._inputDesc = Ui.Input("IF_Desc", p.GO_PnDesc.transform, 320, 540, null);
        Ui.Btn("BTN_Next", p.GO_PnDesc.transform, 320, 440, p.NextStep);
        p.GO_PnName = Ui.Panel("PN_Name", t, false, 320, 520, 520, 300);
        p._IF_Name = Ui.Input("IF_Name", p.GO_PnName.transform, 320, 540, p.SetName);
        Ui.Btn("BTN_Save", p.GO_PnName.transform, 320, 440, p.SaveMap);
    }

    void MakeGame()
    {
        GameObject root = Canvas("CVS_UI", false);
        CVS_UI ui = Game = root.AddComponent<CVS_UI>();
        Transform t = root.transform;
        // The CanvasGroup on the root covers the whole game UI.
        ui._uiAll = root.AddComponent<CanvasGroup>();
        ui.BloomEffect = MainCamera.GetComponent<BloomOptimized>();
        ui.SelectArrow = SelectArrow;

        // Top bar.
        ui._textStage = Ui.Label("TXT_Stage", t, 320, 920);
        ui.PN_Hp = Ui.Rect("PN_Hp", t, 120, 900, 200, 40).gameObject;
        ui._imgHpBar = Ui.Rect("IMG_HpBar", ui.PN_Hp.transform, 120, 900, 200, 30).gameObject.AddComponent<Image>();
        ui._txtHp = Ui.Label("TXT_Hp", ui.PN_Hp.transform, 120, 900);
        ui._imgManaBar = Ui.Rect("IMG_ManaBar", t, 120, 860, 200, 30).gameObject.AddComponent<Image>();
        ui._txtMana = Ui.Label("TXT_Mana", t, 120, 860);
        // The gold label belongs to Data, not to CVS_UI.
        Data.TXT_Gold = Ui.Label("TXT_Gold", t, 520, 900);
        ui.TXT_Time = Ui.Label("TXT_Time", t, 520, 860);
        Ui.Btn("BTN_EnemyCreate", t, 560, 200, ui.OnClickEnemyCreate);

        // RpgMode sets the group's local y: 0 at the bar's place, 50 above it.
        ui.PN_BtnGroup = Ui.Rect("PN_BtnGroup", Ui.Rect("PN_BtnBar", t, 320, 780, 640, 60), 320, 780, 640, 60);
        // PN_BtnGroup is a child of PN_BtnBar at the same pixel, (320,780).
        Transform group = ui.PN_BtnGroup;
        Button speed = Ui.Btn("BTN_Speed", group, 60, 780, ui.OnClickSpeed);
        ui._txtSpeed = Ui.Label("TXT_Speed", speed.transform, 60, 780, "x1");
        // Auto starts off. Setting isOn before the listener means no change event fires here.
        ui.Toggle_Auto = Ui.Tgl("Toggle_Auto", group, 180, 780, false, ui.OnValueChangeToggle);
        Ui.Btn("BTN_Option", group, 580, 780, () => ui.OnClickOption(true));
        ui._BTN_Ads = Ui.Btn("BTN_Ads", group, 460, 780, ui.OnClickAds).gameObject;

        // Bottom: the egg and skill icons (DragPick's pointer area) and the stats panel that slides
        // in their place.
        RectTransform bottom = Ui.Rect("PN_Bottom", t, 320, 75, 640, 150);
        // One DragPick is stored both on this scene and as CVS_UI.CS_DragPick.
        DragPick dp = DragPick = ui.CS_DragPick = bottom.gameObject.AddComponent<DragPick>();
        ui._skill = Ui.Rect("PN_Skill", bottom, 320, 60, 640, 120);
        // 75 - 312 puts the stats panel's centre at y -237, below the screen's bottom edge.
        ui._stats = Ui.Rect("PN_Stats", bottom, 320, 75 - 312, 640, 120);
        ui.PN_Stats = ui._stats.gameObject.AddComponent<PN_Stats>();
        // Fill gives PN_Stats' empty plain fields child objects. It also makes IMG_Star an array
        // of four images.
        Ui.Fill(ui.PN_Stats, ("IMG_Star", 4));
        Ui.Btn("BTN_Upgrade", ui._stats, 450, 75 - 312, ui.OnClickUpgrade);
        Ui.Btn("BTN_Mix", ui._stats, 570, 75 - 312, ui.OnClickMix);

        RectTransform egg = Ui.Rect("Egg", ui._skill, 80, 60, 90, 90);
        egg.gameObject.AddComponent<Image>();
        Cell_Drag cellDrag = egg.gameObject.AddComponent<Cell_Drag>();
        // PN_Cell and PN_Info overlay the egg, and PN_Info starts hidden. Of the two TXT_Price
        // labels, the one under PN_Cell goes to CVS_UI and the one under PN_Info goes to
        // Cell_Drag.
        cellDrag.PN_Cell = Ui.Rect("PN_Cell", egg, 80, 60, 90, 90).gameObject;
        ui.TXT_Price = Ui.Label("TXT_Price", cellDrag.PN_Cell.transform, 80, 30);
        cellDrag.PN_Info = Ui.Rect("PN_Info", egg, 80, 60, 90, 90).gameObject;
        cellDrag.TXT_Price = Ui.Label("TXT_Price", cellDrag.PN_Info.transform, 80, 60);
        cellDrag.PN_Info.SetActive(false);

        // Mana and cool time per skill: skill 1 is 30 and 20, skill 2 is 40 and 30, skill 3 is 50
        // and 30.
        Cell_Skill s1 = SkillIcon("Skill_1", ui._skill, 330, 1, 30, 20);
        Cell_Skill s2 = SkillIcon("Skill_2", ui._skill, 440, 2, 40, 30);
        Cell_Skill s3 = SkillIcon("Skill_3", ui._skill, 550, 3, 50, 30);
        // Skill 2 sits in _Cell_Skill but not in the pick list. _beforePosList keeps the same
        // order: egg, skill 1, skill 3.
        dp._pickList = new List<RectTransform> { egg, (RectTransform)s1.transform, (RectTransform)s3.transform };
        // These are the world positions at build time: egg (80,60), skill 1 (330,60), skill 3
        // (550,60).
        dp._beforePosList = new[] { egg.position, s1.transform.position, s3.transform.position };
        dp._Cell_Skill = new[] { s1, s2, s3 };
        dp._RT_Skill = new RectTransform[3];
        dp._CG_Skill = new CanvasGroup[3];
        for (int i = 0; i < 3; i++)
        {
            // The bar that runs down while a skill lasts.
            dp._RT_Skill[i] = Ui.Rect("Bar_Skill_" + (i + 1), t, 320, 820 - i * 20, 600, 12);
            // The bars stack at y 820, 800 and 780 for i = 0, 1 and 2. Alpha 0 keeps them
            // invisible until shown.
            dp._CG_Skill[i] = dp._RT_Skill[i].gameObject.AddComponent<CanvasGroup>();
            dp._CG_Skill[i].alpha = 0;
        }
        dp._TRS_Skill_1 = SkillMarker1;
        dp._TRS_Skill_3 = SkillMarker3;
        dp.Coll_Skill = SkillPlane;
        // The egg costs 100 gold.
        dp._needGold = 100;

        // Panels.
        ui.GO_Option = Ui.Panel("PN_Option", t, false);
        Ui.Btn("BTN_GoMain", ui.GO_Option.transform, 320, 520, ui.OnClickGoMain);
        Ui.Btn("BTN_Close", ui.GO_Option.transform, 320, 400, () => ui.OnClickOption(false));
        // Bloom starts on.
        Ui.Tgl("Toggle_Bloom", ui.GO_Option.transform, 320, 640, true, ui.OnClickCameraEffect);

        ui.PN_Mission = Ui.Panel("PN_Mission", t, false);
        for (int i = 0; i < 3; i++)
        {
            // i is copied so each lambda gets 0, 1 or 2. A for-loop variable is shared, so
            // capturing i would hand every button 3.
            int no = i;
            Ui.Btn("BTN_Totem_" + i, ui.PN_Mission.transform, 160 + i * 160, 520, () => ui.OnClickTotem(no));
        }
        Ui.Btn("BTN_TotemTest", ui.PN_Mission.transform, 320, 400, ui.OnTotemTest);
        GameObject mission = ui.PN_Mission;
        Ui.Btn("BTN_Close", ui.PN_Mission.transform, 320, 300, () => mission.SetActive(false));
        // The Mission button sits in the top group at x 340. Its hidden check badge is at its
        // top-right, (370,800).
        Button missionBtn = Ui.Btn("BTN_Mission", group, 340, 780, () => mission.SetActive(true));
        ui.MissionCheck = Ui.Rect("MissionCheck", missionBtn.transform, 370, 800, 30, 30).gameObject;
        ui.MissionCheck.SetActive(false);

        ui.GO_TotemDesc = Ui.Panel("GO_TotemDesc", t, false, 320, 700, 500, 80);
        ui.GO_TotemDesc.AddComponent<CanvasGroup>();

        ui.PN_Result = Ui.Panel("PN_Result", t, false);
        Ui.Btn("BTN_GoMain", ui.PN_Result.transform, 320, 400, ui.OnClickGoMain);

        ui._PN_Ads = Ui.Panel("PN_Ads", t, false);
        // The ads panel gets its own PN_Ads component with a 500x400 content rect holding Watch
        // and Close.
        PN_Ads ads = ui._PN_Ads.AddComponent<PN_Ads>();
        ads._content = Ui.Rect("Content", ui._PN_Ads.transform, 320, 480, 500, 400).gameObject;
        Ui.Btn("BTN_Watch", ads._content.transform, 320, 480, ui.ShowRewardAds);
        GameObject adsPanel = ui._PN_Ads;
        Ui.Btn("BTN_Close", ads._content.transform, 320, 360, () => adsPanel.SetActive(false));

        ui.PN_MapDesc = Ui.Panel("PN_MapDesc", t, false, 320, 600, 520, 300);
        ui.TXT_MapDesc = Ui.Label("TXT_MapDesc", ui.PN_MapDesc.transform, 320, 620);
        GameObject mapDesc = ui.PN_MapDesc;
        Ui.Btn("BTN_Close", ui.PN_MapDesc.transform, 320, 500, () => mapDesc.SetActive(false));

        ui.PN_Help = Ui.Panel("PN_Help", t, false);
        GameObject help = ui.PN_Help;
        Ui.Btn("BTN_Close", ui.PN_Help.transform, 320, 200, () => help.SetActive(false));
    }

    Cell_Skill SkillIcon(string name, Transform parent, float x, int no, int needMana, int coolTime)
    {
        // The 90x90 icon sits at y 60 in the skill row.
        RectTransform rt = Ui.Rect(name, parent, x, 60, 90, 90);
        rt.gameObject.AddComponent<Image>();
        Cell_Skill cell = rt.gameObject.AddComponent<Cell_Skill>();
        cell._no = no;
        cell.NeedMana = needMana;
        cell.CoolTime = coolTime;
        // Fill must come before the next line, because TXT_Time exists only once Fill has made it.
        Ui.Fill(cell);
        cell.TXT_Time.gameObject.SetActive(false);
        return cell;
    }

    void MakeRank()
    {
        GameObject root = Canvas("CVS_Rank", false);
        // The two description labels and the MyRank row start hidden. The list wires only
        // OnMakeCell and has no click handler.
        CVS_Rank r = Rank = root.AddComponent<CVS_Rank>();
        Transform t = root.transform;
        r.TXT_Title = Ui.Label("TXT_Title", t, 320, 900);
        r.TXT_RankDesc = Ui.Label("TXT_RankDesc", t, 320, 860).gameObject;
        r.TXT_RankDesc.SetActive(false);
        r.TXT_Desc = Ui.Label("TXT_Desc", t, 320, 480).gameObject;
        r.TXT_Desc.SetActive(false);
        r.scrollOpti = Scroll("ScrollOpti", t, 320, 600, MakeCellRank());
        r.scrollOpti.onMakeCell.AddListener(r.OnMakeCell);
        GameObject my = Ui.Rect("MyRank", t, 320, 160, 600, 60).gameObject;
        r._myRank = my.AddComponent<Cell_Rank>();
        // Fill makes MyRank's plain fields as children of the row.
        Ui.Fill(r._myRank);
        my.SetActive(false);
        r.BTN_Close = Ui.Btn("BTN_Close", t, 590, 920, r.OnCLickCloseBtn);
    }

    void MakeMapShare()
    {
        GameObject root = Canvas("CVS_MapShare", false);
        CVS_MapShare sh = MapShare = root.AddComponent<CVS_MapShare>();
        root.AddComponent<CanvasGroup>();
        Transform t = root.transform;
        sh._title = Ui.Label("TXT_Title", t, 320, 920);
        sh.scroll = Scroll("ScrollOpti", t, 320, 500, MakeCellMapShare());
        sh.scroll.onMakeCell.AddListener(sh.OnCellMake);
        sh.scroll.onClickCell.AddListener(sh.OnCellClick);
        // _ScrollContent is the same Content rect the scroll itself uses.
        sh._ScrollContent = sh.scroll.content;
        sh._inputField = Ui.Input("IF_Search", t, 260, 840, null);
        Ui.Btn("BTN_Search", t, 460, 840, sh.OnSearch);

        Transform tabs = Ui.Rect("Tabs", t, 320, 780, 480, 60);
        for (int i = 0; i < 3; i++)
        {
            // Btn adds no listener for a null onClick. The next line adds one that needs tab. tab
            // is declared inside the loop, so each click passes its own tab, named "0", "1" or
            // "2".
            Transform tab = Ui.Btn(i.ToString(), tabs, 160 + i * 160, 780, null).transform;
            tab.GetComponent<Button>().onClick.AddListener(() => sh.OnClickTab(tab));
        }
        // The 150x10 mark starts under the first tab, at x 160.
        sh._active = Ui.Rect("TabMark", t, 160, 780, 150, 10);

        Ui.Btn("BTN_Hot", t, 80, 160, sh.OnReLoad);
        Ui.Btn("BTN_Down", t, 220, 160, sh.OnDownLoad);
        Ui.Btn("BTN_Rank", t, 360, 160, sh.OnClickReward);
        Ui.Btn("BTN_Play", t, 560, 160, sh.OnClickPlay);
        sh.BTN_Delete = Ui.Btn("BTN_Delete", t, 560, 240, sh.OnClickDell).gameObject;
        // Delete starts hidden.
        sh.BTN_Delete.SetActive(false);
        // Close leaves the shared maps for the map list.
        sh.BTN_Close = Ui.Btn("BTN_Close", t, 590, 920, () =>
        {
            // The screen hides itself, shows the map list's panel, then calls OnCloseBtn.
            // MapSelect is read at click time.
            sh.gameObject.SetActive(false);
            MapSelect.PN_MapSelect.SetActive(true);
            sh.OnCloseBtn();
        });
    }

    void MakeBackGround()
    {
        GameObject root = Root("CVS_BackGround");
        // The background is a world object, not a canvas, at z 60, in front of the main camera at
        // z -28.
        root.transform.position = new Vector3(20, 0, 60);
        BackGround = root.AddComponent<CVS_BackGround>();
        GameObject sky = Ui.Go("Sky", root.transform, Vector3.zero);
        BackGround.sprite = sky.AddComponent<SpriteRenderer>();
        // The night sprite is shown, and the day sprite is held in texture2D.
        BackGround.sprite.sprite = new Sprite { name = "Sky_Night" };
        BackGround.texture2D = new Sprite { name = "Sky_Day" };
        BackGround.Clouds = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Clouds sit at local x -40, -52, -64 and y 18, 21, 24, all at local z -10.
            GameObject cloud = Ui.Go("Cloud_" + i, root.transform, new Vector3(-40 - i * 12, 18 + i * 3, -10));
            cloud.AddComponent<SpriteRenderer>();
            BackGround.Clouds[i] = cloud.transform;
        }
    }

    /// <summary>
    /// A list view whose cells are made from the given prefab under its content.
    /// </summary>
    static ScrollOptimization Scroll(string name, Transform parent, float x, float y, GameObject cellPrefab)
    {
        // The list and its Content share the same 600x200 rect at (x,y).
        RectTransform rt = Ui.Rect(name, parent, x, y, 600, 200);
        ScrollOptimization so = rt.gameObject.AddComponent<ScrollOptimization>();
        so.content = Ui.Rect("Content", rt, x, y, 600, 200);
        so.cellPrefab = cellPrefab;
        return so;
    }
}
