// Replacement for the framework's object, resource, sound, timer and status services: views read
// from Resources/UI, a pool by name, PNG sizes read from Resources, sounds printed (no speaker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public delegate void TimerCallBack(params object[] args);

public static class Timer
{
    class Entry
    {
        public float left;
        public TimerCallBack callBack;
        public object[] args;
    }

    static readonly List<Entry> entries = new List<Entry>();

    static Timer()
    {
        FrameLoop.Tick += Update;
    }

    public static void DelayCallBack(float delayTime, TimerCallBack callBack, params object[] objs)
    {
        entries.Add(new Entry { left = delayTime, callBack = callBack, args = objs });
    }

    static void Update()
    {
        foreach (Entry e in entries.ToArray())
        {
            e.left -= Time.deltaTime;
            if (e.left > 0.0001f) continue;
            entries.Remove(e);
            e.callBack(e.args);
        }
    }
}

public static class GameObjectManager
{
    static readonly List<GameObject> pool = new List<GameObject>();
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

    /// <summary>
    /// Instantiates the view Resources/UI/NAME.txt: line 1 the root's component types, each further
    /// line a '/'-separated path under the root and its component types.
    /// </summary>
    public static GameObject CreateGameObject(string name, GameObject parent = null)
    {
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "UI", name + ".txt"));
        GameObject root = new GameObject(name);
        root.transform.SetParent(parent?.transform);
        AddComponents(root, lines[0].Split(' ', StringSplitOptions.RemoveEmptyEntries));
        Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject> { [""] = root };
        foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int slash = words[0].LastIndexOf('/');
            GameObject go = new GameObject(words[0].Substring(slash + 1));
            go.transform.SetParent(byPath[slash < 0 ? "" : words[0].Substring(0, slash)].transform);
            byPath[words[0]] = go;
            AddComponents(go, words.Skip(1));
        }
        foreach (GameObject go in byPath.Values)
            foreach (UIBase ui in go.components.OfType<UIBase>())
                ui.Init();
        return root;
    }

    static void AddComponents(GameObject go, IEnumerable<string> typeNames)
    {
        foreach (string typeName in typeNames)
        {
            if (!types.TryGetValue(typeName, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                types[typeName] = type;
            }
            go.AddComponent(type);
        }
    }

    /// <summary>Reuses a pooled object of that name, or instantiates the view.</summary>
    public static GameObject CreateGameObjectByPool(string name, GameObject parent = null)
    {
        GameObject go = pool.Find(g => g.name == name && !g.destroyed);
        if (go == null) return CreateGameObject(name, parent);
        pool.Remove(go);
        go.transform.SetParent(parent?.transform);
        go.SetActive(true);
        return go;
    }

    /// <summary>Puts the object back into the pool, deactivated, at the scene's root.</summary>
    public static void DestroyGameObjectByPool(GameObject go, bool isSetInactive = true)
    {
        if (pool.Contains(go)) return;
        if (isSetInactive) go.SetActive(false);
        go.transform.SetParent(null);
        pool.Add(go);
    }

    public static void DestroyGameObjectByPool(GameObject go, float time)
    {
        Timer.DelayCallBack(time, args => DestroyGameObjectByPool(go));
    }
}

public static class ResourceManager
{
    /// <summary>A Texture2D from Resources/NAME.png, its size read from the PNG header; null when absent.</summary>
    public static UnityEngine.Object Load(string name)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".png");
        if (!File.Exists(path)) return null;
        byte[] header = new byte[24];
        using (FileStream f = File.OpenRead(path)) f.ReadExactly(header);
        return new Texture2D
        {
            name = name,
            width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19],
            height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23],
        };
    }
}

/// <summary>The speaker is not rebuilt: playing a sound prints "sound NAME pitch P".</summary>
public static class AudioManager
{
    public static AudioClip GetAudioClip(string name)
    {
        return new AudioClip { name = name };
    }

    public static void PlaySound2D(string name, float delay = 0, float pitch = 1)
    {
        if (delay > 0)
            Timer.DelayCallBack(delay, args => PlaySound2D(name, 0, pitch));
        else
            Debug.Log("sound " + name + " pitch " + pitch.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
    }
}

public abstract class IApplicationStatus
{
    public virtual void OnEnterStatus() { }
    public virtual void OnExitStatus() { }
}

public static class ApplicationStatusManager
{
    static readonly Dictionary<Type, IApplicationStatus> statuses = new Dictionary<Type, IApplicationStatus>();
    static IApplicationStatus current;

    public static T GetStatus<T>() where T : IApplicationStatus, new()
    {
        if (!statuses.TryGetValue(typeof(T), out IApplicationStatus status))
            statuses[typeof(T)] = status = new T();
        return (T)status;
    }

    /// <summary>Leaves the current status and enters T.</summary>
    public static void EnterStatus<T>() where T : IApplicationStatus, new()
    {
        current?.OnExitStatus();
        current = GetStatus<T>();
        current.OnEnterStatus();
    }
}

public delegate void EventHandle(params object[] args);

public static class GlobalEvent
{
    static readonly Dictionary<Enum, List<EventHandle>> handles = new Dictionary<Enum, List<EventHandle>>();

    public static void AddEvent(Enum type, EventHandle handle)
    {
        if (!handles.ContainsKey(type)) handles[type] = new List<EventHandle>();
        handles[type].Add(handle);
    }

    public static void RemoveEvent(Enum type, EventHandle handle)
    {
        if (handles.ContainsKey(type)) handles[type].Remove(handle);
    }

    public static void DispatchEvent(Enum type, params object[] args)
    {
        if (handles.ContainsKey(type))
            foreach (EventHandle handle in handles[type].ToArray()) handle(args);
    }
}
