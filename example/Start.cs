// 例子：做玩家（Unity）那一份——照 GameUpdata 查找的样子搭好物体树，加上 GameUpdata，
// 一帧一帧跑玩家循环，直到载入场景或被停下；画面变了就打印出来。
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using System.Threading;

public static class Start
{
    /** 搭更新界面，加上 GameUpdata */
    public static GameObject Build()
    {
        // Screen looks these names up with FindChild, so renaming one here makes it return null
        // and Screen throw.
        GameObject root = new GameObject("GameUpdata");
        Transform canvas = child(root.transform, "UpdataCanvas");
        child(canvas, "Progress").gameObject.AddComponent<Scrollbar>();
        child(canvas, "TipsText").gameObject.AddComponent<Text>();
        Transform explain = child(canvas, "UpdataExplain");
        // The explain panel starts hidden, so Screen shows "hidden" for it until something
        // activates it.
        explain.gameObject.SetActive(false);
        Transform view = child(explain, "Scroll View");
        child(child(view, "Viewport"), "Content").gameObject.AddComponent<Text>();
        // Added last: in the stub, Awake runs inside AddComponent, so anything Awake looks up must
        // already exist.
        root.AddComponent<GameUpdata>();
        return root;
    }

    private static Transform child(Transform parent, string name)
    {
        Transform transform = new GameObject(name).transform;
        transform.SetParent(parent, false);
        return transform;
    }

    /** 画面：提示、进度条、更新说明、UpdataCanvas 里有什么 */
    public static string Screen(GameObject root)
    {
        Transform canvas = root.transform.FindChild("UpdataCanvas");
        Transform progress = canvas.FindChild("Progress");
        Transform explain = canvas.FindChild("UpdataExplain");
        // The scrollbar size is shown with one decimal, e.g. 1 as "1.0" and 0.5 as "0.5".
        return string.Format("tips: {0} | progress: {1} | explain: {2} | UpdataCanvas: {3}",
            canvas.FindChild("TipsText").GetComponent<Text>().text,
            progress.gameObject.activeSelf ? progress.GetComponent<Scrollbar>().size.ToString("0.0") : "hidden",
            explain.gameObject.activeSelf ? explain.FindChild("Scroll View/Viewport/Content").GetComponent<Text>().text : "hidden",
            string.Join(", ", Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).gameObject.name)));
    }

    /** 按玩家的节奏一帧一帧地跑，直到 until 为真 */
    public static void Run(GameObject root, Func<bool> until, int frameMilliseconds)
    {
        string shown = null;
        // until is checked before each frame, so if it is already true, no frame runs.
        while (!until())
        {
            Player.Frame();
            string screen = Screen(root);
            // Printing only when the text changes gives one line per distinct screen, not one per
            // frame.
            if (screen != shown) Console.WriteLine(shown = screen);
            Thread.Sleep(frameMilliseconds);
        }
    }

    public static void Main()
    {
        // About 16 ms per frame. The loop ends only once SceneManager.LoadScene has recorded a
        // scene.
        Run(Build(), () => SceneManager.loadedScene != null, 16);
    }
}
