using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Makes the launcher as Main does, in a fresh data folder, and answers its message boxes and dialogs from a timer.
public abstract class Harness : IDisposable
{
    public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
    static readonly Type Launcher = Assembly.Load("VELNONEX").GetType("VELNONEX");
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "velnonex-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Messages = new List<string>();
    protected Action<Form> OnDialog;
    protected Form Form;
    System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer();

    protected Harness()
    {
        Directory.CreateDirectory(Data);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
        Registry.CurrentUser.DeleteSubKeyTree("Software\\SAMP", false);
        watcher.Interval = 50;
        watcher.Tick += delegate
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.Close();
                }
                else if (f.Text == "Configuracoes VELNONEX" && OnDialog != null) { Action<Form> act = OnDialog; OnDialog = null; act(f); }
        };
        watcher.Start();
    }

    public void Dispose()
    {
        watcher.Stop();
        if (Form != null && !Form.IsDisposed) { Set("installing", false); Form.Close(); Form.Dispose(); }
        Registry.CurrentUser.DeleteSubKeyTree("Software\\SAMP", false);
        Directory.Delete(Data, true);
    }

    static string FindRoot(string dir) { return Directory.Exists(Path.Combine(dir, "stubs")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/'))); }

    protected string Config { get { return Path.Combine(Data, "ZalraTo", "config.txt"); } }
    protected string GamePath { get { return Path.Combine(Data, "ZalraTo", "Game"); } }

    // Shows the launcher and pumps it until the intro has ended.
    protected Form Make()
    {
        Form = (Form)Activator.CreateInstance(Launcher, true);
        Form.Show();
        Assert.True(Wait(() => Get<object>("intro") == null && Form.Opacity == 1 && Get<object>("introBounds").Equals(Form.Bounds)), "the intro did not end");
        return Form;
    }

    protected T Get<T>(string name) { return (T)Launcher.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
    protected void Set(string name, object value) { Launcher.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value); }
    protected string Text(string name) { return Get<Control>(name).Text; }

    protected static bool Wait(Func<bool> done, int ms = 20000)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done()) { if (clock.ElapsedMilliseconds > ms) return false; Application.DoEvents(); Thread.Sleep(10); }
        return true;
    }

    protected static Button Find(Control root, string text)
    {
        foreach (Control c in root.Controls) { if (c is Button && c.Text == text) return (Button)c; Button b = Find(c, text); if (b != null) return b; }
        return null;
    }

    protected void Click(string text) { Find(Form, text).PerformClick(); }

    // A game folder from stubs/game: gta_sa.exe alone, or with samp.exe, samp.dll and samp.saa.
    protected string GameFolder(string path, bool samp)
    {
        Directory.CreateDirectory(path);
        foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "game")))
            if (Path.GetFileName(file) == "gta_sa.exe" || samp && Path.GetFileName(file) != "samp-args.txt") File.Copy(file, Path.Combine(path, Path.GetFileName(file)));
        return path;
    }

    protected void WriteConfig(string nick, string folder) { Directory.CreateDirectory(Path.GetDirectoryName(Config)); File.WriteAllLines(Config, new[] { nick, folder }); }

    public static Process Stub(string exe, string args)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "stubs", "bin", exe) + "\" " + args);
        info.UseShellExecute = false; info.RedirectStandardOutput = true; info.RedirectStandardError = true;
        return Process.Start(info);
    }
}

// The download server stand-in, serving one folder for the whole run; the launcher reads its address once.
public sealed class Downloads : IDisposable
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "velnonex-files-" + Guid.NewGuid().ToString("N"));
    readonly Process server;

    public Downloads()
    {
        Directory.CreateDirectory(Folder);
        TcpListener free = new TcpListener(IPAddress.Loopback, 0); free.Start(); int port = ((IPEndPoint)free.LocalEndpoint).Port; free.Stop();
        Environment.SetEnvironmentVariable("VELNONEX_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("VELNONEX_DOWNLOADS", "http://127.0.0.1:" + port);
        server = Harness.Stub("downloads.exe", "\"" + Folder + "\" " + port);
        Thread.Sleep(1500);
    }

    public void Dispose() { server.Kill(); server.WaitForExit(); Directory.Delete(Folder, true); }
}

[CollectionDefinition("launcher")]
public class LauncherCollection : ICollectionFixture<Downloads> { }
