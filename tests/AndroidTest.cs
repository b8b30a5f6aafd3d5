/*
 * Tests the Android side through the stub's settings file and its printed Java calls. Two tests
 * run the player loop against a served version text and expect an install intent to be printed for
 * an APK in the persistent data folder. One test starts the example as a separate process with a
 * settings file whose channel line is changed, then reads that process's output. One test calls
 * each NativeConnect method and compares the printed calls and the values read back.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/** 安卓一侧：强制更新与 NativeConnect 的调用 */
public class AndroidTest : PlayerTest
{
    /// <summary>
    /// Every printed NativeConnect call starts with this prefix, and the last check keeps only
    /// output lines that begin with it.
    /// </summary>
    private const string connect = "com.alsavex.comtofishing.CTFUnityConnect.";

    private string install(string apk)
    {
        // Expected text matches the stub's rendering of the Java expression, with arguments joined
        // by ", " and no quotes.
        return "com.unity3d.player.UnityPlayer.currentActivity.startActivity(new android.content.Intent(android.intent.action.VIEW)"
            + ".setDataAndType(android.net.Uri.fromFile(new java.io.File(" + dataPath + "/" + apk + ")), application/vnd.android.package-archive))";
    }

    [Fact]
    public void ForcedUpdateOnOwnChannelInstallsDownloadedApk()
    {
        PlayerPrefs.SetInt("NativeVersionCode", 101);
        Directory.CreateDirectory(Path.Combine(dataPath, "Download"));
        serveVersion("102|http://www.update-server.example/download|game.apk|0.01|1|新版本|r102");
        // Served at the path the download is expected to request: resource address, the entry's
        // last field, Android, then the channel Test.
        serve("res/r102/Android/Test/game.apk", new byte[] { 1, 2, 3 });
        Assert.True(run(() => tips.StartsWith("正在下载")));
        File.WriteAllBytes(Path.Combine(dataPath, "game.apk"), new byte[] { 9 });     // 保存前已有同名的旧包：换成新下载的
        Assert.True(run(() => printed.Contains("startActivity")));
        Assert.Contains(install("game.apk"), printed);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dataPath, "game.apk")));
        // The Download folder created at the start is expected to be gone once the install has
        // run.
        Assert.False(Directory.Exists(Path.Combine(dataPath, "Download")));
    }

    [Fact]
    public void SavedApkInstallsWithoutDownload()
    {
        File.WriteAllBytes(Path.Combine(dataPath, "game.apk"), new byte[] { 1 });
        serveVersion("102||game.apk|0.01|1||r102");
        Assert.True(run(() => printed.Contains("startActivity")));
        Assert.Contains(install("game.apk"), printed);
    }

    [Fact]
    public void ForcedUpdateOnOtherChannelOpensDownloadPage()
    {
        string settings = Path.Combine(dataPath, "android.txt");
        // Only the channel line is changed; every other setting is copied unchanged.
        File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "android.txt")).Replace("getChannelName Test", "getChannelName Other"));
        serveVersion("102|http://www.update-server.example/download|官网|0.01|1||r102");
        // A separate process, so ANDROID_SETTINGS applies only to that game and the stub's static
        // state in this process is untouched.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll")) { RedirectStandardOutput = true };
        start.Environment["ANDROID_SETTINGS"] = settings;
        using (Process game = Process.Start(start))
        {
            string shown = string.Empty;
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end && !shown.Contains("您的版本过低，请前往官网进行更新!")) shown += game.StandardOutput.ReadLine() + "\n";
            game.Kill();
            Assert.Contains("您的版本过低，请前往官网进行更新!", shown);
            // This line comes from the stub's Application.OpenURL.
            Assert.Contains("OpenURL http://www.update-server.example/download\n", shown);
        }
    }

    [Fact]
    public void NativeConnectReachesAndroidSide()
    {
        NativeConnect native = NativeConnect.Connect;
        native.callPay(13, "a");
        native.callPay(14, "b");
        native.callPay(7, "c");
        native.callLogin(1001);
        native.callLogin(1002);
        native.callLogin(5);
        native.onPlayerLogin("p");
        native.onPlayerLeave("p");
        native.showToast("hi");
        native.initSdk();
        native.updataRoleinfoToSDK("role");
        native.callExit();
        native.callChangeAccount();
        native.CallPriviRexWhichSDK("sdk");
        // Order matters. Pay codes 13 and 14 map to the ZFB and WX calls, and 7 falls through to
        // callSDKPay. Logins 1001 and 1002 give QQ and WX, and 5 gives an empty argument.
        string[] calls = { "callPay_ZFB(a)", "callPay_WX(b)", "callSDKPay(c)", "callLogin_SDK(QQ)", "callLogin_SDK(WX)", "callLogin_SDK()",
            "onPlayerLogin(p)", "onPlayerLeave(p)", "showToast(hi)", "initSdk()", "updataRoleinfoToSDK(role)", "callExit_SDK()",
            "callChangeAccount_SDK()", "setUserSDKID(sdk)" };
        Assert.Equal(calls.Select(call => connect + call), printed.Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith(connect)));

        // These values are read from the android.txt settings file.
        Assert.Equal("860000000000001", native.getDeviceInfo());
        Assert.Equal(new[] { true, false, true, false, true },
            new[] { native.UseSdk_Login, native.UseSdk_AutoLogin, native.UseSdk_Pay, native.UseSdk_Exit, native.UseSdk_ChangeAccount });
        Assert.Equal("127.0.0.1 1 Test 100", string.Join(" ", native.LogPath, native.ChannelID, native.ChannelName, native.BaseResVersionCode));
    }
}
