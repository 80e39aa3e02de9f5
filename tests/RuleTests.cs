/*
 * Tests the game rules end to end through the Game harness. Each case seeds saved prefs or map
 * files, starts a map with Play, and drives input through Run script lines. Wait, Frames and Wave
 * advance time and spawning. Assertions then read the data object (D), the UI (UI) and the scene
 * singletons (S). Every Game sits in a using scope, so it is disposed at the end of its case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Each case seeds a stage and starts one wave. The enemy it spawns must show the HP, gold and
    /// scale for the next stage. The last case expects exactly int.MaxValue at stage 169, so the
    /// growth has to clamp there rather than wrap.
    /// </summary>
    [Fact]
    public void EndlessWaveHpGoldAndScale()
    {
        // Plain, a boss (x10), from stage 39 on (x (i/10)*3), from 100 on (x (i/50)*(i/100)*2).
        var cases = new[] { (0, 150, 10, 1f), (9, 30000, 100, 1.59f), (39, 4320000, 200, 1.89f), (100, 38178000, 60, 1.5f), (169, int.MaxValue, 900, 2f) };
        // Worked case: a seeded stage of 0 gives UI stage 1 and an enemy with 150 HP, 10 gold and
        // scale 1.
        foreach ((int stage, int hp, int gold, float scale) in cases)
        {
            using Game g = new Game(Game.Seed("Stage", stage));
            // Map 2 is the endless map; its stage and tile keys are the ones seeded here.
            g.Play(2);
            g.Wave();
            // The short wait lets the first enemy of the wave spawn before _enemyList[0] is read.
            g.Wait(0.1f);
            Enemy e = g.D._enemyList[0].GetComponent<Enemy>();
            Assert.Equal((hp, gold, stage + 1), (e._hp_, e._gold, g.UI._stage));
            Assert.Equal(scale, e.transform.localScale.x, 3);
        }
        // After HP loss the wave steps back two stages.
        using (Game g = new Game(Game.Seed("Stage", 5)))
        {
            g.Play(2);
            // SetHp adds its argument, so -1 counts as an HP loss. The stage then goes from seeded
            // 5 back to 4 instead of on to 6, HP resets to 20, and the enemy has stage-4 HP of 150
            // * 4.
            g.D.SetHp(-1);
            g.Wave();
            g.Wait(0.1f);
            Assert.Equal((4, 20, 150 * 4), (g.UI._stage, g.D._userHp, g.D._enemyList[0].GetComponent<Enemy>()._hp_));
        }
    }

    [Fact]
    public void EndlessSellOffsAt30And100()
    {
        // Gold 100, with dragon numbers 1, 2, 6, 11 and 16 on five tiles. Only the first two are
        // removed at stage 30; all but 16 are removed at stage 100.
        using (Game g = new Game(Game.Seed("Gold", 100, "Tile_73", 1, "Tile_65", 2, "Tile_57", 6, "Tile_74", 11, "Tile_66", 16)))
        {
            g.Play(2);
            // The stage-30 unlock clears tiles 73 and 65 and marks their saved keys -1. It leaves
            // gold and the egg price both at 300.
            g.Run("call CVS_UI.OpenStage30");
            g.Toast("sell_level1");
            Assert.Null(g.On(73));
            Assert.Null(g.On(65));
            Assert.Equal(-1, PlayerPrefs.GetInt("Tile_73"));
            Assert.Equal((300, "300"), (g.D._userGold, g.UI.TXT_Price.text));
            // An egg now costs the whole 300 and hatches at two stars.
            g.Run("drag Egg 49");
            Assert.Equal((2, 0), (g.On(49)._star, g.D._userGold));
            // Calling OpenStage30 a second time must not toast again, so the count stays at 1. The
            // stage-100 unlock then leaves only dragon 16 and raises gold to 1500 and the egg
            // price to 2700.
            g.Run("call CVS_UI.OpenStage30", "call CVS_UI.OpenStage100");
            Assert.Equal(1, g.Count("toast: " + Game.T("sell_level1")));
            g.Toast("sell_level4");
            Assert.Equal(new[] { 16 }, g.D._myDragonList.Select(d => d._no));
            Assert.Equal((300 + 300 + 900, "2700"), (g.D._userGold, g.UI.TXT_Price.text));
            // SetGold adds, so 1500 + 1200 reaches exactly the 2700 price. The egg spends it all
            // and hatches at four stars.
            g.D.SetGold(1200);
            g.Run("drag Egg 49");
            Assert.Equal((4, 0), (g.On(49)._star, g.D._userGold));
        }
        // A saved stage of 100 or more applies the sell-off silently.
        using (Game g = new Game(Game.Seed("Stage", 100, "Tile_73", 6)))
        {
            g.Play(2);
            Assert.Null(g.On(73));
            Assert.Equal(2700, g.S.DragPick._needGold);
            Assert.DoesNotContain("toast:", g.Out);
            // The stage-30 unlock counts as done too: a wave start keeps the price, with no toast.
            g.Wave();
            Assert.Equal(2700, g.S.DragPick._needGold);
            Assert.DoesNotContain("toast: " + Game.T("sell_level1"), g.Out);
        }
    }

    /// <summary>
    /// Tiles 73, 65 and 57 hold dragon 11, tile 74 holds 16, and tiles 66 and 58 hold 2. No mix
    /// mark exists on tile 66 before any selection.
    /// </summary>
    [Fact]
    public void MergeNeedsASelectionBelowTierFour()
    {
        using Game g = new Game(Game.Seed("Tile_73", 11, "Tile_65", 11, "Tile_57", 11, "Tile_74", 16, "Tile_66", 2, "Tile_58", 2));
        g.Play(2);
        Assert.Null(g.Tile(66).GetComponent<DragonGround>().CVS_MixUp);
        // Mix with nothing selected does nothing. Selecting 74 and mixing leaves dragon 16 in
        // place with all six dragons still there.
        g.Run("call CVS_UI.OnClickMix", "tap 74", "call CVS_UI.OnClickMix");
        Assert.Equal(16, g.On(74)._no);
        Assert.Equal(6, g.D._myDragonList.Count);
        // Merging from 73 gives a four-star dragon and empties 65. It adds one to mission slot 2,
        // saved as Mission_2, without a toast.
        g.Run("tap 73", "call CVS_UI.OnClickMix");
        Assert.Equal(4, g.On(73)._star);
        Assert.Null(g.On(65));
        Assert.Equal(new[] { 0, 0, 1 }, g.D._missionCountList);
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_2"));
        Assert.DoesNotContain("toast:", g.Out);
        // A mark turned off while it grows stays still in the pool.
        DragonGround ground = g.Tile(58).GetComponent<DragonGround>();
        // The mark starts growing. Turning it off 0.1 s later must freeze its scale for the next
        // second and log no "Tween stopped".
        ground.OnMixUi();
        Transform mark = ground.CVS_MixUp.transform;
        g.Wait(0.1f);
        ground.OffMixUi();
        float scale = mark.localScale.x;
        g.Wait(1);
        Assert.Equal(scale, mark.localScale.x);
        Assert.DoesNotContain("Tween stopped", g.Out);
    }

    /// <summary>
    /// Three upgrades of type 0 cost 25, 28 and 31, and the next price shown is 34, so each level
    /// adds 3. The white dragon's AD grows by (int)(AD * 0.05) per level. The red dragon, a
    /// different type, keeps its AD.
    /// </summary>
    [Fact]
    public void UpgradePriceRisesPerLevelAndType()
    {
        using Game g = new Game(Game.Seed("Gold", 1000, "Tile_73", 6, "Tile_65", 7));
        g.Play(2);
        int white = g.D._dragon2List[0].GetComponent<Dragon>()._ad, red = g.D._dragon2List[1].GetComponent<Dragon>()._ad;
        g.Run("tap 73", "call CVS_UI.OnClickUpgrade", "call CVS_UI.OnClickUpgrade", "call CVS_UI.OnClickUpgrade");
        // The wait lets the upgrades reach the dragons before their AD is read.
        g.Wait(0.3f);
        Assert.Equal(1000 - 25 - 28 - 31, g.D._userGold);
        Assert.Equal(new[] { 3, 0, 0, 0, 0, 0 }, g.D.DragonUpgradeData);
        Assert.Equal("34", g.UI.PN_Stats.TXT_Price.text);
        Assert.Equal(white + (int)(white * 0.05f) * 3, g.On(73)._ad);
        Assert.Equal(red, g.On(65)._ad);
        Assert.Equal(3, PlayerPrefs.GetInt("Upgrade_0"));
    }

    /// <summary>
    /// Plays the default map, whose missions are not saved. Mission_0 must stay missing, and the -7
    /// fallback is the only value that proves it.
    /// </summary>
    [Fact]
    public void MissionsCountTiersTwoToFourAndTotemsNeedAFreeTile()
    {
        using Game g = new Game();
        g.Play();
        g.Run("drag Egg 58");
        // Ten added dragon numbers give counts 5, 1 and 1, and the mission mark turns on.
        foreach (int no in new[] { 3, 6, 6, 6, 6, 6, 6, 11, 20, 21 })
            g.Run("call MN_Data.MissionDragonAdd " + no);
        Assert.Equal(new[] { 5, 1, 1 }, g.D._missionCountList);
        Assert.True(g.UI.MissionCheck.activeSelf);
        Assert.Equal(-7, PlayerPrefs.GetInt("Mission_0", -7));
        // Totem 1 does not enter placement mode. Totem 0 does, and the tap on 68 ends it without
        // putting anything there.
        g.Run("click CVS_UI/BTN_Mission", "click CVS_UI/PN_Mission/BTN_Totem_1");
        Assert.False(g.S.Touch.isBatchTile);
        g.Run("click CVS_UI/PN_Mission/BTN_Totem_0", "tap 68");
        Assert.Null(g.On(68));
        Assert.False(g.S.Touch.isBatchTile);
        // Placing a totem on the occupied tile 58 toasts "already". It keeps the dragon below 6
        // and the mission count at 5.
        g.Run("click CVS_UI/BTN_Mission", "click CVS_UI/PN_Mission/BTN_Totem_0", "tap 58");
        g.Toast("already");
        Assert.True(g.On(58)._no < 6);
        Assert.Equal(5, g.D._missionCountList[0]);
    }

    /// <summary>
    /// Nothing from the default map may reach prefs: gold, stage, the tile or the upgrade of the
    /// dragon's type. -7 marks a missing key.
    /// </summary>
    [Fact]
    public void OnlyTheEndlessMapIsSaved()
    {
        using Game g = new Game();
        g.Play();
        g.Run("drag Egg 58", "tap 58", "call CVS_UI.OnClickUpgrade");
        g.Wave();
        g.Wait(30);
        Assert.Equal(new string[0], new[] { "Gold", "Stage", "Tile_58", "Upgrade_" + (int)g.On(58)._type }.Where(k => PlayerPrefs.GetInt(k, -7) != -7));
        // On the endless map, one egg saves gold 200 and the tile's dragon number. A 45 s wave
        // then saves the current gold and stage 1.
        g.Run("call CVS_UI.OnClickGoMain");
        g.Play(2);
        g.Run("drag Egg 58");
        int no = g.On(58)._no;
        Assert.Equal((200, no), (PlayerPrefs.GetInt("Gold"), PlayerPrefs.GetInt("Tile_58")));
        g.Wave();
        g.Wait(45);
        Assert.Equal((g.D._userGold, 1), (PlayerPrefs.GetInt("Gold"), PlayerPrefs.GetInt("Stage")));
    }

    /// <summary>
    /// Saves a map twice. The first call gives a name, stage count 12, a path and a description.
    /// The second gives only the lists, which writes name "null", count -1 and a timestamped Map_
    /// file.
    /// </summary>
    [Fact]
    public void MapXmlReadAndWrite()
    {
        using Game g = new Game();
        MN_Xml x = g.S.Xml;
        List<Field> fields = new List<Field> { new Field { CfgFieldNo = 5, TileNo = 2, PosYNo = 3 }, new Field { CfgFieldNo = 6, TileNo = 3 } };
        List<Road> roads = new List<Road> { new Road { CfgFieldNo = 6 }, new Road { CfgFieldNo = 5 } };
        List<EnemyInfo> waves = new List<EnemyInfo> { new EnemyInfo { _hp = 10, _gold = 2, _isBoss = true }, new EnemyInfo { _no = 1, _hp = 20, _gold = 3 } };
        string file = Path.Combine(g.Dir, "CustomMap", "X.xml");
        x.SaveMapXml(fields, roads, waves, "X", 12, file, "D");
        x.SaveMapXml(fields, roads, waves);
        // No description, and a boss mark other than 1.
        File.WriteAllText(Path.Combine(g.Dir, "CustomMap", "Y.xml"), Regex.Replace(File.ReadAllText(file), "<desc>D</desc>", "").Replace("<name>X</name>", "<name>Y</name>").Replace("ib=\"1\"", "ib=\"2\""));
        x.BaseLoadXml();
        Map m = g.D.mapList[g.Cell("X")];
        // Sig joins name, stage count, description, fields (CfgFieldNo:TileNo:PosYNo), roads and
        // waves (_no:_hp:_gold:_isBoss) with semicolons. A field without PosYNo reads back as 0.
        Assert.Equal("X;12;D;5:2:3,6:3:0;6,5;0:10:2:True,1:20:3:False", MapJobs.Sig(m));
        // A road takes the x and z of its field's tile, with y fixed at 1.26.
        Assert.Equal(new Vector3(g.Tile(6).position.x, 1.26f, g.Tile(6).position.z), m.roadList[0].Pos);
        Map n = g.D.mapList[g.Cell("null")];
        Assert.Equal("null;-1;;5:2:3,6:3:0;6,5;0:10:2:True,1:20:3:False", MapJobs.Sig(n));
        Assert.Matches(@"[/\\]CustomMap[/\\]Map_\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d\.xml$", n._url);
        Assert.Equal("Y;12;;5:2:3,6:3:0;6,5;0:10:2:False,1:20:3:False", MapJobs.Sig(g.D.mapList[g.Cell("Y")]));
        Assert.Throws<FormatException>(() => x.Decompress("not base64!"));
        // The field grid reads the same under a culture with a decimal comma.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        Vector3 pos = MN_Cfg.Instance.GetCfgField(6).Pos;
        CultureInfo.CurrentCulture = comma;
        try { x.CfgFieldRead(); }
        finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
        Assert.Equal(pos, MN_Cfg.Instance.GetCfgField(6).Pos);
    }

    [Fact]
    public void EditorStepsAndRefusals()
    {
        // Writes map E with every wave element stripped, so the editor starts with no stages.
        string dir = Game.Seed();
        Directory.CreateDirectory(Path.Combine(dir, "CustomMap"));
        File.WriteAllText(Path.Combine(dir, "CustomMap", "E.xml"), Regex.Replace(Game.MapXml("E", -1), "<wave [^>]*/>", ""));
        using Game g = new Game(dir);
        P_MapEditor p = g.S.MapEditor.Presenter;
        g.Wait(5);
        // A base map (0, selected at start) is not edited.
        g.Run("click CVS_MapSelect/BTN_Edit");
        // Map 0, selected at start, is a base map. Edit is refused with a toast and the editor
        // stays closed.
        g.Toast("map_base_desc");
        Assert.False(g.S.MapEditor.gameObject.activeSelf);
        g.Run("click CVS_MapSelect/BTN_NewEdit");
        g.Wait(5);
        // Saving a new empty map toasts map_create_5 and writes no Map_ file.
        g.Run("call MN_Xml.SaveCustomField");
        g.Toast("map_create_5");
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "CustomMap"), "Map_*"));
        g.Run("click CVS_MapEditor/BTN_Close");
        g.Select(g.Cell("E"));
        // Two Next clicks reach the wave step (step 2) with a stage count of 0.
        g.Run("click CVS_MapSelect/BTN_Edit", "click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/BTN_Next");
        Assert.Equal((2, 0), (p._step, p._stageCnt));
        // An empty stage count is refused: the step stays 2 and the description panel stays
        // closed.
        g.Run("type CVS_MapEditor/IF_Stage", "click CVS_MapEditor/BTN_Next");
        g.Toast("map_create_6");
        Assert.Equal((2, 0), (p._step, p._stageCnt));
        Assert.False(p.GO_PnDesc.activeSelf);
        // On the wave step tiles stay as they are; the back key closes the panels before stepping back.
        g.Run("tap 73");
        Assert.Null(g.S.Touch.SelectTile);
        // With 2 stages, Next opens the description panel and its Next opens the name panel.
        // Escape closes only the name panel and keeps step 2. The next Escape closes the
        // description panel, and only the third steps back to 1.
        g.Run("type CVS_MapEditor/IF_Stage 2", "click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/PN_Desc/BTN_Next", "key Escape");
        Assert.False(p.GO_PnName.activeSelf);
        Assert.Equal(2, p._step);
        g.Run("click CVS_MapEditor/BTN_Next", "key Escape");
        Assert.False(p.GO_PnDesc.activeSelf);
        g.Run("key Escape");
        Assert.Equal(1, p._step);
        // A wave row: empty edits are ignored; longer numbers take other colours.
        g.Run("click CVS_MapEditor/BTN_Next");
        Cell_Tile row = p.View.ScrollOpti.cellList[1].GetComponent<Cell_Tile>();
        // The empty gold edit is ignored, keeping 12345. A five-digit gold turns its text blue,
        // while a three-digit HP stays white.
        row.GoldEdit("12345");
        row.GoldEdit("");
        row.HpEdit("123");
        Assert.Equal((12345, 123), (p.enemyInfoList[1]._gold, p.enemyInfoList[1]._hp));
        Assert.Equal(new Color(0, 0.7f, 1, 1), row._input_Gold.textComponent.color);
        Assert.Equal(Color.white, row._input_Hp.textComponent.color);
        // Opened again, the editor is on step 1 and says so.
        g.Run("click CVS_MapEditor/BTN_Close", "click CVS_MapSelect/BTN_NewEdit");
        g.Wait(5);
        // Reopening resets _step to 0 and shows it counted from one, as "1/3".
        Assert.Equal((0, "1/3"), (p._step, p.TXT_Step.text));
    }

    /// <summary>
    /// The slider value falls into four bands with upper bounds 0.25, 0.5 and 0.75, each bound
    /// included in the lower band. It snaps to band/3. For example, 0.26 gives band 1 and snaps to
    /// 0.3333, while 0.25 stays at band 0 and 0.
    /// </summary>
    [Fact]
    public void HeightSliderSnapsToFourBands()
    {
        using Game g = new Game();
        g.Wait(5);
        g.Run("click CVS_MapSelect/BTN_NewEdit");
        g.Wait(5);
        P_MapEditor p = g.S.MapEditor.Presenter;
        foreach ((float v, int h, float snap) in new[] { (0.25f, 0, 0f), (0.26f, 1, 0.3333f), (0.5f, 1, 0.3333f), (0.51f, 2, 0.6666f), (0.75f, 2, 0.6666f), (0.76f, 3, 1f), (0.1f, 0, 0f) })
        {
            g.Run("slide CVS_MapEditor/PN_Height/Slider " + v.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal((h, snap), (p._posY, p.View.SliderHeight.value));
        }
    }

    /// <summary>
    /// Pushing a twice stores it once: the first pop returns a, the second returns a new object.
    /// The pushed b is destroyed while pooled, so the pop skips it and makes a new object under the
    /// given parent.
    /// </summary>
    [Fact]
    public void PoolReusesWhatComesBack()
    {
        using Game g = new Game();
        MN_ObjectPool pool = g.S.Pool;
        GameObject a = pool.PopFromPool("BatchTile"), b = pool.PopFromPool("BatchTile");
        Assert.True(a.activeSelf && a != b);
        pool.PushToPool("BatchTile", a);
        pool.PushToPool("BatchTile", a);
        Assert.False(a.activeSelf);
        Assert.Same(a, pool.PopFromPool("BatchTile"));
        Assert.NotSame(a, pool.PopFromPool("BatchTile"));
        pool.PushToPool("BatchTile", b);
        UnityEngine.Object.Destroy(b);
        g.Wait(0.05f);
        GameObject c = pool.PopFromPool("BatchTile", g.S.BatchTiles);
        Assert.True(c != null && c != b && c.transform.parent == g.S.BatchTiles);
    }

    /// <summary>
    /// Three toasts stack 80 units apart, at 0, 80 and 160. By 2.8 s all have left the list. A
    /// later toast reuses one of the earlier objects at height 0.
    /// </summary>
    [Fact]
    public void ToastsStackAndLeaveTheStack()
    {
        using Game g = new Game();
        g.Wait(2);
        g.Run("click CVS_MapSelect/BTN_Remove", "click CVS_MapSelect/BTN_Remove", "click CVS_MapSelect/BTN_Remove");
        List<CVS_Toast> shown = g.S.Layer.ToastList.ToList();
        Assert.Equal(new[] { 0f, 80f, 160f }, shown.Select(t => t.transform.localPosition.y));
        g.Wait(2.8f);
        Assert.Empty(g.S.Layer.ToastList);
        g.Wait(0.5f);
        g.Run("click CVS_MapSelect/BTN_Remove");
        CVS_Toast again = g.S.Layer.ToastList.Single();
        Assert.Contains(again, shown);
        Assert.Equal(0f, again.transform.localPosition.y);
    }

    [Fact]
    public void TimeTextsAndSkillCoolTime()
    {
        // CLONE_HMS does not wrap hours at 24, so 100000 s shows as 27:46:40. KOR_HMS drops
        // leading zero units, so 60 s shows as "1m 0s".
        Assert.Equal(new[] { "00:00:00", "01:02:03", "27:46:40" }, new[] { 0, 3723, 100000 }.Select(s => Util.GetReplaceSecondsToTime(s, eTimeRegular.CLONE_HMS)));
        Assert.Equal(new[] { "0s", "59s", "1m 0s", "1h 0m 0s", "1h 2m 3s" }, new[] { 0, 59, 60, 3600, 3723 }.Select(s => Util.GetReplaceSecondsToTime(s, eTimeRegular.KOR_HMS)));
        // Among values 0 to 5, only 1 and 2 are batch tiles.
        Assert.Equal(new[] { false, true, true, false, false, false }, Enumerable.Range(0, 6).Select(n => n.IsBatchTile()));
        using Game g = new Game();
        g.Play();
        // SetMana adds 40, enough to cast skill 2, whose cooldown shows 30 s.
        g.D.SetMana(40);
        g.Run("press Skill_2");
        Cell_Skill s2 = g.S.DragPick._Cell_Skill[1];
        Assert.Equal("00:00:30", s2.TXT_Time.text);
        // After 2.2 s the text reads 27, so the remaining 27.8 s is shown without its fraction.
        g.Wait(2.2f);
        Assert.Equal("00:00:27", s2.TXT_Time.text);
        g.Wait(19);
        Assert.True(s2.CoolTimeCheck && !s2.TXT_Time.gameObject.activeSelf);
        Assert.Equal(1f, s2.IMG_Cool.fillAmount);
    }

    [Fact]
    public void StageBossesResultAndNoHp()
    {
        // Runs map 1 and the custom map Mine at index 3. For k = 1 to 7 the stage is set to 10k -
        // 1, so each wave is a boss stage.
        string dir = Game.Seed();
        Game.WriteMap(dir, "Mine.xml", "Mine", -1);
        using Game g = new Game(dir);
        foreach (int map in new[] { 1, 3 })
        {
            g.Play(map);
            for (int k = 1; k <= 7; k++)
            {
                g.UI._stage = 10 * k - 1;
                g.Wave();
                Enemy b = g.D._enemyList.Single().GetComponent<Enemy>();
                // Boss k has number k and scale min(1 + (10k - 1)/100, 1.5) + 0.5. For example, k
                // = 3 gives 1.29 + 0.5 = 1.79. The seventh boss on map 1 instead has number 99 and
                // scale 1.5.
                Assert.Equal(k == 7 && map == 1 ? 99 : k, b._no);
                Assert.Equal(k == 7 && map == 1 ? 1.5f : Math.Min(1 + (10 * k - 1) / 100f, 1.5f) + 0.5f, b.transform.localScale.x, 3);
                if (k < 7)
                    g.Run("call CVS_UI.ResetEnemy");
            }
            g.Run("call CVS_UI.OnClickGoMain");
        }
        // Of the 14 boss waves, 13 toast boss_desc and the number-99 boss toasts boss_desc_2.
        Assert.Equal((13, 1), (g.Count("toast: " + Game.T("boss_desc")), g.Count("toast: " + Game.T("boss_desc_2"))));
        // A boss that gets through costs 5 HP.
        g.Play(1);
        g.UI._stage = 9;
        g.Wave();
        g.Wait(25);
        Assert.Equal((15, 300 + g.UI.enemyInfoList[9]._gold / 3), (g.D._userHp, g.D._userGold));
        // At 0 HP, a wave spawns nothing and the stage stays at 10.
        g.D.SetHp(-15);
        g.Wave();
        Assert.Empty(g.D._enemyList);
        Assert.Equal(10, g.UI._stage);
        g.D.SetHp(20);
        // At stage 70 a wave opens the result panel instead of spawning.
        g.UI._stage = 70;
        g.Wave();
        Assert.True(g.UI.PN_Result.activeSelf);
        Assert.Empty(g.D._enemyList);
    }

    [Fact]
    public void EnemyHpBarColoursShieldAndDeath()
    {
        using Game g = new Game();
        g.Play();
        // The stage-10 wave is a boss with its shield shown. hit damages it down to the given HP
        // and then applies one bar update.
        g.UI._stage = 9;
        g.Wave();
        Enemy b = g.D._enemyList.Single().GetComponent<Enemy>();
        int hp = b._hp_;
        float full = b._hpRender.transform.localScale.x;
        Material green = b._hpRender.material;
        Action<int> hit = left => { b.Damage(b._hp - left); b.HpUpdate(0, eParticle_Type.Red); };
        Assert.True(b.ShieldEffect.activeSelf);
        // At 60% HP the bar keeps its starting material and scales to 0.6. At 50% it takes
        // _colorList[0], and the shield is gone 0.5 s later.
        hit(hp * 6 / 10);
        Assert.Same(green, b._hpRender.material);
        Assert.Equal(full * 0.6f, b._hpRender.transform.localScale.x, 3);
        hit(hp / 2);
        Assert.Same(b._colorList[0], b._hpRender.material);
        g.Wait(0.5f);
        Assert.False(b.ShieldEffect.activeSelf);
        // The bar trails queued hits: two hits, one update shows the first.
        b.Damage(hp / 4);
        b.Damage(1);
        b.HpUpdate(0, eParticle_Type.Red);
        Assert.Equal(full * (hp / 2 - hp / 4) / hp, b._hpRender.transform.localScale.x, 3);
        Assert.Same(b._colorList[1], b._hpRender.material);
        // Reaching 0 HP keeps the enemy listed until the next update. That update removes it, pays
        // its gold, plays boom3 and destroys it within 2 s.
        hit(0);
        Assert.Single(g.D._enemyList);
        b.HpUpdate(0, eParticle_Type.Red);
        Assert.Empty(g.D._enemyList);
        Assert.Equal(300 + b._gold, g.D._userGold);
        Assert.Equal("boom3", MN_Sound.Instance.effectAudio.lastPlayed.name);
        g.Wait(2);
        Assert.True(b == null);
        // A freeze tick that kills at the last waypoint pays the gold once and costs no HP.
        g.Wave();
        Enemy e = null;
        // Waits up to 2000 frames for the first enemy to head for the last wave point. It then
        // sets the enemy there with 1 HP, so a freeze tick kills it. Gold must rise once by its
        // gold, and HP must not drop.
        Assert.True(g.Frames(2000, () => g.D._enemyList.Count > 0 && (e = g.D._enemyList[0].GetComponent<Enemy>())._target == g.D._wavePoints[^1].Pos));
        e.transform.position = e._target;
        e._hp = 1;
        int gold = g.D._userGold, userHp = g.D._userHp;
        e.SetFreeze(true);
        g.R.Frame();
        Assert.Equal((userHp, gold + e._gold), (g.D._userHp, g.D._userGold));
    }

    [Fact]
    public void ThunderChainsOverFiveNearEnemies()
    {
        using Game g = new Game();
        g.Play();
        g.Wave();
        g.Wait(5);
        List<Enemy> es = g.D._enemyList.Select(e => e.GetComponent<Enemy>()).ToList();
        Assert.Equal(8, es.Count);
        // A 7-damage thunder from the first of 8 enemies hits exactly five of them. The other
        // three keep full HP.
        es[0].Thunder(7, 0, new List<GameObject> { es[0].gameObject });
        g.Wait(0.5f);
        Assert.Equal(5, es.Count(e => e._hp == e._hp_ - 7));
        Assert.Equal(3, es.Count(e => e._hp == e._hp_));
    }
}
