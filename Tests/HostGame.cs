using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The game as a player starts it: the Host (`dotnet Host.dll` from its build output) as a child
/// process with its own data folder, against the server stand-in on a free port, driven through
/// its commands and read through what it prints. A restart is a new child on the same folder.
/// </summary>
public sealed class HostGame : IDisposable
{
    public const string Hud = "Scene/Main/Canvas/HUD/moneyHUD";
    public const string Counter0 = "Scene/Airport/Counters/Counter0";
    public const string Lane0 = Counter0 + "/Lane";
    public const string CounterPopup = "Scene/Main/Canvas/UpgradeCounterPopup";
    public const string TrainStation = "Scene/Airport/TrainStation";
    public const string Train = TrainStation + "/Trains/Train(Clone)/Body";
    public const string RocketStation = "Scene/Airport/RocketStation";
    public const string Rocket = RocketStation + "/Rockets/Rocket(Clone)/Body";
    public const string TrainPopup = "Scene/Main/Canvas/UpgradeTransportPopup";
    public const string RocketPopup = "Scene/Main/Canvas/UpgradeRocketPopup";
    public const string OfflinePopup = "Scene/Main/Canvas/PopupOfflineEarning";
    public const string Camera = "Scene/CameraRig/Main Camera";

    static readonly string repoRoot = Host.Scene.FindRepoRoot();

    readonly string dataDir = Path.Combine(Path.GetTempPath(), "host-game-" + Guid.NewGuid().ToString("N"));
    readonly Backend.Server server;
    readonly string serverUrl;
    readonly string environment;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    readonly List<string> printed = new List<string>();
    Process process;

    /// <summary>Starts the game and waits until it plays (the HUD shows the money). With money,
    /// the player's save holds that much before the start; without the server, nothing answers at
    /// its address; an environment variable (NAME=value, e.g. TZ=Asia/Jakarta) is the phone's.</summary>
    public HostGame(double? money = null, bool withServer = true, string environment = null)
    {
        this.environment = environment;
        Directory.CreateDirectory(dataDir);
        if (money.HasValue)
        {
            string userData = new JObject { ["lastVersion"] = "1.0", ["currentMoney"] = money.Value, ["referralData"] = new JObject(), ["airportData"] = new JObject() }.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), new JObject { ["userData"] = userData }.ToString());
        }
        int port = ServiceGame.FreePort();
        if (withServer)
        {
            server = new Backend.Server(port);
            server.Start();
        }
        serverUrl = "http://127.0.0.1:" + port;
        Start();
    }

    /// <summary>Quits the game and starts it again on the same save, changed first by change.</summary>
    public void Restart(Action<JObject> change = null)
    {
        Quit();
        if (change != null)
        {
            string file = Path.Combine(dataDir, "PlayerPrefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            JObject userData = JObject.Parse((string)prefs["userData"]);
            change(userData);
            prefs["userData"] = userData.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(file, prefs.ToString());
        }
        Start();
    }

    void Start()
    {
        string dir = new DirectoryInfo(AppContext.BaseDirectory).FullName.TrimEnd(Path.DirectorySeparatorChar);
        string tfm = Path.GetFileName(dir);
        string configuration = Path.GetFileName(Path.GetDirectoryName(dir));
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = repoRoot,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(repoRoot, "Host", "bin", configuration, tfm, "Host.dll"));
        info.Environment["GAME_DATA_DIR"] = dataDir;
        info.Environment["GAME_SERVER_URL"] = serverUrl;
        if (environment != null) info.Environment[environment.Split('=')[0]] = environment.Split('=')[1];
        process = Process.Start(info);
        Process started = process;
        Task.Run(() =>
        {
            string line;
            while ((line = started.StandardOutput.ReadLine()) != null) lines.Add(line);
        });
        Task.Run(() =>
        {
            string line;
            while ((line = started.StandardError.ReadLine()) != null) lines.Add("stderr: " + line);
        });
        WaitUntil(Hud, text => text.StartsWith("<sprite=0> "), 60);
    }

    /// <summary>Sends a command and waits until it is done; gives what was printed meanwhile.</summary>
    public List<string> Send(string command, double timeoutSeconds = 20)
    {
        int from = printed.Count;
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        WaitForLine(l => l == "> done " + command, timeoutSeconds, from);
        return printed.GetRange(from, printed.Count - from);
    }

    public void Tap(string path)
    {
        Send("tap " + path);
    }

    /// <summary>Every text on screen by its path (the last one where a path repeats).</summary>
    public Dictionary<string, string> Look()
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        foreach (string line in Send("look"))
        {
            int colon = line.IndexOf(": ", StringComparison.Ordinal);
            if (line.StartsWith("Scene/") && colon > 0) texts[line.Substring(0, colon)] = line.Substring(colon + 2);
        }
        return texts;
    }

    public string Text(string path)
    {
        string text;
        return Look().TryGetValue(path, out text) ? text : null;
    }

    /// <summary>Looks every half second until the text at path fits; gives that text.</summary>
    public string WaitUntil(string path, Func<string, bool> fits, double timeoutSeconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        string text = null;
        while (clock.Elapsed.TotalSeconds < timeoutSeconds)
        {
            text = Text(path);
            if (text != null && fits(text)) return text;
            System.Threading.Thread.Sleep(100);
        }
        throw new Xunit.Sdk.XunitException("timed out waiting for " + path + " (last: " + (text ?? "not shown") + ")\n" + string.Join("\n", printed));
    }

    /// <summary>Waits for a printed line that fits (also among those printed before).</summary>
    public string WaitForLine(Func<string, bool> fits, double timeoutSeconds)
    {
        return WaitForLine(fits, timeoutSeconds, 0);
    }

    string WaitForLine(Func<string, bool> fits, double timeoutSeconds, int from)
    {
        string found = null;
        for (int i = from; i < printed.Count && found == null; i++)
        {
            if (fits(printed[i])) found = printed[i];
        }
        Stopwatch clock = Stopwatch.StartNew();
        while (found == null)
        {
            string line;
            double left = timeoutSeconds - clock.Elapsed.TotalSeconds;
            if (left <= 0 || !lines.TryTake(out line, TimeSpan.FromSeconds(left)))
            {
                throw new Xunit.Sdk.XunitException("timed out waiting for a line\n" + string.Join("\n", printed));
            }
            printed.Add(line);
            if (fits(line)) found = line;
        }
        return found;
    }

    /// <summary>The player's saved progress (written on pause and quit).</summary>
    public JObject SavedUserData()
    {
        JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.json")));
        return JObject.Parse((string)prefs["userData"]);
    }

    /// <summary>The HUD's money as a number ("<sprite=0> 1.2K" gives 1200).</summary>
    public double Money()
    {
        return Amount(Text(Hud).Substring("<sprite=0> ".Length));
    }

    /// <summary>A money text of Util.CurrencyToString ("213", "1.21K", "$115.06") as a number.</summary>
    public static double Amount(string text)
    {
        Match m = Regex.Match(text, @"([0-9.]+)\s*([A-Za-z]*)");
        double value = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        int power = Array.IndexOf(new[] { "", "K", "M", "B", "T" }, m.Groups[2].Value);
        return value * Math.Pow(1000, Math.Max(power, 0));
    }

    /// <summary>The camera's position as `look` prints it.</summary>
    public double[] CameraPosition()
    {
        Match m = Regex.Match(Text(Camera), @"\(([-0-9.]+), ([-0-9.]+), ([-0-9.]+)\)");
        return new[] { double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), double.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) };
    }

    /// <summary>Buys the first counter: it opens as free in its popup.</summary>
    public void BuyFirstCounter()
    {
        OpenPopup(Counter0, CounterPopup);
        Assert.Equal("BUY", Text(CounterPopup + "/ButtonUpgrade/Label"));
        Tap(CounterPopup + "/ButtonUpgrade");
        ClosePopup(CounterPopup);
    }

    /// <summary>Taps a counter or a station and waits until its popup shows: a popup opens once
    /// the camera has moved there, and closes once the camera is back.</summary>
    public void OpenPopup(string path, string popup)
    {
        Tap(path);
        WaitForPopup(popup, true);
    }

    public void ClosePopup(string popup)
    {
        Tap(popup + "/ButtonClose");
        WaitForPopup(popup, false);
    }

    void WaitForPopup(string popup, bool shown)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (Look().Keys.Any(path => path.StartsWith(popup + "/", StringComparison.Ordinal)) != shown)
        {
            Assert.True(clock.Elapsed.TotalSeconds < 5, popup + (shown ? " not shown" : " still shown") + " after 5 s");
            System.Threading.Thread.Sleep(100);
        }
    }

    /// <summary>Checks in the passenger at the front of the first counter's queue: a tap starts it,
    /// more taps shorten it, until the train station counts one more waiting.</summary>
    public void CheckIn(int waitingAfter)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (Text(TrainStation + "/passengerCountText") != waitingAfter.ToString())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 15, "no check-in in 15 s");
            Tap(Lane0);
            System.Threading.Thread.Sleep(200);
        }
    }

    /// <summary>Buys the first counter, checks in two passengers, lets them board and taps the
    /// train away; gives back once they wait at the rocket station.</summary>
    public void DeliverTwoPassengers()
    {
        BuyFirstCounter();
        CheckIn(1);
        CheckIn(2);
        // Each waiting passenger boards 5 s after reaching the station.
        WaitUntil(TrainStation + "/Trains/Train(Clone)/PassengerCount", t => t == "2", 15);
        Tap(Train);
        WaitUntil(TrainStation + "/processText", t => t.EndsWith("s") && char.IsDigit(t[0]), 5);
        WaitUntil(RocketStation + "/passengerCountText", t => t == "2", 15);
    }

    void Quit()
    {
        if (process == null) return;
        if (!process.HasExited)
        {
            try
            {
                Send("quit");
            }
            catch (Exception)
            {
            }
            if (!process.WaitForExit(10000)) process.Kill(true);
        }
        process.WaitForExit();
        process.Dispose();
        process = null;
        string line;
        while (lines.TryTake(out line)) printed.Add(line);
    }

    public void Dispose()
    {
        Quit();
        if (server != null) server.Dispose();
        try
        {
            Directory.Delete(dataDir, true);
        }
        catch (IOException)
        {
        }
    }
}
