using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the Player's scene in its own save folder: commands go through the Player's runner,
/// and everything it prints (toasts, logs, errors) is kept in Out.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string Dir;
    public readonly Scene S;
    public readonly Runner R;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter oldOut = Console.Out, oldErr = Console.Error;
    readonly bool keep;

    /// <summary>
    /// A new scene in the given save folder (a new one when none); the folder goes at the end unless kept.
    /// </summary>
    public Game(string dir = null, string server = null, bool keep = false)
    {
        this.keep = keep;
        Dir = dir ?? NewDir();
        Console.SetOut(log);
        Console.SetError(log);
        PlayerLoop.Reset();
        S = Scene.Build(Dir, server);
        R = new Runner(log, S);
        R.Frame();
    }

    public static string NewDir()
    {
        string d = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>
    /// A new save folder holding these saved ints (key, value, key, value...).
    /// </summary>
    public static string Seed(params object[] kv)
    {
        Application.persistentDataPath = NewDir();
        for (int i = 0; i < kv.Length; i += 2)
            PlayerPrefs.SetInt((string)kv[i], (int)kv[i + 1]);
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Base map 0's file with another name and uuid.
    /// </summary>
    public static string MapXml(string name, int uuid) =>
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "BaseMap_0.xml")).Replace("<uuid>1</uuid>", "<uuid>" + uuid + "</uuid>").Replace("Valley", name);

    public static string WriteMap(string dir, string file, string name, int uuid, string sub = "CustomMap")
    {
        Directory.CreateDirectory(Path.Combine(dir, sub));
        string path = Path.Combine(dir, sub, file);
        File.WriteAllText(path, MapXml(name, uuid));
        return path;
    }

    public string Out => log.ToString();
    public MN_Data D => S.Data;
    public CVS_UI UI => S.Game;

    public static string T(string key) => MN_Data.Instance.GetLangText(key);

    /// <summary>
    /// Runs command lines; a command the runner refuses fails the test.
    /// </summary>
    public string Run(params string[] lines)
    {
        int start = log.GetStringBuilder().Length;
        foreach (string l in lines)
            R.Run(l);
        string said = log.ToString().Substring(start);
        Assert.False(said.Contains("error:"), said);
        return said;
    }

    public string Wait(float seconds) => Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>
    /// Runs frames until the condition holds (requests to the server take real time).
    /// </summary>
    public void Until(Func<bool> done, double seconds = 15)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out; output:\n" + Out);
            R.Frame();
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Runs frames until no request is under way, then a few more for the replies to be read.
    /// </summary>
    public void Net()
    {
        Until(() => !MN_Net.Instance._ing);
        Wait(0.1f);
    }

    public void Toast(string key, params object[] args) => Assert.Contains("toast: " + string.Format(T(key), args), Out);

    public int Count(string text) => Out.Split('\n').Count(l => l.Trim() == text);

    public GameObject Find(string path) => R.Find(path);

    public Transform Tile(int no) => S.DragonGrounds.GetChild(no);

    public Dragon On(int tile) => Tile(tile).GetComponent<DragonGround>()._targetDragon;

    public int Cell(string memo) => D.mapList.FindIndex(m => m._memo == memo);

    public string CellPath(int idx) => "CVS_MapSelect/ScrollOpti/Content/" + idx;

    /// <summary>
    /// Clicks a map's cell in the list and lets its tiles rise.
    /// </summary>
    public void Select(int idx)
    {
        Run("click " + CellPath(idx));
        Wait(5);
    }

    public void Play(int idx = 0)
    {
        if (S.MapSelect.selectCellIdx != idx)
            Select(idx);
        else
            Wait(5);
        Run("click CVS_MapSelect/BTN_Play");
        Wait(1);
    }

    public void Wave() => Run("call CVS_UI.OnClickEnemyCreate");

    /// <summary>
    /// Runs frames until the condition holds, at most that many.
    /// </summary>
    public bool Frames(int max, Func<bool> done)
    {
        for (int i = 0; i < max && !done(); i++)
            R.Frame();
        return done();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        Console.SetOut(oldOut);
        Console.SetError(oldErr);
        if (!keep)
            try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}

/// <summary>
/// The server stand-in as its own process on a free loopback port.
/// </summary>
public sealed class Server : IDisposable
{
    readonly Process p;
    public readonly string Url, DataFile;

    public Server(string dataJson = null)
    {
        DataFile = Path.Combine(Game.NewDir(), "server.json");
        if (dataJson != null)
            File.WriteAllText(DataFile, dataJson);
        int port = FreePort();
        string bin = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "GameServer", "bin"));
        ProcessStartInfo si = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        foreach (string a in new[] { Path.Combine(bin, "GameServer.dll"), "--port", port.ToString(), "--data", DataFile })
            si.ArgumentList.Add(a);
        p = Process.Start(si);
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null && !line.Contains("listening on")) { }
        Assert.NotNull(line);
        Url = "http://127.0.0.1:" + port;
    }

    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Data => File.Exists(DataFile) ? File.ReadAllText(DataFile) : "";

    public void Dispose()
    {
        p.Kill(true);
        p.WaitForExit();
        Directory.Delete(Path.GetDirectoryName(DataFile), true);
    }
}
