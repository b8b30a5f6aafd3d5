/*
 * Keeps one shared instance that unpacks an update zip into the Download folder under the
 * persistent data path, one entry per coroutine step, and remembers the file list carried in that
 * zip. After Unzip, deleteObsoleteFile uses the list to remove downloaded files the new version no
 * longer names, and saveDownloadAssetInfo writes the list into the folder. Both do nothing when
 * the last zip had no list. deleteDownload removes the whole folder.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Linq;

/** 下载资源管理：更新包解压到持久数据文件夹下的下载文件夹 */
public class ResourcesManage
{
    private const string AssetListName = "AssetList.txt";      // 更新包里新版本全部文件的列表，一行一个相对路径
    private static ResourcesManage _manage;
    private string[] _assetList;                                // 最近解压的文件列表

    private ResourcesManage() { }

    /** 取得资源管理对象 */
    public static ResourcesManage Manage
    {
        get {
            if (_manage == null) { _manage = new ResourcesManage(); }
            return _manage;
        }
    }

    /** 下载文件夹 */
    public string DownloadPath
    {
        get
        {
            return Application.persistentDataPath + "/Download/";
        }
    }

    /** 删除下载文件夹 */
    public bool deleteDownload()
    {
        if (Directory.Exists(DownloadPath))
        {
            Directory.Delete(DownloadPath, true);
        }
        return true;
    }

    /** 解压更新包到下载文件夹，position 从 0 起，全部写完时为 1 */
    public IEnumerator Unzip(byte[] zipData, Action<float> onPosition)
    {
        // Reset first, so a zip without a list leaves this null and the two later steps skip,
        // rather than reusing an earlier zip's list.
        _assetList = null;
        using (ZipArchive zip = new ZipArchive(new MemoryStream(zipData)))
        {
            for (int i = 0; i < zip.Entries.Count; i++)
            {
                // Reported before each entry, so with 2 entries the positions are 0 and 0.5, then
                // 1 after the loop.
                onPosition((float)i / zip.Entries.Count);
                ZipArchiveEntry entry = zip.Entries[i];
                // The list must sit at the zip root under exactly this name; it is read into
                // memory, not extracted. Lines are trimmed, which drops a trailing \r, and blank
                // lines are dropped.
                if (entry.FullName == AssetListName)
                {
                    using (StreamReader reader = new StreamReader(entry.Open()))
                    {
                        _assetList = reader.ReadToEnd().Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
                    }
                }
                else if (!entry.FullName.EndsWith("/"))
                {
                    string file = DownloadPath + entry.FullName;
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // Overwrite is on, so a file left by an earlier version is replaced.
                    entry.ExtractToFile(file, true);
                }
                // One entry per resumption, so a large zip spreads over many frames.
                yield return null;
            }
        }
        onPosition(1);
    }

    /** 删除新版本列表里没有的下载文件 */
    public void deleteObsoleteFile()
    {
        if (_assetList == null || !Directory.Exists(DownloadPath)) return;
        foreach (string file in Directory.GetFiles(DownloadPath, "*", SearchOption.AllDirectories))
        {
            string name = Path.GetRelativePath(DownloadPath, file);
            // The list file itself is kept even though it never names itself.
            if (name != AssetListName && !_assetList.Contains(name))
            {
                File.Delete(file);
            }
        }
    }

    /** 保存新版本的文件列表 */
    public void saveDownloadAssetInfo()
    {
        if (_assetList == null) return;
        Directory.CreateDirectory(DownloadPath);
        File.WriteAllLines(DownloadPath + AssetListName, _assetList);
    }
}
