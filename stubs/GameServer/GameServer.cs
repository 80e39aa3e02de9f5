// Stand-in for the game's server: players, shared maps, play counts and scores over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

public class Player
{
    public int no;
    public string did;
    public string nm;
}

public class SharedMap
{
    public int id;
    public int uno;
    public string nm;
    public string md;
    public int pc;
    public int tpc;
    public string day;
}

public class Score
{
    public int uuid;
    public int uno;
    public int scr;
}

public class Store
{
    public int lastMap = 3;
    public List<Player> players = new List<Player>();
    public List<SharedMap> maps = new List<SharedMap>();
    public List<Score> scores = new List<Score>();
}

public static class GameServer
{
    static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static Store store = new Store();
    static string dataFile;

    public static void Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--data") dataFile = args[i + 1];
        }
        if (dataFile != null && File.Exists(dataFile))
            store = JsonSerializer.Deserialize<Store>(File.ReadAllText(dataFile), Opts);

        string prefix = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("listening on " + prefix);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string reply = Answer(ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
            if (reply == null)
                ctx.Response.StatusCode = 404;
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.ContentType = (reply.StartsWith("{") ? "application/json" : "text/plain") + "; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            ctx.Response.Close();
        }
    }

    static string Answer(string path, System.Collections.Specialized.NameValueCollection form)
    {
        switch (path)
        {
            case "/api/df/user/newname.php": return NewName(form["did"], form["nm"]);
            case "/api/df/map/newmap.php": return NewMap(Int(form["uno"]), form["mnm"], form["dat"]);
            case "/api/df/map/deletemap.php": return DeleteMap(Int(form["uuid"]), Int(form["uno"]));
            case "/api/df/map/getrank.php": return GetRank(Int(form["uuid"]), Int(form["uno"]));
            case "/api/df/map/favmap_v2.php": return FavMaps();
            case "/api/df/map/search.php": return Search(Int(form["uuid"]));
        }
        return null;
    }

    // A name held by another device gives 0; a device keeps its number and takes the new name.
    static string NewName(string did, string nm)
    {
        Player holder = store.players.Find(p => p.nm == nm);
        if (holder != null && holder.did != did)
            return "0";
        Player player = store.players.Find(p => p.did == did);
        if (player == null)
        {
            player = new Player { no = store.players.Count + 1, did = did };
            store.players.Add(player);
        }
        player.nm = nm;
        Save();
        return player.no.ToString();
    }

    // Only a known player can share a map; numbers go on from the last one given.
    static string NewMap(int uno, string mnm, string dat)
    {
        if (store.players.Find(p => p.no == uno) == null)
            return "";
        SharedMap map = new SharedMap { id = ++store.lastMap, uno = uno, nm = mnm, md = dat };
        store.maps.Add(map);
        Save();
        return map.id.ToString();
    }

    static string DeleteMap(int uuid, int uno)
    {
        SharedMap map = store.maps.Find(m => m.id == uuid && m.uno == uno);
        if (map == null)
            return "0";
        store.maps.Remove(map);
        store.scores.RemoveAll(s => s.uuid == uuid);
        Save();
        return "1";
    }

    // The endless map (3) ranks the highest score first; the others rank the shortest time first.
    static string GetRank(int uuid, int uno)
    {
        List<Score> rows = store.scores.Where(s => s.uuid == uuid).OrderBy(s => uuid == 3 ? -s.scr : s.scr).ToList();
        Dictionary<string, object> rank = new Dictionary<string, object>();
        int urRank = 0, urScore = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            Player player = store.players.Find(p => p.no == rows[i].uno);
            rank[(i + 1).ToString()] = new Dictionary<string, object> { { "no", i + 1 }, { "nm", player == null ? "" : player.nm }, { "scr", rows[i].scr } };
            if (rows[i].uno == uno)
            {
                urRank = i + 1;
                urScore = rows[i].scr;
            }
        }
        return Json(new Dictionary<string, object> { { "rank", Set(rank) }, { "ur_rank", urRank }, { "ur_score", urScore } });
    }

    static string FavMaps()
    {
        return Json(new Dictionary<string, object>
        {
            { "d_pc", MapSet(store.maps.OrderByDescending(m => m.pc).ThenByDescending(m => m.id)) },
            { "t_pc", MapSet(store.maps.Where(m => TodayPlays(m) > 0).OrderByDescending(TodayPlays).ThenByDescending(m => m.id)) },
            { "na", MapSet(store.maps.OrderByDescending(m => m.id)) },
        });
    }

    // Looking a map up by its number is how a player fetches it to play, so it counts a play.
    static string Search(int uuid)
    {
        SharedMap map = store.maps.Find(m => m.id == uuid);
        if (map == null)
            return Json(new Dictionary<string, object> { { "rst", 0 } });
        map.tpc = TodayPlays(map) + 1;
        map.day = DateTime.Now.ToString("yyyy-MM-dd");
        map.pc++;
        Save();
        return Json(new Dictionary<string, object> { { "rst", 1 }, { "data", MapRow(map) } });
    }

    static int TodayPlays(SharedMap map)
    {
        return map.day == DateTime.Now.ToString("yyyy-MM-dd") ? map.tpc : 0;
    }

    static object MapSet(IEnumerable<SharedMap> maps)
    {
        Dictionary<string, object> set = new Dictionary<string, object>();
        foreach (SharedMap map in maps)
            set[set.Count.ToString()] = MapRow(map);
        return Set(set);
    }

    static Dictionary<string, object> MapRow(SharedMap map)
    {
        Player owner = store.players.Find(p => p.no == map.uno);
        return new Dictionary<string, object> { { "id", map.id }, { "pc", map.pc }, { "md", map.md }, { "nm", map.nm }, { "nick", owner == null ? null : owner.nm } };
    }

    // An empty set goes out as [], as the game expects.
    static object Set(Dictionary<string, object> set)
    {
        return set.Count == 0 ? new object[0] : set;
    }

    static int Int(string text)
    {
        int value;
        return int.TryParse(text, out value) ? value : 0;
    }

    static string Json(object value)
    {
        return JsonSerializer.Serialize(value, Opts);
    }

    static void Save()
    {
        if (dataFile != null)
            File.WriteAllText(dataFile, Json(store));
    }
}
