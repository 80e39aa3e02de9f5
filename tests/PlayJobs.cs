/*
 * Tests the playing side of the game: start-up, the map list, stages, buying, merging and
 * upgrading dragons, skills and mana, missions and totems, progress saved on the endless map, the
 * in-game controls and the rewarded ad. Each test starts a Game, often on a folder prepared by
 * Game.Seed from name/value pairs: a Tile_N name with a dragon number, or values such as Gold,
 * Stage and Mission_0. Play, given 2 for the endless map, opens a map, and Wave starts a stage.
 * The seconds in the asserts are game time passed through Wait and Frames. The gold checks are
 * built from 300 starting gold and 10 gold per enemy.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs played offline, one test each, through the Player's scene and runner.
/// </summary>
public class PlayJobs
{
    [Fact]
    public void Start()
    {
        string dir = Game.Seed();
        // The volume is stored before the Game exists, so its music starts at 0.8.
        PlayerPrefs.SetFloat("BGM_VOLUME", 0.8f);
        Game.WriteMap(dir, "Mine.xml", "Mine", -1);
        using Game g = new Game(dir);
        Transform cloud = g.Find("Cloud_0").transform;
        g.Wait(0.1f);
        // At 0.1 s map 0's tiles are shown but are still below y = -2, rising into place.
        Assert.True(g.Tile(0).gameObject.activeSelf && g.Tile(0).position.y < -2, "map 0's tiles rise from below");
        g.Wait(1.1f);
        // The intro fades between about 1.2 s and 2.2 s; after it the time scale is 1.5, the speed
        // that GameControls shows as x1.
        Assert.True(g.S.Intro.gameObject.activeSelf && g.S.Intro._cg.alpha > 0 && g.S.Intro._cg.alpha < 1, "the intro fades");
        g.Wait(1);
        Assert.False(g.S.Intro.gameObject.activeSelf);
        Assert.Equal(1.5f, Time.timeScale);
        MN_Sound snd = MN_Sound.Instance;
        Assert.Equal(0.8f, snd.bgmAudio.volume);
        Assert.Equal("bgm", snd.bgmAudio.lastPlayed.name);
        Assert.True(snd.bgmAudio.loop);
        Assert.Equal(0.25f, snd.effectAudio.volume);
        Assert.Contains("sign-in: not signed in", g.Out);
        Assert.True(g.S.NickName.PN_Nick.activeInHierarchy);
        // The custom map Mine follows the three built-in maps, and the first map is selected.
        Assert.Equal(new[] { "Valley", "Lake", "Endless", "Mine" }, g.S.MapSelect.ScrollOpti.cellList.Select(c => c.GetComponent<Cell_Minimap>().TXT_Memo.text));
        Assert.Equal(0, g.S.MapSelect.selectCellIdx);
        g.Wait(3);
        // Once the tiles have risen, tile 0 rests at y = -0.4 and tile 73 has tile colour 3.
        Assert.Equal(-0.4f, g.Tile(0).position.y, 3);
        Assert.Equal(g.S.Res.GetTileColor(3), g.Tile(73).GetComponent<MeshRenderer>().material.color);
        // Clouds drift right towards x = 8 and start over.
        float last = cloud.position.x, max = last;
        bool restarted = false;
        // Over 30 one-second waits, any drop in x counts as a restart; the furthest x must be
        // positive and no more than 8, with 0.001 allowed for float error.
        for (int i = 0; i < 30; i++)
        {
            g.Wait(1);
            restarted |= cloud.position.x < last;
            last = cloud.position.x;
            max = Math.Max(max, last);
        }
        Assert.True(restarted && max <= 8.001f && max > 0);
        // Day means hours 7 to 17, because both comparisons are strict.
        bool day = DateTime.Now.Hour > 6 && DateTime.Now.Hour < 18;
        Assert.Equal(day ? "Sky_Day" : "Sky_Night", g.S.BackGround.sprite.sprite.name);
    }

    [Fact]
    public void MapList()
    {
        string dir = Game.Seed();
        Game.WriteMap(dir, "Mine.xml", "Mine", -1);
        using Game g = new Game(dir);
        CVS_MapSelect ms = g.S.MapSelect;
        g.Wait(5);
        // No effect sound plays until a cell is picked; picking one plays DM-CGS-21.
        Assert.Null(MN_Sound.Instance.effectAudio.lastPlayed);
        g.Select(1);
        Assert.Equal(1, ms.selectCellIdx);
        Assert.Equal(1, g.UI._mapIdx);
        Assert.Equal("DM-CGS-21", MN_Sound.Instance.effectAudio.lastPlayed.name);
        Assert.Equal(Game.T("map_desc_1"), ms.TXT_BaseDesc.text);
        Assert.Equal(1f, ms.PN_BaseBtnGroup.alpha);
        // Assert.Same requires the wave path to be the selected map's roadList object itself.
        Assert.Same(g.D.mapList[1].roadList, g.D._wavePoints);
        Assert.Equal(g.S.Res.GetTileColor(4), g.Tile(43).GetComponent<MeshRenderer>().material.color);
        // The selected cell again: nothing is laid out anew.
        g.Run("click " + g.CellPath(1));
        Assert.True(g.Tile(43).gameObject.activeSelf);
        Assert.Equal(-0.6f, g.Tile(43).position.y, 3);
        // A custom map shows the other button group; the built-in group becomes invisible and
        // stops catching raycasts.
        g.Select(3);
        Assert.Equal(1f, ms.PN_BtnGroup.alpha);
        Assert.Equal(0f, ms.PN_BaseBtnGroup.alpha);
        Assert.False(ms.PN_BaseBtnGroup.blocksRaycasts);
        // The heart: its panel on the 26th tap.
        for (int i = 0; i < 25; i++)
            g.Run("click CVS_MapSelect/BTN_Love");
        // 25 taps do not open the panel; the 26th does.
        Assert.False(ms._love.activeSelf);
        g.Run("click CVS_MapSelect/BTN_Love");
        Assert.True(ms._love.activeSelf);
        g.Run("click CVS_MapSelect/BTN_Exit");
        Assert.True(g.R.Done && PlayerLoop.Quit);
    }

    [Fact]
    public void PlayStageMap()
    {
        using Game g = new Game();
        g.Play();
        CVS_UI ui = g.UI;
        Assert.True(ui.gameObject.activeSelf);
        // A stage map starts with 20 hp, stage 0, an egg price of 100 and help open.
        Assert.Equal("20/20", ui._txtHp.text);
        Assert.Equal("0", ui._textStage.text);
        Assert.Equal("100", ui.TXT_Price.text);
        Assert.True(ui.PN_Help.activeSelf);
        g.Wave();
        g.Wait(0.2f);
        Assert.Single(g.D._enemyList);
        Assert.Equal("1", ui._textStage.text);
        // A second Wave while enemies are out is answered with the enemy_clear_desc toast.
        g.Wave();
        g.Toast("enemy_clear_desc");
        g.Wait(6.5f);
        Assert.Equal(10, g.D._enemyList.Count);
        Assert.NotEqual("00:00:00", ui.TXT_Time.text);
        g.Wait(20);
        // With no dragons nothing is killed, so all ten enemies get through: hp drops to 10, and
        // each escape gives 10 / 3 = 3 gold, so 300 + 30 = 330.
        Assert.Empty(g.D._enemyList);
        Assert.Equal("10/20", ui._txtHp.text);
        Assert.Equal(300 + 10 * (10 / 3), g.D._userGold);
        // Help opens on the first four plays only.
        for (int play = 2; play <= 5; play++)
        {
            // Before each new play, help is closed and the game returns to the main screen; help
            // opens on plays 2 to 4 and not on play 5.
            g.Run("click CVS_UI/PN_Help/BTN_Close", "call CVS_UI.OnClickGoMain");
            g.Play();
            Assert.Equal(play <= 4, ui.PN_Help.activeSelf);
        }
    }

    [Fact]
    public void BuyDragon()
    {
        using Game g = new Game();
        g.Play();
        // The egg dropped on 58 buys a one-star dragon for 100, leaving 200 of the 300 gold; the
        // egg object is gone within 1.5 s.
        g.Run("drag Egg 58");
        Dragon d = g.On(58);
        Assert.NotNull(d);
        Assert.Equal(1, d._star);
        Assert.Equal("200", g.D.TXT_Gold.text);
        Egg egg = UnityEngine.Object.FindObjectOfType<Egg>();
        Assert.NotNull(egg);
        g.Wait(1.5f);
        Assert.False(egg.gameObject.activeSelf);
        // Water takes no dragon.
        g.Run("drag Egg 68");
        // The drop on 68 neither places a dragon nor takes gold.
        Assert.Null(g.On(68));
        Assert.Equal(200, g.D._userGold);
        // The egg icon shows the spots: red where a dragon stands, green where one may.
        g.Run("press Egg");
        Assert.True(g.S.Touch.isBatchTile);
        // 56 markers: green (g = 1) on the 55 free spots and red (r = 1) on 58, which is found by
        // matching x and z within 0.01.
        Assert.Equal(56, g.S.Touch.BatchTileList.Count);
        Vector3 at = g.Tile(58).position;
        Assert.Equal(55, g.S.Touch.BatchTileList.Count(b => b.GetComponent<SpriteRenderer>().color.g == 1f));
        Assert.Equal(1f, g.S.Touch.BatchTileList.Single(b => Math.Abs(b.transform.position.x - at.x) < 0.01f && Math.Abs(b.transform.position.z - at.z) < 0.01f).GetComponent<SpriteRenderer>().color.r);
        g.Run("tap 42");
        Assert.Equal(1, g.On(42)._star);
        Assert.Equal(100, g.D._userGold);
        // After a tap on the egg, a drag that starts on no pickable icon buys nothing.
        g.Run("press Egg", "drag Skill_2 44");
        Assert.Null(g.On(44));
        Assert.Equal(100, g.D._userGold);
        // The drop on 41 spends the last 100 gold; the drop on 44 is refused with drgon_price_desc
        // and the price 100.
        g.Run("drag Egg 41", "drag Egg 44");
        Assert.NotNull(g.On(41));
        Assert.Null(g.On(44));
        Assert.Equal("0", g.D.TXT_Gold.text);
        g.Toast("drgon_price_desc", 100);
    }

    /// <summary>
    /// One dragon of each type beside the endless map's road (kept on their tiles by the save), the
    /// hidden one (20) near its end.
    /// </summary>
    [Fact]
    public void DragonsFight()
    {
        int[] tiles = { 73, 65, 57, 74, 66 };
        // Seed takes name/value pairs: Tile_N with a dragon number puts dragons 1 to 5 on the
        // listed tiles and 20 on tile 6.
        string dir = Game.Seed("Tile_73", 1, "Tile_65", 2, "Tile_57", 3, "Tile_74", 4, "Tile_66", 5, "Tile_6", 20);
        using Game g = new Game(dir);
        g.Play(2);
        Dragon[] ds = tiles.Select(g.On).ToArray();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ds.Select(d => d._no));
        g.Wave();
        // A kill shows the enemy's full 10 gold, where an escape gives 3.
        Assert.True(g.Frames(900, () => UnityEngine.Object.FindObjectOfType<CVS_Gold>() is CVS_Gold c && c._textGold.text == "+10"), "a kill shows its gold");
        Assert.StartsWith("boom", MN_Sound.Instance.effectAudio.lastPlayed.name);
        g.Wait(40);
        Assert.Empty(g.D._enemyList);
        // Each dragon's last sound by type; ?. gives null for a dragon that played nothing.
        Assert.Equal(new[] { "thunder", "fire", "boxDrop", "fire", "fire" }, ds.Select(d => d._audio.lastPlayed?.name));
        int escaped = 20 - g.D._userHp;
        Assert.True(escaped < 10);
        // Kills pay 10 and escapes 10 / 3 = 3; with 4 escaped, 300 + 60 + 12 = 372.
        Assert.Equal(300 + 10 * (10 - escaped) + 10 / 3 * escaped, g.D._userGold);
        // With the others sold, the hidden dragon's attack is white, red and yellow at once.
        Dragon hidden = g.On(6);
        // After OpenStage100 false, the hidden dragon is the only one left in _myDragonList.
        g.Run("call CVS_UI.OpenStage100 false");
        Assert.Equal(new[] { hidden }, g.D._myDragonList);
        g.Wave();
        bool white = false, red = false, yellow = false;
        // |= and the non-short-circuit & evaluate all three flags on every frame, so each colour
        // is recorded whenever it appears, not necessarily on the same frame; the tuple in the
        // message names any that were missed.
        Assert.True(g.Frames(900, () => (white |= UnityEngine.Object.FindObjectOfType<SciFiArsenal.SciFiLightFade>() != null)
            & (red |= g.S.FireList.childCount > 0 && g.S.FireList.GetChild(0).GetComponent<Fire>()._type == eParticle_Type.Hidden)
            & (yellow |= hidden._atkParticle._yellowParticle.target != null)), (white, red, yellow).ToString());
        // A yellow dragon stops hitting an enemy that is no longer active.
        using Game y = new Game(Game.Seed("Tile_57", 3));
        y.Play(2);
        y.Wave();
        Dragon yd = y.On(57);
        Assert.True(y.Frames(900, () => yd._target != null && yd._atkParticle._yellowParticle.target != null));
        // Stopping UpdateTarget keeps the dragon from picking a new target, so the test sees how
        // it handles the one it has.
        yd.StopCoroutine("UpdateTarget");
        Enemy e = yd._target.GetComponent<Enemy>();
        e.gameObject.SetActive(false);
        int hp = e._hp;
        y.Wait(1);
        // Once its target is deactivated the dragon does no more damage within a second, and it
        // clears both its own target and the yellow particle's target.
        Assert.Equal(hp, e._hp);
        Assert.Null(yd._target);
        Assert.Null(yd._atkParticle._yellowParticle.target);
    }

    [Fact]
    public void Merge()
    {
        string dir = Game.Seed("Tile_65", 1, "Tile_49", 1, "Tile_33", 1, "Tile_57", 2);
        using Game g = new Game(dir);
        g.Play(2);
        // The three number-1 dragons each get a CVS_MixUp marker; the number-2 dragon on 57 has no
        // partner and no marker.
        Assert.All(new[] { 65, 49, 33 }, t => Assert.NotNull(g.Tile(t).GetComponent<DragonGround>().CVS_MixUp));
        Assert.Null(g.Tile(57).GetComponent<DragonGround>().CVS_MixUp);
        g.Run("tap 65");
        Assert.True(g.S.SelectArrow.gameObject.activeSelf);
        Assert.Equal(g.D._dragon1List[0].GetComponent<Dragon>()._ad.ToString(), g.UI.PN_Stats.TXT_Damage.text);
        // Mixing makes 65 two-star and removes 49 and 33, leaving two dragons; the markers go and
        // mission 0 counts 1.
        g.Run("call CVS_UI.OnClickMix");
        Assert.Equal(2, g.On(65)._star);
        Assert.Null(g.On(49));
        Assert.Null(g.On(33));
        Assert.Equal(2, g.D._myDragonList.Count);
        Assert.All(new[] { 65, 49, 33 }, t => Assert.Null(g.Tile(t).GetComponent<DragonGround>().CVS_MixUp));
        Assert.Equal(1, g.D._missionCountList[0]);
        // Mixing a second time finds no partners and is refused with mix_desc.
        g.Run("tap 65", "call CVS_UI.OnClickMix");
        g.Toast("mix_desc");
        Assert.Equal(2, g.On(65)._star);
    }

    [Fact]
    public void Upgrade()
    {
        string dir = Game.Seed("Tile_65", 6, "Tile_49", 6, "Gold", 30);
        using Game g = new Game(dir);
        g.Play(2);
        // The expected damage is 5% more, truncated: ad 100 gives 105, and ad 30 gives 31 because
        // 1.5 becomes 1.
        int ad = g.D._dragon2List[0].GetComponent<Dragon>()._ad, up = ad + (int)(ad * 0.05f);
        g.Wait(2);
        // Two seconds of play leave the damage unchanged, so any change later comes from the
        // upgrade.
        Assert.Equal(ad, g.On(49)._ad);
        g.Run("tap 65", "call CVS_UI.OnClickUpgrade");
        g.Wait(0.2f);
        // The level is kept per type (index White) and reaches both dragons, including the
        // untapped 49; 25 gold is spent and the next price is 28.
        Assert.Equal(1, g.D.DragonUpgradeData[(int)eParticle_Type.White]);
        Assert.Equal(5, g.D._userGold);
        Assert.Equal(up, g.On(65)._ad);
        Assert.Equal(up, g.On(49)._ad);
        Assert.Equal(up.ToString(), g.UI.PN_Stats.TXT_Damage.text);
        Assert.Equal("1", g.UI.PN_Stats.TXT_Level.text);
        Assert.Equal("28", g.UI.PN_Stats.TXT_Price.text);
        g.Run("call CVS_UI.OnClickUpgrade");
        // The second upgrade is refused with upgrade_need_star, and the level stays 1.
        g.Toast("upgrade_need_star");
        Assert.Equal(1, g.D.DragonUpgradeData[(int)eParticle_Type.White]);
    }

    /// <summary>
    /// Number of the tile, 0 to 79, nearest p in the x-z plane, as text for a command; ties go to
    /// the lower number because OrderBy is stable.
    /// </summary>
    static string TileNear(Game g, Vector3 p) =>
        Enumerable.Range(0, 80).OrderBy(i => Math.Pow(g.Tile(i).position.x - p.x, 2) + Math.Pow(g.Tile(i).position.z - p.z, 2)).First().ToString();

    [Fact]
    public void SkillsAndMana()
    {
        using Game g = new Game();
        g.Play();
        g.Run("drag Egg 7");
        Dragon d = g.On(7);
        g.Run("press Skill_2");
        g.Toast("need_mana");
        g.D.SetMana(40);
        // With 40 mana Skill_2 starts double speed, spends all 40 mana and begins its cool-down;
        // the animator speed is 1.5 until about 11 s later.
        g.Run("press Skill_2");
        Assert.True(g.D._speedx2);
        Assert.Equal(0, g.D._userMana);
        Assert.False(g.S.DragPick._Cell_Skill[1].CoolTimeCheck);
        g.Wait(1);
        Assert.Equal(1.5f, d._ani.GetFloat("speed"));
        g.Wait(10);
        Assert.False(g.D._speedx2);
        Assert.Equal(1f, d._ani.GetFloat("speed"));
        // A mana pickup comes within 3-10 s of the wave start and rises for 2 s.
        g.Wave();
        g.Wait(2);
        // Skill_1 aimed at the first enemy with no mana gives the second need_mana toast and shows
        // no marker.
        g.Run("drag Skill_1 " + TileNear(g, g.D._enemyList[0].transform.position));
        Assert.Equal(2, g.Count("toast: " + Game.T("need_mana")));
        Assert.False(g.S.SkillMarker1.gameObject.activeSelf);
        g.Wait(6.5f);
        // 8.5 s after the wave, a mana pickup has given 10.
        Assert.Equal(10, g.D._userMana);
        g.D.SetMana(70);
        Enemy first = g.D._enemyList[0].GetComponent<Enemy>();
        // With 70 mana Skill_1 costs 20 and puts the enemy in a tornado that ends within 3.5 s.
        g.Run("drag Skill_1 " + TileNear(g, first.transform.position));
        Assert.True(first.Tonado);
        Assert.Equal(50, g.D._userMana);
        g.Wait(3.5f);
        Assert.False(first.Tonado);
        // Skill_3 spends the other 50 and freezes the enemy; damage comes within a second, shown
        // as a CVS_Critical number of 3, and the freeze ends by 7.5 s.
        g.Run("drag Skill_3 " + TileNear(g, first.transform.position));
        Assert.True(first._freeze);
        Assert.Equal(0, g.D._userMana);
        g.Wait(1);
        Assert.True(first._hp < first._hp_);
        Assert.Equal("3", UnityEngine.Object.FindObjectOfType<CVS_Critical>()._textGold.text);
        g.Wait(6.5f);
        Assert.False(first._freeze);
    }

    [Fact]
    public void MissionsAndTotems()
    {
        string dir = Game.Seed("Stage", 30, "Gold", 300, "Mission_0", 4);
        using Game g = new Game(dir);
        g.Play(2);
        Assert.False(g.UI.MissionCheck.activeSelf);
        g.Run("drag Egg 65");
        // With these seeds the egg gives a two-star dragon, which raises mission 0 from 4 to 5 and
        // shows MissionCheck.
        Assert.Equal(2, g.On(65)._star);
        Assert.Equal(5, g.D._missionCountList[0]);
        Assert.True(g.UI.MissionCheck.activeSelf);
        g.Run("click CVS_UI/BTN_Mission", "click CVS_UI/PN_Mission/BTN_Totem_0");
        Assert.True(g.UI.GO_TotemDesc.activeSelf);
        // With the totem chosen, a tap on 49 places number 70; mission 0 reaches 6, the check
        // hides, and the count is saved to PlayerPrefs.
        g.Run("tap 49");
        Assert.Equal(70, g.On(49)._no);
        Assert.Equal(6, g.D._missionCountList[0]);
        Assert.False(g.UI.MissionCheck.activeSelf);
        Assert.Equal(6, PlayerPrefs.GetInt("Mission_0"));
        g.Run("click CVS_UI/BTN_Mission", "click CVS_UI/PN_Mission/BTN_Totem_0");
        g.Toast("already");
        // TotemTest followed by a tap places number 60.
        g.Run("click CVS_UI/PN_Mission/BTN_TotemTest", "tap 33");
        Assert.Equal(60, g.On(33)._no);
    }

    [Fact]
    public void EndlessMap()
    {
        // Both Games use this folder; the second must find the progress that the first made there.
        string dir = Game.NewDir();
        using (Game g = new Game(dir, keep: true))
        {
            g.Play(2);
            Assert.False(g.UI.PN_Hp.activeSelf);
            g.Run("drag Egg 65", "tap 65", "call CVS_UI.OnClickUpgrade");
            eParticle_Type type = g.On(65)._type;
            g.Wave();
            g.Wait(0.2f);
            // Stage 1's enemy on this map has 150 hp.
            Assert.Equal(150, g.D._enemyList[0].GetComponent<Enemy>()._hp_);
            g.Wait(45);
            Assert.True(g.D._userHp < 20, "an enemy got through");
            g.Wave();
            // After losses, the next wave shows stage 1 with hp back at 20.
            Assert.Equal("1", g.UI._textStage.text);
            Assert.Equal(20, g.D._userHp);
            int gold = g.D._userGold;
            g.Run("call CVS_UI.OnClickGoMain");
            // Going to the main screen and playing again keeps the dragon's type, the gold and the
            // upgrade level.
            g.Play(2);
            Assert.Equal(type, g.On(65)._type);
            Assert.Equal(gold, g.D._userGold);
            Assert.Equal(1, g.D.DragonUpgradeData[(int)type]);
        }
        using (Game g = new Game(dir))
        {
            // A new Game on the same folder restores the dragon, stage 1, a single upgrade and
            // gold other than 300.
            g.Play(2);
            Assert.NotNull(g.On(65));
            Assert.Equal(1, g.UI._stage);
            Assert.Equal(1, g.D.DragonUpgradeData.Sum());
            Assert.True(g.D._userGold > 0 && g.D._userGold != 300);
        }
    }

    [Fact]
    public void GameControls()
    {
        using Game g = new Game();
        g.Play();
        CVS_UI ui = g.UI;
        g.Run("click CVS_UI/BTN_Speed");
        // The speed button switches between time scale 2, shown as x2, and 1.5, shown as x1.
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal("x2", ui._txtSpeed.text);
        g.Run("click CVS_UI/BTN_Speed");
        Assert.Equal(1.5f, Time.timeScale);
        Assert.Equal("x1", ui._txtSpeed.text);
        // The option panel with the bloom switch; the back key closes help, missions, options, the
        // ad panel in turn, then opens options.
        g.Run("click CVS_UI/BTN_Option", "toggle CVS_UI/PN_Option/Toggle_Bloom off", "click CVS_UI/BTN_Mission");
        // Bloom is now off, and help, missions, options and the ad panel are all open.
        Assert.False(ui.BloomEffect.enabled);
        Assert.True(ui.PN_Help.activeSelf && ui.PN_Mission.activeSelf && ui.GO_Option.activeSelf && ui._PN_Ads.activeSelf);
        g.Run("key Escape");
        Assert.False(ui.PN_Help.activeSelf);
        g.Run("key Escape");
        Assert.False(ui.PN_Mission.activeSelf);
        g.Run("key Escape");
        Assert.False(ui.GO_Option.activeSelf);
        g.Run("key Escape");
        Assert.False(ui._PN_Ads.activeSelf);
        g.Run("key Escape");
        Assert.True(ui.GO_Option.activeSelf);
        g.Run("click CVS_UI/PN_Option/BTN_Close");
        Assert.False(ui.GO_Option.activeSelf);
        // Auto stage: the next wave starts when one is over.
        g.Run("toggle CVS_UI/Toggle_Auto on", "drag Egg 58");
        g.Wave();
        // 28 s after one Wave, auto stage has reached stage 2.
        g.Wait(28);
        Assert.Equal(2, ui._stage);
        // Going to main from options clears enemies and dragons, resets the gold to 300 and the
        // timer, and turns auto stage off.
        g.Run("click CVS_UI/BTN_Option", "click CVS_UI/PN_Option/BTN_GoMain");
        Assert.False(ui.gameObject.activeSelf);
        Assert.True(g.S.MapSelect.gameObject.activeSelf);
        Assert.Empty(g.D._enemyList);
        Assert.Empty(g.D._myDragonList);
        Assert.Null(g.On(58));
        Assert.Equal("300", g.D.TXT_Gold.text);
        Assert.Equal("00:00:00", ui.TXT_Time.text);
        Assert.False(g.D.AutoStage);
    }

    [Fact]
    public void RewardedAd()
    {
        using Game g = new Game();
        g.Play();
        // On a stage map the ad panel opens by itself.
        Assert.True(g.UI._PN_Ads.activeSelf);
        g.Run("click CVS_UI/PN_Ads/Content/BTN_Watch");
        Assert.False(g.UI._PN_Ads.activeSelf);
        Assert.Equal(600, g.D._userGold);
        Assert.True(g.UI._autoMana);
        // Watching raises gold from 300 to 600, turns on _autoMana and stores SaveLastTime about
        // 20 minutes ahead; 19 to 20.1 allows for the time between the write and the check.
        Assert.InRange((DateTime.Parse(PlayerPrefs.GetString("SaveLastTime")) - DateTime.Now).TotalMinutes, 19, 20.1);
        // The endless map: the button opens the panel, the bonus doubles the enemies' gold.
        g.Run("call CVS_UI.OnClickGoMain");
        // SaveLastTime is set to now before the endless map; after that only the ad button shows,
        // and the panel opens when it is clicked.
        PlayerPrefs.SetString("SaveLastTime", DateTime.Now.ToString());
        g.Play(2);
        Assert.True(g.UI._BTN_Ads.activeSelf);
        Assert.False(g.UI._PN_Ads.activeSelf);
        g.Run("click CVS_UI/BTN_Ads");
        Assert.True(g.UI._PN_Ads.activeSelf);
        g.Run("click CVS_UI/PN_Ads/Content/BTN_Watch");
        // On the endless map watching leaves gold at 300; the wave's enemy carries 20 gold, twice
        // the usual 10, and the timer text shows ads_ing.
        Assert.Equal(300, g.D._userGold);
        g.Wave();
        g.Wait(0.2f);
        Assert.Equal(20, g.D._enemyList[0].GetComponent<Enemy>()._gold);
        Assert.Equal(Game.T("ads_ing"), g.UI.TXT_Time.text);
    }
}
