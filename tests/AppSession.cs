using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

    /// <summary>Starts the app, types the commands, ends its input and returns all it printed.</summary>
    public string Run(params string[] commands)
    {
        string app = typeof(StartScene).Assembly.Location;
        var info = new ProcessStartInfo("dotnet", "\"" + app + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = Dir,
        };
        info.Environment["UNITY_HOSTS"] = Path.Combine(Dir, "hosts.txt");
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Dir, "persistent");
        info.Environment["UNITY_DATA_PATH"] = Path.Combine(Dir, "data");
        using var process = Process.Start(info);
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEndAsync();
        foreach (string command in commands)
        {
            process.StandardInput.WriteLine(command);
        }
        process.StandardInput.Close();
        if (!process.WaitForExit(180000))
        {
            process.Kill(true);
            throw new TimeoutException("the app did not end: " + output.Result);
        }
        return output.Result + error.Result;
    }

    public void Dispose()
    {
        Server.Stop();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
