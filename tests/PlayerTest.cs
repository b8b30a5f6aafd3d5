/*
 * Base class for the player-loop tests. The static constructor routes HTTP through the local
 * server on port 8015, captures console output and serves one shared temp folder. Each test
 * instance gets its own persistent data folder and an emptied server folder. Tests publish files
 * with serveVersion and serve, then call run, which builds the example UI on first use and steps
 * frames until a condition holds or ten seconds pass.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/** 每个测试：新的持久数据文件夹和服务器文件夹，GameUpdata 在例子搭的界面里由玩家循环对着服务器替身跑 */
public abstract class PlayerTest
{
    protected static readonly string serverFolder = Directory.CreateTempSubdirectory().FullName;
    protected static readonly StringWriter output = new StringWriter();
    protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;
    protected GameObject root;

    static PlayerTest()
    {
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8015");
        // Synchronized because WWW downloads finish on thread-pool threads while the loop prints.
        Console.SetOut(TextWriter.Synchronized(output));
        UpdateServer.Start(serverFolder);
    }

    protected PlayerTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        // Only subfolders are removed, and the version text lives under try/, so a test that
        // serves nothing gets 404 for it.
        foreach (string folder in Directory.GetDirectories(serverFolder)) Directory.Delete(folder, true);
        restart();
    }

    /** 下一次 run 是新的一次启动：新的界面，清空打印 */
    protected void restart()
    {
        root = null;
        SceneManager.loadedScene = null;
        lock (output) output.GetStringBuilder().Clear();
    }

    protected string printed { get { lock (output) return output.ToString(); } }
    protected string tips { get { return root.transform.FindChild("UpdataCanvas/TipsText").GetComponent<Text>().text; } }

    /** 版本文本：资源地址#版本#版本... */
    protected void serveVersion(params string[] versions)
    {
        serve("try/version.fuck", Encoding.UTF8.GetBytes("http://www.update-server.example/res/#" + string.Join("#", versions)));
    }

    protected void serve(string path, byte[] data)
    {
        string file = Path.Combine(serverFolder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, data);
    }

    /** 压缩包：名字, 内容, 名字, 内容... */
    protected static byte[] zip(params string[] entries)
    {
        MemoryStream stream = new MemoryStream();
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            for (int i = 0; i < entries.Length; i += 2)
            {
                // Arguments are read in pairs, so an odd count throws at the last name.
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entries[i]).Open())) writer.Write(entries[i + 1]);
            }
        }
        return stream.ToArray();
    }

    /** 第一次时搭界面，跑到 until 为真，最多 10 秒 */
    protected bool run(Func<bool> until)
    {
        if (root == null) root = Start.Build();
        DateTime end = DateTime.Now.AddSeconds(10);
        // The deadline is folded into the stop condition; the return checks only the caller's
        // condition, so a timeout gives false.
        Start.Run(root, () => until() || DateTime.Now > end, 1);
        return until();
    }

    protected bool loaded() { return SceneManager.loadedScene == "gameScene"; }
}
