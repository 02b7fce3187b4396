using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Backend;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One phone: the server replacement on a free loopback port, the hosts setting pointing at it, a data
/// folder of its own, and the app started through its real start and driven by console commands.
/// </summary>
public sealed class AppSession : IDisposable
{
    public BackendServer Server { get; }
    public string Dir { get; }
    public string Persistent => Path.Combine(Dir, "persistent");
    /// <summary>Settings of the engine stand-in (environment variables) for the next start.</summary>
    public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

    const string Sync = "console: no object __sync__";
    Process process;
    readonly StringBuilder output = new StringBuilder();
    int read;

    public AppSession()
    {
        Dir = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new BackendServer();
        Server.Start(port);
        string target = "127.0.0.1:" + port;
        File.WriteAllLines(Path.Combine(Dir, "hosts.txt"), new[]
        {
            "203.0.113.10 " + target, "203.0.113.10:80 " + target,
            "203.0.113.10:8080 " + target, "203.0.113.15:8080 " + target,
        });
    }

    /// <summary>Starts the app (again, on the same phone data) and returns what start-up printed.</summary>
    public string Start()
    {
        var info = new ProcessStartInfo("dotnet", "\"" + typeof(StartScene).Assembly.Location + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = Dir,
        };
        info.Environment["UNITY_HOSTS"] = Path.Combine(Dir, "hosts.txt");
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Persistent;
        info.Environment["UNITY_DATA_PATH"] = Path.Combine(Dir, "data");
        foreach (var setting in Settings)
        {
            info.Environment[setting.Key] = setting.Value;
        }
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); Monitor.PulseAll(output); } };
        process.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); Monitor.PulseAll(output); } };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return Do();
    }

    /// <summary>Runs the commands, each once the previous one has settled, and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            process.StandardInput.WriteLine(command);
        }
        process.StandardInput.WriteLine("show __sync__");
        lock (output)
        {
            var limit = Stopwatch.StartNew();
            while (output.ToString(read, output.Length - read).IndexOf(Sync, StringComparison.Ordinal) < 0)
            {
                if (process.HasExited || limit.Elapsed.TotalSeconds > 120)
                {
                    throw new Exception("the app stopped answering:\n" + output.ToString(read, output.Length - read));
                }
                Monitor.Wait(output, 200);
            }
            string text = output.ToString(read, output.Length - read);
            read = output.Length;
            return text;
        }
    }

    /// <summary>Logs in on the login screen with a phone the screen lets in without an SMS code.</summary>
    public string Login(string phone = "10000000001")
    {
        return Do("type Canvas/LoginUIState/phoneNumInput " + phone, "send Canvas/LoginUIState PhoneNumInputEnd",
            "type Canvas/LoginUIState/smsCodeInput 0000", "send Canvas/LoginUIState SmsCodeInputEnd",
            "click Canvas/LoginUIState/LoginBtn");
    }

    /// <summary>Ends the app's input and returns what it printed until it ended.</summary>
    public string Quit()
    {
        process.StandardInput.Close();
        if (!process.WaitForExit(60000))
        {
            process.Kill(true);
        }
        process.WaitForExit();
        lock (output)
        {
            string text = output.ToString(read, output.Length - read);
            read = output.Length;
            return text;
        }
    }

    public void Dispose()
    {
        if (process != null && !process.HasExited)
        {
            process.Kill(true);
        }
        Server.Stop();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
