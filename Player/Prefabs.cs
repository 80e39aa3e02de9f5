// Stand-in for the engine's prefab assets: the game's prefabs and pools built in code, with blank art.
using SciFiArsenal;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs (kept outside the scene) and the pools that clone them.
/// </summary>
public partial class Scene
{
    /// <summary>
    /// Type of the k-th dragon in each tier, for k from 0 to 4; the fifth dragon of tier 4 is the
    /// one exception and gets Hidden instead.
    /// </summary>
    static readonly eParticle_Type[] dragonTypes = { eParticle_Type.White, eParticle_Type.Red, eParticle_Type.Yello, eParticle_Type.Blue, eParticle_Type.Green };
    // Base damage by tier, scaled by type (yellow hits every 0.15 s, red four times, white chains, hidden all three).
    static readonly int[] tierDamage = { 40, 120, 360, 1080 };
    /// <summary>
    /// Indexed by the int value of a dragon's type, so every type a dragon can get must cast below
    /// 6; MakeDragon multiplies the entry by tierDamage and truncates, e.g. tier 3 with a type
    /// casting to 2 gives (int)(360 × 0.25) = 90.
    /// </summary>
    static readonly float[] typeDamage = { 0.8f, 0.5f, 0.25f, 1f, 1.2f, 0.25f };

    /// <summary>
    /// Only records the name and the prefab as a PoolInfo in Pool.PoolList; no clone is made here.
    /// </summary>
    void PoolOf(string name, GameObject prefab)
    {
        Pool.PoolList.Add(new PoolInfo { name = name, prefab = prefab });
    }

    /// <summary>
    /// The RectTransform is added first so that the cast on the next line finds it as the object's
    /// transform; the prefab is then sized w by h.
    /// </summary>
    static GameObject UiPrefab(string name, float w, float h)
    {
        GameObject go = GameObject.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// Builds every prefab once: the enemies and bosses, the twenty dragons and three totems, then
    /// the pooled effects, texts and tiles. Res.EnemyMaterialList must already hold a material,
    /// since MakeEnemy reads its first entry.
    /// </summary>
    void MakePrefabs()
    {
        // Order matters: MakeEnemy starts each bar on index 2 (Hp_Full) and hands the whole array
        // over as the enemy's colour list.
        Material[] hpColors = { Ui.Mat("Hp_Mid", 1f, 0.85f, 0.1f), Ui.Mat("Hp_Low", 0.9f, 0.15f, 0.1f), Ui.Mat("Hp_Full", 0.2f, 0.85f, 0.2f) };

        // Only the common enemy, number 0, is pooled; the bosses are kept as single prefabs.
        PoolOf("Enemy", MakeEnemy("Enemy", 0, hpColors));
        // Boss n lands at index n - 1 of Res.EnemyObjectList only if the list is empty before this
        // runs.
        for (int n = 1; n <= 7; n++)
            Res.EnemyObjectList.Add(MakeEnemy("Boss_" + n, n, hpColors));
        Res.SpecialBoss = MakeEnemy("Boss_99", 99, hpColors);

        // Dragon numbers run 1 to 20 across the tiers, e.g. tier 3 with k = 2 gives (3 - 1) × 5 +
        // 2 + 1 = 13; each tier's five go to their own list in Data.
        for (int tier = 1; tier <= 4; tier++)
        {
            for (int k = 0; k < 5; k++)
            {
                // The last tier-4 dragon (20) is the hidden one.
                GameObject dragon = MakeDragon((tier - 1) * 5 + k + 1, tier, tier == 4 && k == 4 ? eParticle_Type.Hidden : dragonTypes[k]);
                (tier == 1 ? Data._dragon1List : tier == 2 ? Data._dragon2List : tier == 3 ? Data._dragon3List : Data._dragon4List).Add(dragon);
            }
        }
        // Totems 70, 60 and 80 belong to missions 0, 1 and 2.
        foreach (int no in new[] { 70, 60, 80 })
            Data.Totem.Add(MakeTotem(no));

        // Like the dragons' events, HatchEnd is raised at time 1 of the Hatch clip.
        GameObject egg = GameObject.CreatePrefab("Egg");
        egg.AddComponent<Egg>();
        egg.AddComponent<MeshRenderer>();
        egg.AddComponent<Animator>().AddEvent("Hatch", 1f, "HatchEnd");
        PoolOf("Egg", egg);

        // Each floating text is pooled under the same name its prefab carries.
        PoolOf("CVS_Gold", MakeFloatingText<CVS_Gold>("CVS_Gold"));
        PoolOf("CVS_Critical", MakeFloatingText<CVS_Critical>("CVS_Critical"));

        // The toast keeps its CanvasGroup in CVS_Group and its message label under the background;
        // Runner prints that label's text for each new toast it finds in Layer.ToastList.
        GameObject toast = UiPrefab("CVS_Toast", 560, 70);
        toast.AddComponent<Canvas>();
        CVS_Toast ct = toast.AddComponent<CVS_Toast>();
        ct.CVS_Group = toast.AddComponent<CanvasGroup>();
        ct.IMG_Bg = Ui.Rect("IMG_Bg", toast.transform, 0, 0, 560, 70);
        ct.IMG_Bg.gameObject.AddComponent<Image>();
        ct.TXT_Msg = Ui.Label("TXT_Msg", ct.IMG_Bg, 0, 0);
        PoolOf("CVS_Toast", toast);

        GameObject road = UiPrefab("CVS_RoadNumber", 100, 100);
        road.AddComponent<Canvas>();
        // Only the number label is wired into the script.
        road.AddComponent<CVS_RoadNumber>().TXT_Number = Ui.Label("TXT_Number", road.transform, 0, 0);
        PoolOf("CVS_RoadNumber", road);

        // Just a sized canvas with an image and no script of its own.
        GameObject mix = UiPrefab("CVS_MixUp", 100, 100);
        mix.AddComponent<Canvas>();
        mix.AddComponent<Image>();
        PoolOf("CVS_MixUp", mix);

        GameObject batch = GameObject.CreatePrefab("BatchTile");
        batch.AddComponent<SpriteRenderer>();
        PoolOf("BatchTile", batch);

        GameObject blood = GameObject.CreatePrefab("Blood_Particle");
        blood.AddComponent<ParticleSystem>();
        blood.AddComponent<Blood_Particle>();
        PoolOf("Blood_Particle", blood);

        GameObject mana = GameObject.CreatePrefab("Mana");
        // The mana mesh gets a material of its own, made here rather than shared.
        mana.AddComponent<MeshRenderer>().material = Ui.Mat("Mana", 0.3f, 0.5f, 1f);
        mana.AddComponent<Mana>();
        PoolOf("Mana", mana);

        // Every eParticle_Type value, Hidden included, gets an attack effect, pooled under the
        // name Data.ReplaceParticleType returns rather than the Atk_ name the prefab itself
        // carries.
        foreach (eParticle_Type type in System.Enum.GetValues(typeof(eParticle_Type)))
            PoolOf(Data.ReplaceParticleType(type), MakeAttackEffect(type));
    }

    /// <summary>
    /// Builds one enemy or boss: speed 1.5, body material from the first entry of
    /// Res.EnemyMaterialList, an HP bar 1.2 above flattened to a tenth in height and depth, and
    /// three effect children that start hidden.
    /// </summary>
    GameObject MakeEnemy(string name, int no, Material[] hpColors)
    {
        GameObject go = GameObject.CreatePrefab(name);
        Enemy e = go.AddComponent<Enemy>();
        e._no = no;
        e._speed = 1.5f;
        e._ani = go.AddComponent<Animator>();
        e._mesh = Ui.Go("Body", go.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        e._mesh.material = Res.EnemyMaterialList[0];
        GameObject bar = Ui.Go("HpBar", go.transform, new Vector3(0, 1.2f, 0));
        bar.transform.localScale = new Vector3(1f, 0.1f, 0.1f);
        e._hpRender = bar.AddComponent<MeshRenderer>();
        e._hpRender.material = hpColors[2];
        e._colorList = hpColors;
        e.ShieldEffect = Ui.Go("ShieldEffect", go.transform, Vector3.zero);
        e.SlowEffect = Ui.Go("SlowEffect", go.transform, Vector3.zero);
        e.Skill3Effect = Ui.Go("Skill3Effect", go.transform, Vector3.zero);
        e.ShieldEffect.SetActive(false);
        e.SlowEffect.SetActive(false);
        e.Skill3Effect.SetActive(false);
        // Chosen by name: Boss_1 to Boss_7 and Boss_99 get the Animation and Boss components,
        // while the pooled Enemy does not.
        if (name.StartsWith("Boss"))
        {
            go.AddComponent<Animation>();
            go.AddComponent<Boss>();
        }
        return go;
    }

    /// <summary>
    /// Sets the dragon's number, tier (kept in _star), type and stats, then its animator events and
    /// attack parts; range grows 0.5 per tier above 1, so tier 4 reaches 6.5.
    /// </summary>
    GameObject MakeDragon(int no, int tier, eParticle_Type type)
    {
        GameObject go = GameObject.CreatePrefab("Dragon_" + no);
        Dragon d = go.AddComponent<Dragon>();
        d._no = no;
        d._star = tier;
        d._type = type;
        // Truncated toward zero after scaling, e.g. tier 2 with a type casting to 4 gives
        // (int)(120 × 1.2) = 144.
        d._ad = (int)(tierDamage[tier - 1] * typeDamage[(int)type]);
        d._range = 5f + 0.5f * (tier - 1);
        d._speed = 1f;
        go.AddComponent<AudioSource>();
        go.AddComponent<MeshRenderer>();
        // Animation events: "Init" when the spawn clip ends, "AtkParticleOn" at each attack while
        // AtkIng is on.
        d._ani = go.AddComponent<Animator>();
        d._ani.AddEvent("Init", 1f, "Init");
        d._ani.AddEvent("AtkIng", 1f, "AtkParticleOn");

        // The attack part points back at its dragon and gets the scene's FireList; its fire point
        // and beam sit at the same offset, 1 up and 0.5 ahead.
        AtkParticle atk = d._atkParticle = go.AddComponent<AtkParticle>();
        atk._dragon = d;
        atk._firePoint = Ui.Go("FirePoint", go.transform, new Vector3(0, 1f, 0.5f)).transform;
        atk._fireList = FireList;
        atk._yellowParticle = Ui.Go("Beam", go.transform, new Vector3(0, 1f, 0.5f)).AddComponent<particleAttractorLinear>();
        return go;
    }

    /// <summary>
    /// A totem reuses the Dragon component but sets only its number and animator: no tier, type,
    /// damage, range or attack part.
    /// </summary>
    GameObject MakeTotem(int no)
    {
        GameObject go = GameObject.CreatePrefab("Totem_" + no);
        Dragon d = go.AddComponent<Dragon>();
        d._no = no;
        d._ani = go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// A number that floats up over the field (gold or a hit), on a world-space canvas.
    /// </summary>
    static GameObject MakeFloatingText<T>(string name) where T : Component
    {
        // Only CVS_Gold and CVS_Critical get their group and label wired, into fields of the same
        // names; any other T is added but left unwired.
        GameObject go = UiPrefab(name, 200, 100);
        go.AddComponent<Canvas>();
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        Text text = Ui.Label("TXT_Value", go.transform, 0, 0);
        T c = go.AddComponent<T>();
        if (c is CVS_Gold gold)
        {
            gold._group = group;
            gold._textGold = text;
        }
        else if (c is CVS_Critical cri)
        {
            cri._group = group;
            cri._textGold = text;
        }
        return go;
    }

    /// <summary>
    /// One attack effect per type: the projectile (Fire) with its shot; the thunder one a light
    /// that fades.
    /// </summary>
    static GameObject MakeAttackEffect(eParticle_Type type)
    {
        GameObject go = GameObject.CreatePrefab("Atk_" + type);
        go.AddComponent<ParticleSystem>();
        if (type == eParticle_Type.White)
        {
            // The thunder strikes where it is put, no projectile: only its light, which fades and
            // takes the whole effect with it.
            go.AddComponent<Light>().intensity = 2f;
            go.AddComponent<SciFiLightFade>();
            return go;
        }
        // Every type but White gets a Fire carrying that type and a child Shot particle at 0.3
        // scale.
        Fire fire = go.AddComponent<Fire>();
        fire._type = type;
        GameObject shot = Ui.Go("Shot", go.transform, Vector3.zero);
        shot.AddComponent<ParticleSystem>();
        shot.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        fire._shot = shot;
        return go;
    }

    // The list cells. A cell's Button is what ScrollOptimization wires to the click-cell event.

    static GameObject CellPrefab<T>(string name, float w, float h, out T cell) where T : Component
    {
        // Every cell is a sized image with a Button; the cell script T is added last and returned
        // through cell so the caller can wire its parts.
        GameObject go = UiPrefab(name, w, h);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        cell = go.AddComponent<T>();
        return go;
    }

    /// <summary>
    /// A minimap of the 8x10 field: images named by field number, placed as the tiles are.
    /// </summary>
    static Transform MiniMap(Transform parent)
    {
        // Eighty 11-pixel squares on a 12-pixel pitch centred on the map: i % 8 is the column and
        // i / 8 the row, so square 0 sits at (-42, -54) and square 79 at (42, 54), rows rising
        // upward; each starts white at 0.2 alpha.
        RectTransform map = Ui.Rect("IMG_MiniMap", parent, 0, 0, 96, 120);
        for (int i = 0; i < 80; i++)
            Ui.Rect(i.ToString(), map, (i % 8 - 3.5f) * 12, (i / 8 - 4.5f) * 12, 11, 11).gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0.2f);
        return map;
    }

    static GameObject MakeCellMinimap()
    {
        // The minimap sits inside its background, with the memo below and the map id above.
        GameObject go = CellPrefab("Cell_Minimap", 140, 170, out Cell_Minimap cell);
        cell.IMG_MiniMapBg = Ui.Rect("IMG_MiniMapBg", go.transform, 0, 10, 130, 150);
        cell.IMG_MiniMapBg.gameObject.AddComponent<Image>();
        cell.IMG_MiniMap = MiniMap(cell.IMG_MiniMapBg);
        cell.TXT_Memo = Ui.Label("TXT_Memo", go.transform, 0, -70);
        cell.TXT_MapId = Ui.Label("TXT_MapId", go.transform, 0, 60);
        return go;
    }

    static GameObject MakeCellTile()
    {
        // A fresh clone shows only the thumbnail: the description, road count and check mark start
        // hidden, and so does the whole wave row built below.
        GameObject go = CellPrefab("Cell_Tile", 120, 140, out Cell_Tile cell);
        cell.GO_Map = Ui.Rect("GO_Map", go.transform, 0, 0, 120, 140).gameObject;
        cell.IMG_ThumTile = Ui.Rect("IMG_ThumTile", cell.GO_Map.transform, 0, 10, 100, 100).gameObject.AddComponent<Image>();
        cell.TXT_Desc = Ui.Label("TXT_Desc", cell.GO_Map.transform, 0, -50);
        cell.TXT_Desc.gameObject.SetActive(false);
        cell.TXT_RoadCnt = Ui.Label("TXT_RoadCnt", cell.GO_Map.transform, 0, 10);
        cell.TXT_RoadCnt.gameObject.SetActive(false);
        cell.GO_Check = Ui.Rect("GO_Check", cell.GO_Map.transform, 40, 50, 30, 30).gameObject;
        cell.GO_Check.SetActive(false);

        // The wave row: number, HP, gold and the boss switch, each edit going to the cell.
        cell.GO_EnemyInfo = Ui.Rect("GO_EnemyInfo", go.transform, 0, 0, 600, 60).gameObject;
        Transform info = cell.GO_EnemyInfo.transform;
        cell.TXT_StageNo = Ui.Label("TXT_StageNo", info, -250, 0);
        // Edits reach the cell through HpEdit, GoldEdit and BossEdit; the boss toggle starts off.
        cell._input_Hp = Ui.Input("IF_Hp", info, -80, 0, cell.HpEdit);
        cell._input_Gold = Ui.Input("IF_Gold", info, 100, 0, cell.GoldEdit);
        cell._toggle_Boss = Ui.Tgl("Toggle_Boss", info, 250, 0, false, cell.BossEdit);
        cell.GO_EnemyInfo.SetActive(false);
        return go;
    }

    static GameObject MakeCellRank()
    {
        GameObject go = CellPrefab("Cell_Rank", 600, 60, out Cell_Rank cell);
        // Three labels in a row: rank at the left, name in the middle, score at the right.
        cell.TXT_Rank = Ui.Label("TXT_Rank", go.transform, -250, 0);
        cell.TXT_Nick = Ui.Label("TXT_Nick", go.transform, 0, 0);
        cell.TXT_Score = Ui.Label("TXT_Score", go.transform, 220, 0);
        return go;
    }

    static GameObject MakeCellMapShare()
    {
        GameObject go = CellPrefab("Cell_MapShare", 600, 160, out Cell_MapShare cell);
        cell.IMG_MiniMap = MiniMap(go.transform);
        cell.IMG_MiniMap.position = new Vector3(-220, 0, 0);
        cell.TXT_MapId = Ui.Label("TXT_MapId", go.transform, -60, 50);
        cell.TXT_MapName = Ui.Label("TXT_MapName", go.transform, 120, 50);
        // The LB_ labels carry fixed captions, with the matching TXT_ values in the column beside
        // them.
        cell.LB_PlayCnt = Ui.Label("LB_PlayCnt", go.transform, -60, 0, "Plays");
        cell.TXT_PlayCnt = Ui.Label("TXT_PlayCnt", go.transform, 120, 0);
        cell.LB_Nick = Ui.Label("LB_Nick", go.transform, -60, -50, "By");
        cell.TXT_Nick = Ui.Label("TXT_Nick", go.transform, 120, -50);
        return go;
    }
}
