// Unity 引擎的替身（stand-in）：没有 Unity 时让游戏脚本在本机上运行，只有 src/ 调用的成员。
// 玩家循环 Player.Frame() 一帧调用各个激活行为的 Update 并推进协程。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        private bool active = true;
        private readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Every object made here, the root included, gets a RectTransform, whereas in Unity new
        /// GameObject(name) gets a plain Transform.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            // 界面物体，都用 RectTransform
            AddComponent<RectTransform>();
        }

        public Transform transform { get { return GetComponent<Transform>(); } }
        public bool activeSelf { get { return active; } }
        /// <summary>
        /// Only this object's flag changes, and Player.Frame checks activeSelf, so behaviours under
        /// an inactive parent keep running, unlike Unity, which stops them.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /** 添加组件，行为组件调用它的 Awake */
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                MonoBehaviour.all.Add(behaviour);
                behaviour.call("Awake");
            }
            return component;
        }

        /// <summary>
        /// Copies only the name and active flag, with no components or children, unlike Unity,
        /// which clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.active = original.active;
            return clone;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /** 按名字一层层往下找，如 "a/b/c" */
        public Transform FindChild(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found.children.Find(child => child.gameObject.name == name);
                if (found == null) return null;
            }
            return found;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public struct Vector2
    {
        public float x;
        public float y;
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        private readonly List<Coroutine> coroutines = new List<Coroutine>();

        /** 协程立刻跑到第一个 yield */
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return start(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return start((IEnumerator)method(methodName).Invoke(this, null), methodName);
        }

        /** 停掉以这个名字开始的协程 */
        public void StopCoroutine(string methodName)
        {
            coroutines.RemoveAll(coroutine => coroutine.name == methodName);
        }

        private Coroutine start(IEnumerator routine, string name)
        {
            Coroutine coroutine = new Coroutine(routine, name);
            if (coroutine.step()) coroutines.Add(coroutine);
            return coroutine;
        }

        private MethodInfo method(string methodName)
        {
            return GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        internal void call(string methodName)
        {
            MethodInfo found = method(methodName);
            if (found != null) found.Invoke(this, null);
        }

        /** 一帧：Update，然后推进协程 */
        internal void frame()
        {
            try
            {
                call("Update");
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && !coroutine.step()) coroutines.Remove(coroutine);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly string name;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Func<bool> ready = () => true;

        internal Coroutine(IEnumerator routine, string name)
        {
            this.name = name;
            stack.Push(routine);
        }

        /** 等到可以时往下跑到下一个 yield；返回是否还没跑完 */
        internal bool step()
        {
            try
            {
                while (ready())
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        if (stack.Count == 0) return false;
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator)
                    {
                        // 嵌套协程：立刻开始，跑完再继续
                        stack.Push((IEnumerator)current);
                    }
                    else if (current is WWW)
                    {
                        WWW www = (WWW)current;
                        ready = () => www.isDone;
                    }
                    else if (current is WaitForSeconds)
                    {
                        // Uses the wall clock, so Unity's time scale has no effect here.
                        DateTime end = DateTime.Now.AddSeconds(((WaitForSeconds)current).seconds);
                        ready = () => DateTime.Now >= end;
                    }
                    else
                    {
                        // 其余的值等一帧
                        int frame = Time.frameCount + 1;
                        ready = () => Time.frameCount >= frame;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static int frameCount { get; private set; }
        internal static void nextFrame() { frameCount++; }
    }

    /** 替身自己的玩家循环 */
    public static class Player
    {
        /** 跑一帧：调用各个激活行为的 Update 并推进它们的协程 */
        public static void Frame()
        {
            Time.nextFrame();
            foreach (MonoBehaviour behaviour in MonoBehaviour.all.ToArray())
            {
                if (behaviour.gameObject.activeSelf) behaviour.frame();
            }
        }
    }

    public static class Resources
    {
        /** 从随游戏一起的 Resources 文件夹载入，没有时为 null */
        public static T Load<T>(string path) where T : class
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, name + ".*").Length == 0) return null;
            // Returns an empty GameObject named after the file, not the asset, and null for any T
            // that GameObject does not convert to.
            return new GameObject(name) as T;
        }
    }

    public static class Application
    {
        /** 持久数据文件夹：环境变量 PERSISTENT_DATA_PATH 可改 */
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameUpdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /** 这里没有浏览器：打印地址 */
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }

    /** 存在持久数据文件夹的 PlayerPrefs.txt 里，一行 键=值 */
    public static class PlayerPrefs
    {
        private static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> read()
        {
            string path = file;
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return read().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = read();
            prefs[key] = value.ToString();
            File.WriteAllLines(file, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class SystemInfo
    {
        /** 同一台机器上不变 */
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLower(); }
        }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger logger = new Logger();

        public static void Log(object message)
        {
            if (logger.logEnabled) Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    /** GET，或带表单的 POST；遵从 http_proxy */
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private long received;
        private long length = -1;
        private byte[] data = new byte[0];
        private volatile bool done;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            Task.Run(() => load(url, form));
        }

        private async Task load(string url, WWWForm form)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                length = response.Content.Headers.ContentLength ?? -1;
                Stream body = await response.Content.ReadAsStreamAsync(cancel.Token);
                MemoryStream all = new MemoryStream();
                byte[] buffer = new byte[8192];
                int read;
                while ((read = await body.ReadAsync(buffer, cancel.Token)) > 0)
                {
                    all.Write(buffer, 0, read);
                    received += read;
                }
                data = all.ToArray();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1 : length > 0 ? (float)received / length : 0; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    /**
     * 安卓一侧的替身：静态成员的值从设置文件读（一行：类 成员 值），环境变量 ANDROID_SETTINGS 可指向别的文件。
     * 对象类型的值是代表那个 JAVA 对象的 AndroidJavaObject；无返回值的调用只打印；未知的成员抛出异常。
     */
    public class AndroidJavaObject : IDisposable
    {
        internal string java;   // 代表的 JAVA 对象：造出它的表达式

        internal AndroidJavaObject()
        {
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            java = "new " + invocation(className, args);
        }

        /** 如 JAVA 的 Builder 调用，返回对象自己 */
        public T Call<T>(string methodName, params object[] args)
        {
            java += "." + invocation(methodName, args);
            // Never reaches Java: appends the call to the expression and returns this object
            // whatever T is, so any other T makes the cast throw.
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine(java + "." + invocation(methodName, args));
        }

        public override string ToString()
        {
            return java;
        }

        /** 一次 JAVA 调用的写法：名字(参数, ...) */
        internal static string invocation(string name, object[] args)
        {
            return name + "(" + string.Join(", ", args) + ")";
        }

        public void Dispose()
        {
        }

        internal static T answer<T>(string className, string member, string java)
        {
            string file = Environment.GetEnvironmentVariable("ANDROID_SETTINGS") ?? Path.Combine(AppContext.BaseDirectory, "android.txt");
            string[] found = File.ReadAllLines(file).Select(line => line.Split(' ', 3))
                .FirstOrDefault(parts => parts.Length == 3 && parts[0] == className && parts[1] == member);
            if (found == null) throw new MissingMemberException(className, member);
            // For object results, the value in the file is ignored; only the line has to exist.
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject { java = java };
            return (T)Convert.ChangeType(found[2], typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
            java = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            return answer<T>(className, fieldName, className + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return answer<T>(className, methodName, className + "." + invocation(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            // Prints Class.method(args) and invokes nothing.
            Call(methodName, args);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        /// <summary>
        /// preferredHeight is the line count times 20, e.g. "a\nb" gives 40, with no font or width
        /// measured as in Unity.
        /// </summary>
        private const float lineHeight = 20;
        public string text = string.Empty;

        /** 按行数算的高度 */
        public float preferredHeight { get { return text.Split('\n').Length * lineHeight; } }
    }

    public class Scrollbar : Component
    {
        public float size;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /** 替身记下载入的场景：更新到此为止 */
        public static string loadedScene;

        /// <summary>
        /// Only records the name and prints it; no scene loads, and existing objects keep running.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            loadedScene = sceneName;
            Console.WriteLine("LoadScene " + sceneName);
        }
    }
}

namespace UnityEngine.Networking
{
    internal static class Networking
    {
    }
}
