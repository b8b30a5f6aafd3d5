/*
 * Runs the updater through the player loop against served version texts and zips, then checks the
 * Download folder, the stored NativeVersionCode and the UI. One test calls ResourcesManage
 * directly, without the loop. Others cover failed checks and downloads that recover once the file
 * is served, and the game log switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

/** 更新流程（基础资源版本 100，渠道 Test） */
public class UpdataTest : PlayerTest
{
    private string download { get { return Path.Combine(dataPath, "Download"); } }
    /// <summary>
    /// -1 when no code has been stored.
    /// </summary>
    private int stored { get { return PlayerPrefs.GetInt("NativeVersionCode", -1); } }

    [Fact]
    public void NoUpdateEntersGameAtOnce()
    {
        PlayerPrefs.SetInt("NativeVersionCode", 105);
        // The stored 105 equals the highest served version, so no download is expected and the
        // progress bar stays hidden.
        serveVersion("101||a.zip|1|0|说明|r101", "105||b.zip|1|0|说明|r105");
        Assert.True(run(loaded));
        Assert.False(root.transform.FindChild("UpdataCanvas/Progress").gameObject.activeSelf);
        Assert.Equal(105, stored);
    }

    [Fact]
    public void HotUpdateAppliesEachVersionInOrder()
    {
        serveVersion("101||v101.zip|0.01|0|第一次|r101", "102||v102.zip|0.01|0|第二次|r102");
        // v101 lists a and b; v102 lists a and c. After both, b is obsolete and deleted, while a,
        // unpacked only by the first zip, stays.
        serve("res/r101/Android/Test/v101.zip", zip("ui/a.txt", "a", "b.txt", "b", "AssetList.txt", "ui/a.txt\nb.txt"));
        serve("res/r102/Android/Test/v102.zip", zip("c.txt", "c", "AssetList.txt", "ui/a.txt\nc.txt"));
        Assert.True(run(loaded));
        Assert.Equal("a", File.ReadAllText(Path.Combine(download, "ui/a.txt")));
        Assert.True(File.Exists(Path.Combine(download, "c.txt")));
        Assert.False(File.Exists(Path.Combine(download, "b.txt")));
        Assert.Equal(new[] { "ui/a.txt", "c.txt" }, File.ReadAllLines(Path.Combine(download, "AssetList.txt")));
        Assert.Equal(102, stored);
        Assert.Equal("第二次", root.transform.FindChild("UpdataCanvas/UpdataExplain/Scroll View/Viewport/Content").GetComponent<Text>().text);
        Assert.Equal(1, root.transform.FindChild("UpdataCanvas/Progress").GetComponent<Scrollbar>().size);
    }

    [Fact]
    public void ZipWithoutListMakesNothingObsolete()
    {
        Directory.CreateDirectory(download);
        File.WriteAllText(Path.Combine(download, "old.txt"), "old");
        List<float> positions = new List<float>();
        IEnumerator unzip = ResourcesManage.Manage.Unzip(zip("a.txt", "a", "b/c.txt", "c"), positions.Add);
        // Stepping the iterator by hand runs Unzip without the player loop.
        while (unzip.MoveNext()) { }
        ResourcesManage.Manage.deleteObsoleteFile();
        ResourcesManage.Manage.saveDownloadAssetInfo();
        // Two entries and no list give 0 and 0.5, then 1. The list stays null, so the next two
        // calls did nothing and old.txt survives.
        Assert.Equal(new[] { 0, 0.5f, 1 }, positions);
        Assert.Equal("c", File.ReadAllText(Path.Combine(download, "b/c.txt")));
        Assert.True(File.Exists(Path.Combine(download, "old.txt")));
        Assert.False(File.Exists(Path.Combine(download, "AssetList.txt")));
    }

    [Fact]
    public void OldResourcesAreDeletedAtStart()
    {
        PlayerPrefs.SetInt("NativeVersionCode", 100);
        Directory.CreateDirectory(download);
        File.WriteAllText(Path.Combine(download, "old.txt"), "old");
        // No versions are served, yet the scene still loads and the Download folder is removed.
        serveVersion();
        Assert.True(run(loaded));
        Assert.False(Directory.Exists(download));
    }

    [Fact]
    public void FailedCheckShowsNetworkTipAndRetries()
    {
        // Nothing is served yet, so the version request gets 404.
        Assert.True(run(() => tips.StartsWith("您的网络不稳定")));
        serveVersion();
        Assert.True(run(loaded));
    }

    [Fact]
    public void FailedDownloadShowsTipAndRetries()
    {
        serveVersion("101||v101.zip|0.01|0|说明|r101");
        // The zip is not served yet, so its request gets 404; once it is served, the same session
        // retries and finishes.
        Assert.True(run(() => tips.StartsWith("下载更新文件失败")));
        serve("res/r101/Android/Test/v101.zip", zip("a.txt", "a"));
        Assert.True(run(loaded));
        Assert.Equal(101, stored);
    }

    [Fact]
    public void GameLogReachesServerUntilSwitchedOff()
    {
        serveVersion();
        Assert.True(run(() => printed.Contains("step=StartLogin")));
        Assert.Contains("log opcode=1540 device=" + SystemInfo.deviceUniqueIdentifier + " step=GetBegin channelId=1", printed);

        PlayerPrefs.SetInt("PP_GAME_LOG", 1);
        // restart clears printed output, so any log line seen afterwards would come from the
        // second launch.
        restart();
        Assert.True(run(loaded));
        // Gives any pending log requests time to reach the server before checking.
        Thread.Sleep(300);
        Assert.DoesNotContain("log opcode", printed);
    }
}
