/*
 * Runs the networked screens (nickname, upload and removal, leaderboards, shared maps) against a
 * Server seeded with JSON players, maps and scores. A Game gets the Server's URL, script input
 * goes through Run, and Net lets pending requests finish before assertions read the toasts, cells,
 * files and sv.Data. Answering replies with fixed text to test an extra reply key. The last case
 * builds the Game without a URL: every online action must toast server_3, and the Server must get
 * no request.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The online jobs against the server stand-in, and the same screens offline.
/// </summary>
public class ServerJobs
{
    /// <summary>
    /// Player 1, named Ann, who owns the seeded maps and scores.
    /// </summary>
    const string Ann = "{\"no\":1,\"did\":\"x\",\"nm\":\"Ann\"}";

    /// <summary>
    /// Encodes a map as the md field expects: gzip, then base64. The writer is disposed before
    /// ToArray so the gzip stream is flushed and closed, and MemoryStream.ToArray still works after
    /// close.
    /// </summary>
    static string Zip(string xml)
    {
        MemoryStream ms = new MemoryStream();
        using (StreamWriter w = new StreamWriter(new GZipStream(ms, CompressionMode.Compress)))
            w.Write(xml);
        return Convert.ToBase64String(ms.ToArray());
    }

    /// <summary>
    /// A server on a free loopback port that gives every request the same reply.
    /// </summary>
    static HttpListener Answering(string reply, out string url)
    {
        // Listens on a free loopback port and answers each request on a background loop. Disposing
        // the listener stops it, so GetContext throws and the loop ends.
        url = "http://127.0.0.1:" + Server.FreePort();
        HttpListener l = new HttpListener();
        l.Prefixes.Add(url + "/");
        l.Start();
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext c = l.GetContext();
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        });
        return l;
    }

    static void Nick(Game g, string name)
    {
        // Types the name, confirms, and waits for the reply.
        g.Run("type CVS_NickName/IF_Nick " + name, "click CVS_NickName/BTN_Confirm");
        g.Net();
    }

    [Fact]
    public void NicknameOnline()
    {
        using Server sv = new Server("{\"players\":[" + Ann + "]}");
        using Game g = new Game(server: sv.Url);
        // An empty nickname toasts input_nick.
        g.Run("click CVS_NickName/BTN_Confirm");
        g.Toast("input_nick");
        // Ann is already taken, so the panel stays open and _userNo stays 0. Bea is accepted as
        // player 2 and stored on the server.
        Nick(g, "Ann");
        g.Toast("input_nick2");
        Assert.True(g.S.NickName.gameObject.activeSelf);
        Assert.Equal(0, g.D._userNo);
        Nick(g, "Bea");
        g.Toast("login_1", "Bea");
        Assert.Equal(2, g.D._userNo);
        Assert.False(g.S.NickName.gameObject.activeSelf);
        Assert.Contains("\"nm\":\"Bea\"", sv.Data);
    }

    [Fact]
    public void Upload()
    {
        using Server sv = new Server();
        string dir = Game.Seed();
        string mine = Game.WriteMap(dir, "Mine.xml", "Mine", -1), old = Game.WriteMap(dir, "Old.xml", "Old", 99);
        using Game g = new Game(dir, sv.Url);
        g.Wait(5);
        // With no map selected, Upload toasts desc3. Mine without login toasts login_2. After
        // login, the first click only asks.
        g.Run("click CVS_MapSelect/BTN_Upload");
        g.Toast("map_upload_desc3");
        g.Select(g.Cell("Mine"));
        g.Run("click CVS_MapSelect/BTN_Upload");
        g.Toast("login_2");
        Nick(g, "Ann");
        g.Run("click CVS_MapSelect/BTN_Upload");
        g.Toast("map_upload_desc");
        // Another map chosen before the reply comes keeps its own number.
        g.S.MapSelect.Upload();
        g.Run("click " + g.CellPath(g.Cell("Old")));
        g.Net();
        g.Toast("map_upload_desc5");
        Assert.Contains("<uuid>4</uuid>", File.ReadAllText(mine));
        Assert.Contains("<uuid>99</uuid>", File.ReadAllText(old));
        Assert.Contains("\"nm\":\"Mine\"", sv.Data);
        int c = g.Cell("Mine");
        // The cell shows the new map number on a second line.
        Assert.Equal(Game.T("map_no") + "\n4", g.S.MapSelect.ScrollOpti.cellList[c].GetComponent<Cell_Minimap>().TXT_MapId.text);
        g.Select(c);
        // A map that already has a number is refused with desc4.
        g.Run("click CVS_MapSelect/BTN_Upload", "click CVS_MapSelect/BTN_Upload");
        g.Toast("map_upload_desc4");
        // Removing it asks the server and keeps the map as a local one.
        g.Run("click CVS_MapSelect/BTN_Remove");
        g.S.MapSelect.Remove();
        g.Run("click " + g.CellPath(g.Cell("Old")));
        g.Net();
        g.Toast("map_remove_desc2");
        Assert.Contains("<uuid>-1</uuid>", File.ReadAllText(mine));
        Assert.DoesNotContain("\"nm\":\"Mine\"", sv.Data);
        g.Select(g.Cell("Old"));
        // Old's 99 is not known to the server, so removal toasts desc3 and the file keeps 99.
        g.Run("click CVS_MapSelect/BTN_Remove", "click CVS_MapSelect/BTN_Remove");
        g.Net();
        g.Toast("map_remove_desc3");
        Assert.Contains("<uuid>99</uuid>", File.ReadAllText(old));
    }

    [Fact]
    public void Leaderboard()
    {
        string dir = Game.Seed();
        // device_id "me" matches player 2 in the seed, and logging in as Me gives _userNo 2.
        File.WriteAllText(Path.Combine(dir, "device_id"), "me");
        Game.WriteMap(dir, "Mine.xml", "Mine", -1);
        using Server sv = new Server("{\"players\":[" + Ann + ",{\"no\":2,\"did\":\"me\",\"nm\":\"Me\"}],\"scores\":[" +
            "{\"uuid\":1,\"uno\":1,\"scr\":65},{\"uuid\":1,\"uno\":2,\"scr\":3700},{\"uuid\":3,\"uno\":1,\"scr\":4200}]}");
        using Game g = new Game(dir, sv.Url);
        Nick(g, "Me");
        Assert.Equal(2, g.D._userNo);
        CVS_Rank r = g.S.Rank;
        Func<string, string[]> rank = map =>
        {
            g.Select(g.Cell(map));
            g.Run("click CVS_MapSelect/BTN_Rank");
            g.Net();
            return r.scrollOpti.cellList.Select(c => c.GetComponent<Cell_Rank>()).Select(c => c.TXT_Rank.text + " " + c.TXT_Nick.text + " " + c.TXT_Score.text).ToArray();
        };
        // Valley shows the uuid-1 scores as times, lowest first: 65 is 1m 5s and 3700 is 1h 1m
        // 40s. Me also appears in the own-rank row.
        Assert.Equal(new[] { "1. Ann 1m 5s", "2. Me 1h 1m 40s" }, rank("Valley"));
        Assert.Equal("Valley Ranking", r.TXT_Title.text);
        Assert.True(r.TXT_RankDesc.activeSelf && r._myRank.gameObject.activeSelf);
        Assert.Equal("2. Me 1h 1m 40s", r._myRank.TXT_Rank.text + " " + r._myRank.TXT_Nick.text + " " + r._myRank.TXT_Score.text);
        g.Run("click CVS_Rank/BTN_Close");
        Assert.False(r.gameObject.activeSelf);
        // After closing, Escape belongs to the map list again and opens its exit panel. The next
        // Escape closes it.
        g.Run("key Escape");
        Assert.True(g.S.MapSelect.PN_Exit.activeSelf, "the map list has its back key again");
        g.Run("key Escape");
        // The endless map shows scores as numbers; the back key closes.
        Assert.Equal(new[] { "1. Ann 4200" }, rank("Endless"));
        Assert.False(r._myRank.gameObject.activeSelf || r.TXT_RankDesc.activeSelf);
        // Escape closes the ranking, not the map list behind it.
        g.Run("key Escape");
        Assert.False(r.gameObject.activeSelf);
        Assert.False(g.S.MapSelect.PN_Exit.activeSelf);
        g.Run("key Escape", "key Escape");
        // Lake has no scores, so its list is empty and TXT_Desc shows.
        Assert.Empty(rank("Lake"));
        Assert.True(r.TXT_Desc.activeSelf);
        g.Run("click CVS_Rank/BTN_Close");
        // A local map without a server number toasts instead of opening the ranking.
        g.Select(g.Cell("Mine"));
        g.Run("click CVS_MapSelect/BTN_Rank");
        g.Toast("map_upload_desc2");
        Assert.False(r.gameObject.activeSelf);
    }

    [Fact]
    public void SharedMaps()
    {
        using Server sv = new Server("{\"lastMap\":4,\"players\":[" + Ann + "],\"maps\":[{\"id\":4,\"uno\":1,\"nm\":\"Shared\",\"pc\":5,\"md\":\"" + Zip(Game.MapXml("Shared", -1)) +
            "\"}],\"scores\":[{\"uuid\":4,\"uno\":1,\"scr\":65}]}");
        using Game g = new Game(server: sv.Url);
        CVS_MapShare sh = g.S.MapShare;
        // Joins each cell's number, name, play count and nick. Trim removes the trailing space on
        // downloaded cells, which leave some of these fields empty.
        Func<string[]> cells = () => sh.scroll.cellList.Select(c => c.GetComponent<Cell_MapShare>())
            .Select(c => (c.TXT_MapId.text + " " + c.TXT_MapName.text + " " + c.TXT_PlayCnt.text + " " + c.TXT_Nick.text).Trim()).ToArray();
        g.Wait(2);
        g.Run("click CVS_MapSelect/BTN_MapShare");
        g.Net();
        Assert.False(g.S.MapSelect.PN_MapSelect.activeSelf);
        Assert.Equal(new[] { "4 Shared 5 Ann" }, cells());
        // Tab 1 has no maps, and tab 2 shows the shared map again.
        g.Run("click CVS_MapShare/Tabs/1");
        Assert.Empty(cells());
        g.Run("click CVS_MapShare/Tabs/2");
        Assert.Equal(new[] { "4 Shared 5 Ann" }, cells());
        g.Run("click CVS_MapShare/ScrollOpti/Content/0", "click CVS_MapShare/BTN_Rank");
        g.Net();
        Assert.Equal("Shared Ranking", g.S.Rank.TXT_Title.text);
        Assert.Equal("Ann", g.S.Rank.scrollOpti.cellList.Single().GetComponent<Cell_Rank>().TXT_Nick.text);
        g.Run("click CVS_Rank/BTN_Close");
        // Searching 77 finds nothing and keeps the list. Searching 4 shows the result title, and
        // the play count has risen from 5 to 6.
        g.Run("type CVS_MapShare/IF_Search 77", "click CVS_MapShare/BTN_Search");
        g.Net();
        g.Toast("serach_not");
        Assert.Single(sh.GetMapList());
        g.Run("type CVS_MapShare/IF_Search 4", "click CVS_MapShare/BTN_Search");
        g.Net();
        Assert.Equal(Game.T("serach_result"), sh._title.text);
        Assert.Equal(new[] { "4 Shared 6 Ann" }, cells());
        g.Run("click CVS_MapShare/ScrollOpti/Content/0", "click CVS_MapShare/BTN_Rank");
        g.Net();
        Assert.Equal("Ann", g.S.Rank.scrollOpti.cellList.Single().GetComponent<Cell_Rank>().TXT_Nick.text);
        g.Run("click CVS_Rank/BTN_Close");
        g.Wait(5);
        // The wait lets the selected map's tiles take its colours before tile 73 is checked.
        Assert.Equal(g.S.Res.GetTileColor(3), g.Tile(73).GetComponent<MeshRenderer>().material.color);
        // Play saves the map to DownMap/Map_4.xml and starts it with 70 waves.
        g.Run("click CVS_MapShare/BTN_Play");
        string down = Path.Combine(g.Dir, "DownMap", "Map_4.xml");
        Assert.True(File.Exists(down));
        Assert.True(g.UI.gameObject.activeSelf);
        Assert.Equal(70, g.UI.enemyInfoList.Count);
        // The downloaded list, and deleting with two taps.
        g.Run("call CVS_UI.OnClickGoMain", "click CVS_MapSelect/BTN_MapShare");
        g.Net();
        // The downloaded tab lists the map by number and name only. Delete removes it only on the
        // second tap.
        g.Run("click CVS_MapShare/BTN_Down");
        Assert.Equal(new[] { "4 Shared" }, cells());
        g.Run("click CVS_MapShare/ScrollOpti/Content/0", "click CVS_MapShare/BTN_Delete");
        g.Toast("map_remove_desc1");
        g.Run("click CVS_MapShare/BTN_Delete");
        Assert.False(File.Exists(down));
        Assert.Empty(cells());
        g.Run("click CVS_MapShare/BTN_Close");
        Assert.False(sh.gameObject.activeSelf);
        Assert.True(g.S.MapSelect.PN_MapSelect.activeSelf);
        // The leaderboards closed above left the map list one back handler: Escape opens its exit panel.
        g.Run("key Escape");
        Assert.True(g.S.MapSelect.PN_Exit.activeSelf);
        // A reply with a key beside the three lists (a result code) still fills them.
        string row = "{\"id\":4,\"pc\":5,\"md\":\"" + Zip(Game.MapXml("Shared", -1)) + "\",\"nm\":\"Shared\",\"nick\":\"Ann\"}";
        using HttpListener fixedReply = Answering("{\"rst\":1,\"d_pc\":{\"0\":" + row + "},\"t_pc\":[],\"na\":[]}", out string url);
        using Game f = new Game(server: url);
        f.Wait(2);
        f.Run("click CVS_MapSelect/BTN_MapShare");
        f.Net();
        Assert.Equal(new[] { "Shared" }, f.S.MapShare.GetMapList().Select(m => m._memo));
    }

    [Fact]
    public void Offline()
    {
        using Server sv = new Server();
        string dir = Game.Seed();
        Game.WriteMap(dir, "Up.xml", "Up", 7);
        using Game g = new Game(dir);
        // Offline, the nickname confirm simply closes the panel.
        g.Run("type CVS_NickName/IF_Nick Ann", "click CVS_NickName/BTN_Confirm");
        Assert.False(g.S.NickName.gameObject.activeSelf);
        g.Wait(5);
        g.Run("click CVS_MapSelect/BTN_MapShare", "click CVS_MapSelect/BTN_Rank");
        g.Select(g.Cell("Up"));
        // Five clicks give four server_3 toasts. Those four are every toast line in the output but
        // one.
        g.Run("click CVS_MapSelect/BTN_Upload", "click CVS_MapSelect/BTN_Remove", "click CVS_MapSelect/BTN_Remove");
        Assert.Equal(4, g.Count("toast: " + Game.T("server_3")));
        Assert.Equal(4, g.Out.Split('\n').Count(l => l.StartsWith("toast:")) - 1);
        Assert.False(g.S.MapShare.gameObject.activeSelf);
        Assert.Equal("", sv.Data);
    }
}
