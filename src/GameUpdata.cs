/*
 * Runs the startup update flow of an Android Unity game and wraps the static Java bridge that this
 * flow and the rest of the game call. Awake finds the UI pieces and starts checkUpdata.
 * checkUpdata first clears downloaded resources when the saved resource version is not above the
 * APK's base version, then posts channel, version and device id to the update server until a reply
 * arrives. The reply becomes a server root plus UpdataInfo entries, which updataGame walks: it
 * downloads each non-forced zip and raises the saved version until nothing is newer, then loads
 * the game scene, while a forced entry installs an APK or opens a browser and stops. Coroutines
 * raise _targetProgress and Update moves the bar toward it, and NativeConnect caches channel id,
 * channel name and base version after the first Java call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake looks up UpdataCanvas/Progress, TipsText and UpdataExplain by path, so the object this
/// sits on must have those children or startup fails.
/// </summary>
public class GameUpdata:MonoBehaviour {
    /// <summary>
    /// PlayerPrefs key for the resource version stored after the last fully unzipped hot update.
    /// </summary>
    private const string PP_NativeVersionCode = "NativeVersionCode";
    /// <summary>
    /// Set from the first '#' field of the update reply, so it stays empty until checkUpdata
    /// succeeds; getResourcesPath puts it in front of every download URL.
    /// </summary>
    public static string ResourcesServerPath = string.Empty;

    private Text tipsText;              // 提示文本
    private Scrollbar progress;         // 进度
    /// <summary>
    /// Raised only through the targetProgress setter, and set back to 0 when a download starts,
    /// when a download fails, and once the bar is full.
    /// </summary>
    private float _targetProgress = 0;  // 想达到进度
    /// <summary>
    /// Called once when the bar reaches 1 and then cleared; updataGame sets it to enterGame so the
    /// scene loads only after the bar has filled.
    /// </summary>
    private Action overProgress;        // 进度完成后回调
    private GameObject updataExplain;   // 更新说明
    private Text updataExplainText;     // 更新说明文本

    private void Awake()
    {
        // Turns off Unity's default logger for the whole app, so the Debug.Log calls in this file
        // print nothing.
        Debug.logger.logEnabled = false;
        progress = transform.FindChild("UpdataCanvas/Progress").GetComponent<Scrollbar>();
        tipsText = transform.FindChild("UpdataCanvas/TipsText").GetComponent<Text>();

        updataExplain = transform.FindChild("UpdataCanvas/UpdataExplain").gameObject;
        updataExplainText = updataExplain.transform.FindChild("Scroll View/Viewport/Content").GetComponent<Text>();

        // 添加 Logo
        GameObject logo = GameObject.Instantiate(Resources.Load<GameObject>("Logo/Logoin_logo"));
        // false keeps the logo's local layout rather than its world position, so it sits inside
        // the canvas as authored.
        logo.transform.SetParent(transform.FindChild("UpdataCanvas"), false);

        // 开始检查自动更新
        StartCoroutine(checkUpdata());
    }

    /** 更新进度 */
    private void Update()
    {
        // Moves the bar at most 0.01 per frame, so a fill from 0 to 1 takes at least 100 frames;
        // Update never lowers it, and a lower target just leaves it where it is.
        if (_targetProgress > progress.size)
        {
            progress.size += 0.01f;
            // Keeps the last step from overshooting: at size 0.995 and target 1, adding 0.01 gives
            // 1.005, which is cut back to 1.
            progress.size = Math.Min(progress.size, _targetProgress);
            if (progress.size >= 1)
            {
                // With the target at 0 no further steps run, and the callback is nulled after its
                // call so a later fill cannot fire it again.
                _targetProgress = 0;
                if (overProgress != null)
                {
                    overProgress();
                    overProgress = null;
                }
            }
        }
    }

    /** 取得更新的资源版本 */
    public static int getCurrentVersionCode()
    {
        // Falls back to the APK's base version when no hot update has been saved yet.
        int versionCode = PlayerPrefs.GetInt(PP_NativeVersionCode, NativeConnect.Connect.BaseResVersionCode);

        // 如果本地资源版本号小于基础版本号，则取更新版本号，以防servie意外挂掉导致高版本覆盖低版本
        // 这样取的版本号会为基础版本号，取到的数据为缓存数据，从而避免了高版本覆盖低版本的情况
        versionCode = Math.Max(versionCode, NativeConnect.Connect.BaseResVersionCode);
        return versionCode;
    }

    /** 检查老版本是否更新过*/
    private IEnumerator checkOldResources()
    {
        // Cleanup runs only when the saved version is at or below the base version, which covers a
        // first run and an installed APK whose base version has reached or passed the saved
        // hot-update version.
        int versionCode = PlayerPrefs.GetInt(PP_NativeVersionCode, NativeConnect.Connect.BaseResVersionCode);
        if (versionCode <= NativeConnect.Connect.BaseResVersionCode)
        {
            // 检查是否有旧版本资源
            yield return ResourcesManage.Manage.deleteDownload();

            // 由于删除了缓存文件夹，所以APK版本为最小版本
            PlayerPrefs.SetInt(PP_NativeVersionCode, NativeConnect.Connect.BaseResVersionCode);
        }
        // Yields one frame so the caller waits even when no cleanup ran.
        yield return new WaitForEndOfFrame();
    }

    /** 检查文件更新 */
    private IEnumerator checkUpdata()
    {
        // 检查旧版资源
        yield return checkOldResources();

        // 关闭更新进度
        progress.gameObject.SetActive(false);
        showTips("正在查找更新信息");
        yield return new WaitForEndOfFrame();

        // 构建更新信息和版本号
        string beginPath = "http://www.update-server.example/try/version.fuck";  // 取得游戏更新信息加载地址
        // Adding a form makes the request a POST carrying channel id, the effective version from
        // getCurrentVersionCode, and the device id.
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("spId", NativeConnect.Connect.ChannelID);
        wwwForm.AddField("version", getCurrentVersionCode());
        wwwForm.AddField("deviceCode", NativeConnect.Connect.UUID);
        int waitInt = 0;
        // waitInt only serves as a loop flag and is set to -1 on success, so failed requests retry
        // once per second with no limit.
        while (waitInt >= 0)
        {
            // Sent on every attempt, retries included.
            submitGameLog("GetBegin");
            WWW www = new WWW(beginPath, wwwForm);
            yield return www;

            // 检查更新信息
            if (string.IsNullOrEmpty(www.error))
            {
                // Reply layout is the server root, then '#'-separated entries, e.g.
                // 'root#4|...#5|...' gives a root and two entries; empty pieces, such as one after
                // a trailing '#', are skipped.
                string[] updataMethod = www.text.Split('#');
                ResourcesServerPath = updataMethod[0];          // 更新资源地址
                List<UpdataInfo> updataInfo = new List<UpdataInfo>();
                for (int i = 1; i < updataMethod.Length; i++)
                {
                    if (string.IsNullOrEmpty(updataMethod[i])) continue;
                    // An entry with fewer than seven '|' fields or a non-numeric number throws
                    // here, which ends checkUpdata before the update starts.
                    UpdataInfo info = new UpdataInfo(updataMethod[i]);
                    updataInfo.Add(info);
                }
                // Started as its own coroutine and given the entries in server order, which
                // updataGame's first-match search depends on.
                StartCoroutine(updataGame(updataInfo));     // 开始更新
                waitInt = -1;
                www.Dispose();
            }
            else
            {
                www.Dispose();
                showTips("您的网络不稳定，正在获取更新信息，请保持网络畅通!");
                yield return new WaitForSeconds(1);
            }
        }
    }

    /** 游戏更新 */
    private IEnumerator updataGame(List<UpdataInfo> updataInfo)
    {
        submitGameLog("StartCheckUpdate");
        showTips("正在检查更新");
        overProgress = null;
        bool isRun = true;
        // Each pass reads the version again, so after a hot update raises it the next pass picks
        // the following entry; e.g. at version 3 with entries 4, 5 and 6 it downloads 4, then 5,
        // then 6, then enters the game.
        while (isRun)
        {
            // 取得更新前资源
            int currentVersionCode = getCurrentVersionCode();
            // If a non-forced download fails, the saved version is unchanged, so the next pass
            // picks the same entry and retries it.
            UpdataInfo needUpdataInfo = null;
            for (int i = 0; i < updataInfo.Count; i++)
            {
                // Takes the first entry whose id is higher, not the highest one, so entries need
                // to arrive in ascending order.
                if (currentVersionCode < updataInfo[i].id)
                {
                    needUpdataInfo = updataInfo[i];
                    break;
                }
            }

            // 获取到更新信息
            if (needUpdataInfo != null)
            {
                // 开启更新说明
                showUpdataExplain(needUpdataInfo.explain);

                // 如果强制更新
                if (needUpdataInfo.force > 0)
                {
                    // 自有渠道直接下载安装包
                    if (NativeConnect.Connect.ChannelName.Equals("AlsaVex") || NativeConnect.Connect.ChannelName.Equals("Test"))
                    {
                        // Only the two channel names checked above install in the app; the package
                        // is stored under the last segment of resPath, e.g. 'pkg/game_2.apk' is
                        // saved as 'game_2.apk', and a file already saved under that name is
                        // installed without downloading again.
                        string resPath = needUpdataInfo.resPath;
                        string fileName = resPath.Substring(resPath.LastIndexOf("/") + 1);
                        if (!existsFile(Application.persistentDataPath, fileName))
                        {
                            yield return downloadRes(needUpdataInfo, fileName);
                        }
                        else
                        {
                            installAPK(Application.persistentDataPath + "/" + fileName, true);
                        }
                    }
                    else
                    {
                        // 打开浏览器更新
                        openUrl(needUpdataInfo);
                    }
                    // A forced entry always ends the loop, whatever the outcome, so this path
                    // never loads the game scene.
                    isRun = false;
                }
                else
                {
                    // 下载资源
                    yield return downloadRes(needUpdataInfo, string.Empty);
                }
            }
            else
            {
                // 没有更新
                if (progress.gameObject.activeSelf && progress.size < 1)
                {
                    // If a download showed the bar and it is not full, Update finishes the fill
                    // and loads the scene through the callback; otherwise the scene loads at once.
                    targetProgress = 1;
                    overProgress = enterGame;
                }
                else
                {
                    enterGame();
                }
                isRun = false;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /** 进入游戏 */
    private void enterGame()
    {
        submitGameLog("StartLogin");
        showTips("正在进入游戏");
        // Loads by name, so gameScene must be in the build's scene list.
        SceneManager.LoadScene("gameScene");
    }

    /** 强制游戏浏览器更新 */
    private void openUrl(UpdataInfo data)
    {
        submitGameLog("OpenURL");
        // resPath only appears in the message, while channelPath is what the browser opens; with
        // an empty channelPath only the message is shown.
        if (!string.IsNullOrEmpty(data.resPath))
        {
            showTips(string.Format("您的版本过低，请前往{0:s}进行更新!", data.resPath));
        }
        else
        {
            showTips("您的版本过低需要更新！");
        }
        if (!string.IsNullOrEmpty(data.channelPath))
        {
            Application.OpenURL(data.channelPath);
        }
    }

    /** 下载资源包 */
    private IEnumerator downloadRes(UpdataInfo needUpdataInfo, string fileName)
    {
        // Resets target and bar so each download starts from zero, since the targetProgress setter
        // can only raise the target.
        _targetProgress = 0;
        progress.gameObject.SetActive(true);
        progress.size = 0;
        // force 0 is a zip hot update; any other value is a full package.
        submitGameLog(needUpdataInfo.force == 0 ? "DownloadZIP" : "DownloadPackage");
        showTips(string.Format("正在下载{0:0.00}M更新文件，请稍候", needUpdataInfo.size));

        // 取得下载地址
        string updataPath = getResourcesPath(needUpdataInfo.resFolder, needUpdataInfo.resPath);
        Debug.Log("下载资源包地址：" + updataPath);

        // 开始下载资源包
        WWW www = new WWW(updataPath);
        if (www != null)
        {
            // 等待资源包下载完成
            while (!www.isDone)
            {
                // Download progress is capped at 0.9; the rest is filled after the package is
                // saved, or by updataGame once no hot update is left.
                targetProgress = Mathf.Min(www.progress, .9f);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();

            // 资源包下载完成
            if (string.IsNullOrEmpty(www.error))
            {
                if (needUpdataInfo.force == 0)
                {
                    // 开始解压
                    submitGameLog("UpdateUnzip");
                    showTips("正在解压文件");
                    // The bytes are read before Dispose releases the request, and only the array
                    // is passed on to the unzip.
                    byte[] zipData = www.bytes;
                    www.Dispose();
                    // Only when the callback reports exactly 1 are obsolete files deleted, asset
                    // info saved and the new version stored, so an unzip that stops partway keeps
                    // the old version and the entry is chosen again later.
                    yield return ResourcesManage.Manage.Unzip(zipData, (position) =>
                    {
                        // 解压完成
                        if (position == 1)
                        {
                            submitGameLog("OverUnzipAndDeleteFile");
                            ResourcesManage.Manage.deleteObsoleteFile();        // 删除旧文件
                            ResourcesManage.Manage.saveDownloadAssetInfo();     // 保存新数据信息
                            PlayerPrefs.SetInt(PP_NativeVersionCode, needUpdataInfo.id);     // 更新资源版本
                            submitGameLog("OverUpdataHot" + needUpdataInfo.id);
                        }
                    });
                }
                else
                {
                    // 保存安装资源包，并更新
                    submitGameLog("SavePackage");
                    showTips("正在保存安装包请稍候！");
                    // storeFile runs synchronously; yielding its bool result only waits one frame.
                    yield return storeFile(Application.persistentDataPath, fileName, www.bytes);
                    targetProgress = 1;
                    yield return new WaitForEndOfFrame();

                    www.Dispose();
                    ResourcesManage.Manage.deleteDownload();            // 删除原有的下载文件
                    // Passing true skips the explicit installer activity and NEW_TASK flag,
                    // leaving Android to pick the handler.
                    installAPK(Application.persistentDataPath + "/" + fileName, true);    // 安装APK
                }
            }
            else
            {
                www.Dispose();
                // Drops the target so the bar stops where it is; for a hot update the next pass of
                // updataGame calls downloadRes again, which resets the bar to 0.
                _targetProgress = 0;
                showTips("下载更新文件失败，请检查网络");
                yield return new WaitForSeconds(.5f);
            }
        }
    }

    private static string _platformPath = string.Empty;
    /** 取得平台路径 */
    private static string PlatformPath
    {
        get
        {
            // Built once from the channel name and then reused, e.g. channel 'X' gives
            // 'Android/X/'.
            if (string.IsNullOrEmpty(_platformPath))
            {
                _platformPath = string.Format("Android/{0:s}/", NativeConnect.Connect.ChannelName);
            }
            return _platformPath;
        }
    }

    /** 取得资源服务器资源包路径 */
    public static string getResourcesPath(string resFolder, string path)
    {
        // The 's' specifiers have no effect on strings, so this joins the four values, adding a
        // '/' only after resFolder; ResourcesServerPath must carry its own trailing separator.
        return string.Format("{0:s}{1:s}/{2:s}{3:s}", ResourcesServerPath, resFolder, PlatformPath, path);
    }

    /** 提示与上一个值进度最小值高的进度*/
    private float targetProgress { set { _targetProgress = Mathf.Max(_targetProgress, Mathf.Clamp(value, .01f, 1f)); } }

    /** 显示提示文本 */
    private void showTips(string showText)
    {
        // Stopping by string name works only because the animation is also started by name; the
        // restarted coroutine takes the new text as its base.
        StopCoroutine("showTipsText");
        tipsText.text = showText;
        StartCoroutine("showTipsText");
    }

    /** 显示提示文本动画 */
    private IEnumerator showTipsText()
    {
        // Shows zero to three dots in turn, one step per second: 'text', 'text.', 'text..',
        // 'text...', then back to none.
        string originally = tipsText.text;
        int oneWait = 0;
        while (true)
        {
            tipsText.text = originally;
            for (int i = 0; i < oneWait; i++)
            {
                tipsText.text += ".";
            }
            yield return new WaitForSeconds(1f);
            oneWait++;
            if (oneWait > 3)
            {
                oneWait = 0;
            }
        }
    }

    /** 显示更新说明 */
    private void showUpdataExplain(string text)
    {
        // Empty text leaves the panel as it was, hidden or still showing an earlier explanation.
        if (!string.IsNullOrEmpty(text))
        {
            updataExplainText.text = text;
            RectTransform rectTransform = updataExplainText.transform as RectTransform;
            Vector2 size = rectTransform.sizeDelta;
            // Sizes the content to the text's preferred height so the scroll view can reach all of
            // it.
            size.y = updataExplainText.preferredHeight;
            rectTransform.sizeDelta = size;
            // Moving the panel to the last sibling draws it above the other canvas elements.
            updataExplain.transform.SetSiblingIndex(updataExplain.transform.parent.childCount);
            updataExplain.SetActive(true);
        }
    }

    /** 返回本地是否存在 */
    private bool existsFile(string path, string name)
    {
        FileInfo fileInfo = new FileInfo(path + "//" + name);
        return fileInfo.Exists;
    }

    /** 保存文件：先写临时文件，写完再换掉同名文件，保存中断时不留下残缺的文件 */
    private bool storeFile(string path, string name, byte[] info)
    {
        // The data goes to name plus '.part' first and is moved over name at the end, so if the
        // write stops partway, existsFile on the final name stays false and the package is
        // downloaded again.
        FileInfo fileInfo = new FileInfo(path + "//" + name + ".part");
        FileStream fs = fileInfo.Create();
        try
        {
            fs.Write(info, 0, info.Length);
        }
        finally
        {
            fs.Close();
            fs.Dispose();
        }
        fileInfo.MoveTo(path + "//" + name, true);
        return true;
    }

    /** 安装APK */
    private bool installAPK(string path, bool bReTry)
    {
        try
        {
            submitGameLog("InstallAPK");
            showTips("正在安装,");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string ACTION_VIEW = intentClass.GetStatic<string>("ACTION_VIEW");
            int FLAG_ACTIVITY_NEW_TASK = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            // An ACTION_VIEW intent with a file URI and the APK MIME type asks Android to open the
            // package for installation.
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);

            AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", file);
            intentObject.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");

            // 安装APK
            if (!bReTry)
            {
                // Only used when bReTry is false; every call in this file passes true.
                intentObject.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
                intentObject.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            }

            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            unityActivity.Call("startActivity", intentObject);
            // Set right after the intent is sent, whatever the install's outcome, so this is the
            // tip left on screen when the game is shown again.
            showTips("安装失败,请尝试重启游戏后重新安装！");
        }
        catch (Exception e)
        {
            // Any exception from the Java calls is caught here and reported as false; the callers
            // in this file ignore the result.
            Debug.Log("Error Install APK:" + e.Message + " -- " + e.StackTrace + "  bRetry=" + bReTry);
            return false;
        }
        return true;
    }

    /** 新版更新服务商使用，自定义日志 */
    public void submitGameLog(string log, int opcode = 1540)
    {
        // Logs are sent unless the PlayerPrefs key PP_GAME_LOG is nonzero; each call starts its
        // own request, and no caller waits for it.
        if (PlayerPrefs.GetInt("PP_GAME_LOG", 0) == 0)
        {
            StartCoroutine(startSubmitGameLog(opcode, log));
        }
    }

    /** 提交游戏日志 */
    private IEnumerator startSubmitGameLog(int opcode, string log)
    {
        // 服务器地址
        string path = NativeConnect.Connect.LogPath;

        // 构建提交数据
        string url = string.Format("http://{0:s}:8015/logs?opcode={1:d}&device={2:s}&step={3:s}&channelId={4:D}",
            path, opcode, NativeConnect.Connect.UUID, log, NativeConnect.Connect.ChannelID);

        // 开始提交数据
        WWW www = new WWW(url);
        // GET to port 8015 on the host returned by LogPath, carrying opcode, device id, step and
        // channel id; the response and any error are discarded.
        yield return www;
        www.Dispose();
    }
}

/** 版本资源信息 ：ID + 文件尺寸大小 + 强制更新 +资源包地址 */
public class UpdataInfo
{
    /// <summary>
    /// Version this entry brings the game to; compared with getCurrentVersionCode and saved to
    /// PlayerPrefs after a successful hot update.
    /// </summary>
    public int id;
    /// <summary>
    /// Shown with two decimals in the download tip, e.g. 12.5 becomes '12.50M'.
    /// </summary>
    public double size;                         // 资源文件大小
    /// <summary>
    /// 0 means a zip hot update; any positive value means a package install or a browser update.
    /// </summary>
    public int force;                           // 是否强制更新
    /// <summary>
    /// Opened in the browser for a forced update on the other channels.
    /// </summary>
    public string channelPath = string.Empty;   // 渠道地址
    public string resPath = string.Empty;       // 资源地址
    public string explain = string.Empty;       // 更新说明
    public string resFolder = string.Empty;     // 资源文件夹

    public UpdataInfo(string data)
    {
        // Expects seven '|' fields in order: id, channelPath, resPath, size, force, explain,
        // resFolder, e.g. '5|u|p.zip|3.2|0|text|res'; fewer fields throw, extra ones are ignored,
        // so explain cannot contain '|' or '#'.
        string[] parseDatas = data.Split('|');
        id = int.Parse(parseDatas[0]);
        channelPath = parseDatas[1];
        resPath = parseDatas[2];
        // Parsed with the invariant culture so '3.2' reads the same on any device locale.
        size = double.Parse(parseDatas[3], CultureInfo.InvariantCulture);
        force = int.Parse(parseDatas[4]);
        explain = parseDatas[5];
        resFolder = parseDatas[6];      
    }
}

/// <summary>
/// Lazily created single instance whose only state is three cached values; every other member calls
/// the Java class again on each use.
/// </summary>
public class NativeConnect
{
    private static NativeConnect _connect;                      // 游戏于SDK/JAVA代码连接
    /// <summary>
    /// Null or empty means not fetched yet, so an empty name returned from Java is requested again
    /// on each read.
    /// </summary>
    private string _channelName;                                // 渠道名称
    /// <summary>
    /// -1 means not fetched yet, so if the Java side itself returns -1 the call repeats on every
    /// read.
    /// </summary>
    private int _channelID = -1;                                // 渠道ID
    private int _baseResVersionCode = -1;                       // 基础资源版本

    private const string androidConnectClassName = "com.alsavex.comtofishing.CTFUnityConnect";     // ANDROID连接类名

    private NativeConnect() { }

    /** 取得游戏与SDK/JAVA代码连接对象 */
    public static NativeConnect Connect
    {
        get {
            if (_connect == null) { _connect = new NativeConnect(); }
            return _connect;
        }
    }

    /** 取得UUID */
    public string UUID
    {
        get
        {
            // Unity's device identifier, sent as deviceCode to the update server and as device in
            // the log URL.
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    /** 渠道ID */
    public int ChannelID
    {
        get {
            if (_channelID == -1)
            {
                _channelID = callStatic<int>("getChannelID");
            }
            return _channelID; 
        }
    }

    /** 渠道名称 */
    public string ChannelName
    {
        get
        {
            if (string.IsNullOrEmpty(_channelName))
            {
                _channelName = callStatic<string>("getChannelName");
            }
            return _channelName; 
        }
    }

    /** 基础资源版本 */
    public int BaseResVersionCode
    {
        get {
            if (_baseResVersionCode == -1)
            {
                _baseResVersionCode = callStatic<int>("getBaseResVersionCode");
            }
            return _baseResVersionCode;
        }
    }

    /** 返回是否使用SDK登陆 */
    public bool UseSdk_Login
    {
        get
        {
            // Not cached: this flag, the other UseSdk flags and LogPath each make a new Java call
            // on every read.
            return callStatic<bool>("getUSESDK_LOGIN");
        }
    }

    /** 返回是否使用SDK自动登陆 */
    public bool UseSdk_AutoLogin
    {
        get
        {
            return callStatic<bool>("getUSESDK_AUTO_LOGIN");
        }
    }

    /** 返回是否使用SDK充值 */
    public bool UseSdk_Pay
    {
        get
        {
            return callStatic<bool>("getUSESDK_PAY");
        }
    }

    /** 返回是否使用SDK退出游戏 */
    public bool UseSdk_Exit
    {
        get
        {
            return callStatic<bool>("getUSESDK_EXIT");
        }
    }

    /** 返回是否使用SDK切换账户 */
    public bool UseSdk_ChangeAccount
    {
        get
        {
            return callStatic<bool>("getUSESDK_ChangeAccount");
        }
    }

    /** 取得日志地址 */
    public string LogPath
    {
        get
        {
            return callStatic<string>("getLogPath");
        }

    }

    /** 调用渠道充值 */
    public void callPay(int type, string payinfo)
    {
        // 13 goes to callPay_ZFB, 14 to callPay_WX, and any other type to callSDKPay, each given
        // payinfo unchanged.
        if (type == 13)// 支付宝 
        {
            callStatic("callPay_ZFB", payinfo);
        }
        else if (type == 14)// WX 微信
        {
            callStatic("callPay_WX", payinfo);
        }
        else  // SDK充值
        {
            callStatic("callSDKPay", payinfo);
        }
    }

    /// <summary>
    /// 用户玩家登陆服务器 传用户ID
    /// </summary>
    /// <param name="pid"></param>
    public void onPlayerLogin(string pid)
    {
        callStatic("onPlayerLogin", pid);
    }

    /// <summary>
    /// 用户玩家退出服务器 传用户ID
    /// </summary>
    /// <param name="pid"></param>
    public void onPlayerLeave(string pid)
    {
        callStatic("onPlayerLeave", pid);
    }

    /** 取得设备信息 */
    public string getDeviceInfo()
    {
        return callStatic<string>("getDeviceIMEI");
    }

    // 显示提示
    public void showToast(string str)
    {
        callStatic("showToast", str);
    }

    /** 初始化SDK */
    public void initSdk()
    {
        callStatic("initSdk", string.Empty);
    }

    /** 调用登陆 */
    public void callLogin(int cid)
    {
        string id = string.Empty;
        // 1001 and 1002 map to the two ids set here; any other cid sends an empty id.
        if (cid == 1001) id="QQ";
        else if (cid == 1002) id = "WX";
        callStatic("callLogin_SDK", id);
    }

    // 调用玩家角色数据
    public void updataRoleinfoToSDK(string name)
    {
        callStatic("updataRoleinfoToSDK", name);
    }

    /** 调用退出游戏 */
    public void callExit()
    {
        callStatic("callExit_SDK", string.Empty);
    }

    /** 调用切换账户 */
    public void callChangeAccount()
    {
        callStatic("callChangeAccount_SDK", string.Empty);
    }

    /** 现在是由哪个SDK控制 */
    public void CallPriviRexWhichSDK(string str)
    {
        Debug.Log(str);
        callStatic("setUserSDKID", str);
    }

    /// <summary>
    /// 调用本地静态方法并返回值
    /// </summary>
    /// <typeparam name="T">返回值类型</typeparam>
    /// <param name="methodName">方法名</param>
    /// <param name="args">方法参数</param>
    /// <returns></returns>
    private T callStatic<T>(string methodName, params object[] args)
    {
        // Each call creates a new handle to the Java class and disposes it afterwards, so nothing
        // is kept between calls.
        using (AndroidJavaClass javaClass = new AndroidJavaClass(androidConnectClassName))
        {
            // T must match the Java method's return type, e.g. int for getChannelID and string for
            // getChannelName.
            return javaClass.CallStatic<T>(methodName, args);
        }
    }

    /// <summary>
    /// 调用本地静态方法
    /// </summary>
    /// <param name="methodName">方法名</param>
    /// <param name="args">方法参数</param>
    private void callStatic(string methodName, params object[] args)
    {
        using (AndroidJavaClass javaClass = new AndroidJavaClass(androidConnectClassName))
        {
            javaClass.CallStatic(methodName, args);
        }
    }

    /// <summary>
    /// 获取静态字段
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fieldName"></param>
    /// <returns></returns>
    private T getStatic<T>(string fieldName)
    {
        // Same per-call handle pattern as callStatic, used to read a static field instead of
        // calling a method.
        using (AndroidJavaClass javaClass = new AndroidJavaClass(androidConnectClassName))
        {
            return javaClass.GetStatic<T>(fieldName);
        }
    }
}
