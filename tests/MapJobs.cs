/*
 * Five tests cover the map editor, custom map files, toasts, floating numbers and a set of small
 * effects. Each test starts a Game, either on a fresh folder or on one prepared with Game.Seed and
 * Game.WriteMap, and drives it with text commands passed to Run, while Wait and Frames move game
 * time forward. The asserts then read the presenters, views and scene objects that the commands
 * changed. Maps are compared through Sig, which turns a Map into one string, so a saved, loaded or
 * round-tripped map is checked with a single equality. Each Game is disposed when its using scope
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cakeslice;
using UnityEngine;
using Xunit;

/// <summary>
/// The map editor and the map files, toasts, floating numbers and small parts.
/// </summary>
public class MapJobs
{
    /// <summary>
    /// Path prefix of the editor's list cells; a cell number is added to it, as in List + "2", and
    /// nested paths such as List + "0/GO_EnemyInfo/IF_Hp" reach controls inside a cell.
    /// </summary>
    const string List = "CVS_MapEditor/ScrollOpti/Content/";

    /// <summary>
    /// A map as text: name, uuid, description, tiles, path and waves.
    /// </summary>
    public static string Sig(Map m) => string.Join(";", m._memo, m._uuid, m._desc,
        string.Join(",", m.fieldList.Select(f => f.CfgFieldNo + ":" + f.TileNo + ":" + f.PosYNo)),
        string.Join(",", m.roadList.Select(r => r.CfgFieldNo)),
        string.Join(",", m.enemyInfoList.Select(e => e._no + ":" + e._hp + ":" + e._gold + ":" + e._isBoss)));

    [Fact]
    public void EditorNewMap()
    {
        using Game g = new Game();
        g.Wait(5);
        g.Run("click CVS_MapSelect/BTN_NewEdit");
        g.Wait(5);
        P_MapEditor p = g.S.MapEditor.Presenter;
        Assert.True(g.S.MapEditor.gameObject.activeSelf && !g.S.MapSelect.gameObject.activeSelf);
        Assert.Equal(0, p._step);
        Assert.Equal(Game.T("map_create_1"), p.TXT_Desc.text);
        List<Cell_Tile> cells = p.View.ScrollOpti.cellList.Select(c => c.GetComponent<Cell_Tile>()).ToList();
        // Step 0 paints tiles: the first tile cell is dimmed to alpha 0.2, and only cells 0, 3, 4
        // and 5 show a description.
        Assert.Equal(0.2f, cells[0].IMG_ThumTile.color.a);
        Assert.Equal(new[] { true, false, false, true, true, true }, cells.Select(c => c.TXT_Desc.gameObject.activeSelf));
        // All 80 tiles start flat at y = -0.6, compared to three decimals.
        Assert.All(Enumerable.Range(0, 80), i => Assert.Equal(-0.6f, g.Tile(i).position.y, 3));
        // Sand at the second height on three tiles.
        g.Run("click " + List + "2", "slide CVS_MapEditor/PN_Height/Slider 0.7", "tap 10", "tap 11", "tap 12");
        Field f = g.Tile(10).GetComponent<FieldController>().Field;
        // List cell 2 gives TileNo 2 and slider 0.7 gives PosYNo 2; the tile then sits at y = -0.2
        // and takes the resource colour for tile 2.
        Assert.Equal(2, f.TileNo);
        Assert.Equal(2, f.PosYNo);
        Assert.Equal(-0.2f, g.Tile(10).position.y, 3);
        Assert.Equal(g.S.Res.GetTileColor(2), g.Tile(12).GetComponent<MeshRenderer>().material.color);
        // The path: fewer than two points are refused.
        g.Run("click CVS_MapEditor/BTN_Next");
        Assert.Equal(1, p._step);
        Assert.Equal("2/3", p.TXT_Step.text);
        // With no path points, both the enemy test and Next are refused, each with one
        // map_create_5 toast, so the step stays at 1.
        g.Run("click CVS_MapEditor/BTN_EnemyTest", "click CVS_MapEditor/BTN_Next");
        Assert.Equal(2, g.Count("toast: " + Game.T("map_create_5")));
        Assert.Equal(1, p._step);
        // Each tap is followed by a click on list cell 0; the second tap on 11 takes it off the
        // path, so 10 and 12 remain and are numbered 1 and 2.
        foreach (int t in new[] { 10, 11, 12, 11 })
            g.Run("tap " + t, "click " + List + "0");
        Assert.Equal(new[] { 10, 12 }, p.RoadList.Select(r => r.CfgFieldNo));
        Assert.Equal(new[] { "1", "2" }, p.RoadList.Select(r => r.TXT_Number.text));
        g.Run("click CVS_MapEditor/BTN_EnemyTest");
        Enemy e = UnityEngine.Object.FindObjectOfType<Enemy>();
        // The test enemy must appear within 0.5 (x distance plus z distance) of tile 10, the first
        // path point.
        Assert.True(Math.Abs(e.transform.position.x - g.Tile(10).position.x) + Math.Abs(e.transform.position.z - g.Tile(10).position.z) < 0.5f);
        // Prev and the back key step back.
        g.Run("click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/BTN_Prev");
        Assert.Equal(1, p._step);
        g.Run("key Escape");
        // Prev moves from step 2 to step 1, and Escape from step 1 to step 0.
        Assert.Equal(0, p._step);
        // The waves, the description, the name, then the file.
        g.Run("click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/BTN_Next", "type CVS_MapEditor/IF_Stage 3");
        // Typing 3 into IF_Stage gives one wave cell per stage.
        Assert.Equal(3, p.View.ScrollOpti.cellList.Count);
        // Wave 0's hp is typed as 5000 and wave 2 is made a boss; the Sig below shows the
        // untouched waves keeping hp 150 and 220, each with gold 10.
        g.Run("type " + List + "0/GO_EnemyInfo/IF_Hp 5000", "toggle " + List + "2/GO_EnemyInfo/Toggle_Boss on", "click CVS_MapEditor/BTN_Next");
        Assert.True(p.GO_PnDesc.activeSelf);
        g.Run("type CVS_MapEditor/PN_Desc/IF_Desc Short", "click CVS_MapEditor/PN_Desc/BTN_Next");
        Assert.True(p.GO_PnName.activeSelf && !p.GO_PnDesc.activeSelf);
        g.Run("type CVS_MapEditor/PN_Name/IF_Name Mine", "click CVS_MapEditor/PN_Name/BTN_Save");
        // Saving writes exactly one file under CustomMap and returns to the map list, where the
        // new map follows the three built-in maps at index 3.
        Assert.Single(Directory.GetFiles(Path.Combine(g.Dir, "CustomMap")));
        Assert.True(g.S.MapSelect.gameObject.activeSelf && !g.S.MapEditor.gameObject.activeSelf);
        Assert.Equal(3, g.Cell("Mine"));
        // The saved field list holds only the three painted tiles, the road keeps 10 and 12, and
        // the uuid is -1.
        Assert.Equal("Mine;-1;Short;10:2:2,11:2:2,12:2:2;10,12;0:5000:10:False,1:150:10:False,2:220:10:True", Sig(g.D.mapList[3]));
        // Close (the back key on the first step) returns to the map list.
        g.Run("click CVS_MapSelect/BTN_NewEdit");
        g.Wait(1);
        // The back key on step 0 closes the editor instead of stepping back.
        g.Run("key Escape");
        Assert.True(g.S.MapSelect.gameObject.activeSelf && !g.S.MapEditor.gameObject.activeSelf);
    }

    [Fact]
    public void EditAndDeleteCustomMap()
    {
        string dir = Game.Seed();
        string path = Game.WriteMap(dir, "Mine.xml", "Mine", -1);
        // A map without tile 40, so its tiles are not all of the field.
        File.WriteAllText(path, File.ReadAllText(path).Replace("<tile no=\"40\" type=\"1\" elvt=\"1\" />", ""));
        // The lines containing tnoref stand for the path; they are read before and after the edit
        // to show that saving leaves the road unchanged.
        Func<string> road = () => string.Join(",", File.ReadAllLines(path).Where(l => l.Contains("tnoref")));
        string before = road();
        using Game g = new Game(dir);
        g.Wait(5);
        // While a built-in map is selected, remove is refused with map_base_desc2.
        g.Run("click CVS_MapSelect/BTN_Remove");
        g.Toast("map_base_desc2");
        g.Select(3);
        g.Run("click CVS_MapSelect/BTN_Edit");
        g.Wait(1);
        P_MapEditor p = g.S.MapEditor.Presenter;
        // The loaded path has 20 points, and the label of the first point hangs under tile 73.
        Assert.Equal(20, p.RoadList.Count);
        Assert.Equal("1", g.Tile(73).GetChild(0).GetComponent<CVS_RoadNumber>().TXT_Number.text);
        g.Run("click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/BTN_Next", "click CVS_MapEditor/BTN_Next",
            "click CVS_MapEditor/PN_Desc/BTN_Next", "type CVS_MapEditor/PN_Name/IF_Name Mine2", "click CVS_MapEditor/PN_Name/BTN_Save");
        // Saving an edited map rewrites its own file instead of adding a new one, even under a new
        // name.
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "CustomMap")));
        Assert.Contains("<name>Mine2</name>", File.ReadAllText(path));
        Assert.Equal(before, road());
        Assert.Equal(3, g.Cell("Mine2"));
        // Remove: a second tap within 4 s deletes.
        g.Select(3);
        g.Run("click CVS_MapSelect/BTN_Remove");
        g.Wait(3);
        // The tap after a 3 s wait only repeats the map_remove_desc1 warning and keeps the file;
        // the tap straight after it deletes the file, leaving three cells.
        g.Run("click CVS_MapSelect/BTN_Remove");
        Assert.True(File.Exists(path));
        Assert.Equal(2, g.Count("toast: " + Game.T("map_remove_desc1")));
        g.Run("click CVS_MapSelect/BTN_Remove");
        Assert.False(File.Exists(path));
        Assert.Equal(3, g.S.MapSelect.ScrollOpti.cellList.Count);
        // Calling Remove right after the editor opens is answered with map_select_desc.
        g.Run("click CVS_MapSelect/BTN_NewEdit", "call CVS_MapSelect.Remove");
        g.Toast("map_select_desc");
    }

    [Fact]
    public void ToastsAndFloatingNumbers()
    {
        using Game g = new Game();
        g.Wait(2);
        g.Run("click CVS_MapSelect/BTN_Remove");
        // Single throws unless exactly one toast is showing after the click.
        CVS_Toast t = g.S.Layer.ToastList.Single();
        float y0 = t.IMG_Bg.localPosition.y;
        // The toast fades in: its alpha is below 0.5 at first and reaches 1 after one second.
        Assert.True(t.CVS_Group.alpha < 0.5f);
        g.Wait(1);
        Assert.Equal(1f, t.CVS_Group.alpha, 3);
        // At 2.8 s it has left ToastList but is still shown, moving up and fading; a second later
        // it is hidden and its background is back at y0.
        g.Wait(1.8f);
        Assert.DoesNotContain(t, g.S.Layer.ToastList);
        Assert.True(t.gameObject.activeSelf && t.IMG_Bg.localPosition.y > y0 && t.CVS_Group.alpha < 1);
        g.Wait(1);
        Assert.False(t.gameObject.activeSelf);
        Assert.Equal(y0, t.IMG_Bg.localPosition.y);
        // An enemy that gets through gives a third of its gold as a rising number.
        g.Play();
        g.Wave();
        // The assert needs a CVS_Gold number to exist within the 1200 limit given to Frames.
        Assert.True(g.Frames(1200, () => UnityEngine.Object.FindObjectOfType<CVS_Gold>() != null));
        CVS_Gold n = UnityEngine.Object.FindObjectOfType<CVS_Gold>();
        // An enemy carries 10 gold, and 10 / 3 = 3 in integer division, which gives "+3".
        Assert.Equal("+3", n._textGold.text);
        // Math.Abs keeps the shrink check valid even if the scale is mirrored to a negative value.
        float s0 = Math.Abs(n._textGold.transform.localScale.x);
        g.Wait(1);
        Assert.True(n._textGold.transform.localPosition.y > 0);
        Assert.True(Math.Abs(n._textGold.transform.localScale.x) < s0);
        Assert.True(n._group.alpha > 0 && n._group.alpha < 1);
        g.Wait(1.2f);
        Assert.False(n.gameObject.activeSelf);
    }

    /// <summary>
    /// Signed change in degrees from one angle to another, in [-180, 180), so that a wrap past 360
    /// does not look like a large turn. For example, from 350 to 20: -330 % 360 = -330, plus 540
    /// gives 210, % 360 keeps 210, and minus 180 gives 30. Adding 540 makes the operand positive,
    /// which is needed because C#'s % keeps the sign of the dividend.
    /// </summary>
    static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

    [Fact]
    public void SmallParts()
    {
        using Game g = new Game();
        g.Wait(5);
        // The UI camera is centred on a 640 by 960 area: x 320, y 480, and an orthographic
        // half-height of 480.
        Assert.Equal(new Vector3(320, 480, 0), g.S.UiCamera.transform.position);
        Assert.Equal(480f, g.S.UiCamera.orthographicSize);
        Assert.NotNull(g.S.Layer.GetComponent<AndroidNative>()._javaObj);
        Outline o = g.Tile(0).GetComponent<Outline>();
        bool was = o.enabled;
        // K flips tile 0's Outline, whatever its state was before.
        g.Run("key K");
        Assert.NotEqual(was, o.enabled);
        // The outline pulses while the editor is open.
        g.Run("click CVS_MapSelect/BTN_NewEdit");
        g.Wait(1);
        OutlineEffect fx = g.S.OutlineCamera.GetComponent<OutlineEffect>();
        Assert.True(fx.enabled && g.S.OutlineCamera.enabled);
        // While the editor is open, lineColor0's alpha changes within 0.2 s; Escape turns the
        // effect off.
        float a = fx.lineColor0.a;
        g.Wait(0.2f);
        Assert.NotEqual(a, fx.lineColor0.a);
        g.Run("key Escape");
        Assert.False(fx.enabled);
        // The selection arrow and the skill marker spin; a boss plays its animation.
        g.Play();
        g.Run("drag Egg 58", "tap 58");
        float r = g.S.SelectArrow.rotation.eulerAngles.y;
        g.Wait(1);
        // The selection arrow turns about 30 degrees a second.
        Assert.InRange(Turn(r, g.S.SelectArrow.rotation.eulerAngles.y), 29, 31);
        g.Run("tap 42");
        g.Wait(0.5f);
        g.D.SetMana(30);
        g.Run("drag Skill_1 73");
        r = g.S.SkillMarker1.rotation.eulerAngles.y;
        g.Wait(0.5f);
        // The skill marker turns 66 to 69 degrees in half a second, so about 135 degrees a second.
        Assert.InRange(Turn(r, g.S.SkillMarker1.rotation.eulerAngles.y), 66, 69);
        // Setting _stage to 9 before Wave gives a single enemy whose Animation is playing.
        g.UI._stage = 9;
        g.Wave();
        g.Wait(0.1f);
        Assert.True(g.D._enemyList.Single().GetComponent<Animation>().isPlaying);
        // The thunder effect's light fades and goes.
        GameObject thunder = MN_ObjectPool.Instance.PopFromPool(g.D.ReplaceParticleType(eParticle_Type.White));
        Light li = thunder.GetComponent<Light>();
        float i0 = li.intensity;
        g.Run("wait 0.05");
        Assert.True(li.intensity < i0);
        g.Wait(0.5f);
        // thunder == null uses UnityEngine.Object equality, under which a destroyed object
        // compares equal to null.
        Assert.True(thunder == null);
        // UiEffectListPool lends cleared lists and takes them back.
        List<int> l = UiEffect.UiEffectListPool<int>.Get();
        l.Add(1);
        UiEffect.UiEffectListPool<int>.Release(l);
        // The pool gives back the same list it was handed, and that list is now empty.
        Assert.Same(l, UiEffect.UiEffectListPool<int>.Get());
        Assert.Empty(l);
    }

    [Fact]
    public void MapFiles()
    {
        string dir = Game.Seed();
        // An .xml file in the custom folder, a .txt file beside it, and an .xml file under DownMap
        // with uuid 9.
        string a = Game.WriteMap(dir, "A.xml", "A", -1);
        Game.WriteMap(dir, "B.txt", "B", -1);
        Game.WriteMap(dir, "C.xml", "C", 9, "DownMap");
        using Game g = new Game(dir);
        // The seeded maps Valley, Lake and Endless come first, then A; B.txt is not listed.
        Assert.Equal(new[] { "Valley", "Lake", "Endless", "A" }, g.D.mapList.Select(m => m._memo));
        Assert.Equal(a, g.D.mapList[3]._url);
        Map down = g.S.Xml.DownMapLoad().Single();
        Assert.Equal("C", down._memo);
        Assert.Equal(9, down._uuid);
        // CompressElementContent turns file a into text with no '<', and LoadStringToXml must
        // rebuild a map whose Sig matches the loaded one.
        string zip = g.S.Xml.CompressElementContent(a);
        Assert.DoesNotContain("<", zip);
        Assert.Equal(Sig(g.D.mapList[3]), Sig(g.S.Xml.LoadStringToXml(zip)));
    }
}
