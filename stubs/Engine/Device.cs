// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// The device (screen, system, platform, input, Android bridge, audio, camera), the network
// test object, storage (PlayerPrefs, Resources) and images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public enum DeviceType { Handheld, Desktop }

public enum RuntimePlatform { LinuxPlayer, Android }

public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

public enum KeyCode { Escape = 27 }

// Device values are settable (a desktop by default); Engine.Reset restores the defaults.
public static class Screen
{
    public static float dpi { get; set; }
    public static int width { get; set; }
    public static int height { get; set; }

    static Screen() => ResetDefaults();

    internal static void ResetDefaults()
    {
        dpi = 96;
        width = 1920;
        height = 1080;
    }
}

public static class SystemInfo
{
    public static DeviceType deviceType { get; set; }
    // In MHz.
    public static int processorFrequency { get; set; }

    static SystemInfo() => ResetDefaults();

    internal static void ResetDefaults()
    {
        deviceType = DeviceType.Desktop;
        processorFrequency = 3000;
    }
}

public static class Application
{
    private static string _persistentDataPath;

    public static RuntimePlatform platform { get; set; }
    public static bool runInBackground { get; set; }
    public static NetworkReachability internetReachability { get; set; }
    // Set by Quit; the start program's loop reads it.
    public static bool isQuitting { get; private set; }
    // Every OpenURL call, in order.
    public static readonly List<string> openedURLs = new List<string>();

    // A folder under the system temp folder unless set; created on use.
    public static string persistentDataPath
    {
        get
        {
            string path = _persistentDataPath ?? Path.Combine(Path.GetTempPath(), "engine-stand-in", "persistent");
            Directory.CreateDirectory(path);
            return path;
        }
        set => _persistentDataPath = value;
    }

    static Application() => ResetDefaults();

    internal static void ResetDefaults()
    {
        platform = RuntimePlatform.LinuxPlayer;
        runInBackground = false;
        internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        isQuitting = false;
        openedURLs.Clear();
        _persistentDataPath = null;
    }

    public static void OpenURL(string url)
    {
        Debug.Log("OpenURL: " + url);
        openedURLs.Add(url);
    }

    // Sends OnApplicationQuit to the live behaviours and sets isQuitting.
    public static void Quit()
    {
        isQuitting = true;
        Engine.Quit();
    }
}

// Input for a frame, set by the driver: mouseButtonDown and touchCount are cleared at the end
// of each frame; heldKeys stays until the driver changes it. A key is down in the first frame
// that it is held.
public static class Input
{
    public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
    internal static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
    public static bool mouseButtonDown { get; set; }
    public static int touchCount { get; set; }

    public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
    public static bool GetKeyDown(KeyCode key) => heldKeys.Contains(key) && !heldLastFrame.Contains(key);
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
}

// The Android bridge, with just the display metrics: getMetrics fills widthPixels and
// heightPixels (Screen.width, Screen.height) and xdpi, ydpi (Screen.dpi).
public class AndroidJavaObject : IDisposable
{
    private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

    public AndroidJavaObject(string className, params object[] args) { }

    public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
    public T Call<T>(string methodName, params object[] args) => GetStatic<T>(methodName);

    public void Call(string methodName, params object[] args)
    {
        if (methodName == "getMetrics" && args.Length == 1 && args[0] is AndroidJavaObject metrics)
        {
            metrics._fields["widthPixels"] = Screen.width;
            metrics._fields["heightPixels"] = Screen.height;
            metrics._fields["xdpi"] = Screen.dpi;
            metrics._fields["ydpi"] = Screen.dpi;
        }
    }

    public T Get<T>(string fieldName) => _fields.TryGetValue(fieldName, out object v) && v is T t ? t : default;

    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}

// Finishes on the frame after the one it was made in, without contacting the address: its
// error is null unless Application.internetReachability is NotReachable.
public class WWW : CustomYieldInstruction, IDisposable
{
    private readonly int _frame;
    private readonly string _error;

    public WWW(string url)
    {
        _frame = Engine.frameCount;
        if (Application.internetReachability == NetworkReachability.NotReachable)
            _error = "Cannot resolve destination host";
    }

    public bool isDone => Engine.frameCount > _frame;
    public string error => isDone ? _error : null;
    public override bool keepWaiting => !isDone;

    public void Dispose() { }
}

// Kept as JSON in persistentDataPath/PlayerPrefs.json: written on every change, read on first
// use after Engine.Reset or a change of persistentDataPath.
public static class PlayerPrefs
{
    private static readonly object _lock = new object();
    private static Dictionary<string, object> _values;
    private static string _folder;

    private static string File(string folder) => Path.Combine(folder, "PlayerPrefs.json");

    // Reads the file if needed; call under the lock.
    private static Dictionary<string, object> Values()
    {
        string folder = Application.persistentDataPath;
        if (_values != null && _folder == folder)
            return _values;
        _values = new Dictionary<string, object>();
        _folder = folder;
        if (System.IO.File.Exists(File(folder)))
            foreach (JsonProperty p in JsonDocument.Parse(System.IO.File.ReadAllText(File(folder))).RootElement.EnumerateObject())
                _values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
        return _values;
    }

    private static T Get<T>(string key, T defaultValue)
    {
        lock (_lock)
            return Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
    }

    private static void Change(Action<Dictionary<string, object>> change)
    {
        lock (_lock)
        {
            change(Values());
            Save();
        }
    }

    internal static void Forget()
    {
        lock (_lock)
            _values = null;
    }

    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static void SetInt(string key, int value) => Change(v => v[key] = value);
    public static void SetString(string key, string value) => Change(v => v[key] = value ?? "");
    public static void DeleteAll() => Change(v => v.Clear());

    public static void Save()
    {
        lock (_lock)
            System.IO.File.WriteAllText(File(Application.persistentDataPath), JsonSerializer.Serialize(Values()));
    }
}

public static class Resources
{
    // A sprite from '<path>.png' in the Resources folder beside the program; null when there is none.
    public static T Load<T>(string path) where T : Object
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
        if (!File.Exists(file) || typeof(T) != typeof(Sprite))
            return null;
        var texture = new Texture2D(2, 2) { name = Path.GetFileName(path) };
        if (!texture.LoadImage(File.ReadAllBytes(file)))
            return null;
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = texture.name;
        return sprite as T;
    }
}

public class Texture2D : Object
{
    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int width { get; private set; }
    public int height { get; private set; }

    // Takes the size from a PNG's IHDR; false for anything else.
    public bool LoadImage(byte[] data)
    {
        if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            return false;
        width = BigEndian(data, 16);
        height = BigEndian(data, 20);
        return true;
    }

    private static int BigEndian(byte[] data, int at) =>
        (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
}

// The first active, enabled camera is the main one.
public class Camera : Behaviour
{
    public static Camera main
    {
        get
        {
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
                if (c.enabled)
                    return c;
            return null;
        }
    }
}

public class AudioSource : Behaviour
{
    public float volume { get; set; } = 1;

    public void PlayDelayed(float delay) { }
    public void Stop() { }
}

public class AudioListener : Behaviour
{
    public static float volume { get; set; } = 1;
}
