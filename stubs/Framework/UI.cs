// Replacement for the framework's UI layer: UIBase (children by name, clicks, items), windows and
// the UIManager that opens and closes them, and the sprite helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// UIBase finds descendants by name once Init has run, wires button clicks to callbacks that carry
/// the button name and a parameter, and tracks the items it creates so CleanItem can destroy them.
/// UIManager keeps at most one open window per type and calls OnInit, then OnOpen, when it creates
/// one. On close it runs ExitAnim, which here waits one frame, before OnClose and destruction.
/// </summary>
public class InputUIOnClickEvent
{
    public string m_name;
    public string m_pram;
}

public delegate void InputEventHandle<T>(T inputEvent);
public delegate void UICallBack(UIWindowBase window, params object[] objs);
public delegate void UIAnimCallBack(UIWindowBase window, UICallBack callBack, params object[] objs);

public class UIBase : MonoBehaviour
{
    Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    readonly List<UIBase> items = new List<UIBase>();
    readonly List<Button> listened = new List<Button>();

    /// <summary>Maps the descendants by name (the first one of each name wins).</summary>
    internal void Init()
    {
        objects = new Dictionary<string, GameObject>();
        Map(transform);
    }

    void Map(Transform parent)
    {
        foreach (Transform child in parent.children)
        {
            objects.TryAdd(child.gameObject.name, child.gameObject);
            Map(child);
        }
    }

    public RectTransform RectTransform { get { return transform; } }

    public GameObject GetGameObject(string name)
    {
        if (!objects.TryGetValue(name, out GameObject go))
            throw new Exception(gameObject.name + " has no child " + name);
        return go;
    }

    public void SetActive(string name, bool active) { GetGameObject(name).SetActive(active); }
    public void SetText(string name, string text) { GetGameObject(name).GetComponent<Text>().text = text; }
    public Image GetImage(string name) { return GetGameObject(name).GetComponent<Image>(); }
    public ScrollRect GetScrollRect(string name) { return GetGameObject(name).GetComponent<ScrollRect>(); }
    public void SetSizeDelta(float width, float height) { transform.sizeDelta = new Vector2(width, height); }

    public void AddOnClickListener(string name, InputEventHandle<InputUIOnClickEvent> callback, string parm = null)
    {
        Button button = GetGameObject(name).GetComponent<Button>();
        button.onClick.AddListener(() => callback(new InputUIOnClickEvent { m_name = name, m_pram = parm }));
        listened.Add(button);
    }

    public void RemoveAllListener()
    {
        foreach (Button button in listened)
            button.onClick.RemoveAllListeners();
        listened.Clear();
    }

    public UIBase CreateItem(string itemName, string fatherName)
    {
        UIBase item = GameObjectManager.CreateGameObject(itemName, GetGameObject(fatherName)).GetComponent<UIBase>();
        items.Add(item);
        return item;
    }

    public void DestroyItem(UIBase item)
    {
        items.Remove(item);
        Object.Destroy(item.gameObject);
    }

    public void CleanItem()
    {
        foreach (UIBase item in items)
            Object.Destroy(item.gameObject);
        items.Clear();
    }

    protected virtual void OnUIDestroy() { }

    internal override void OnDestroyed()
    {
        base.OnDestroyed();
        OnUIDestroy();
    }
}

public class UIWindowBase : UIBase
{
    public virtual void OnInit() { }
    public virtual void OnOpen() { }
    public virtual void OnClose() { }
    public virtual void OnRefresh() { }

    public virtual IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        yield return new WaitForEndOfFrame();
        l_animComplete(this, l_callBack, objs);
    }

    public virtual IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        yield return new WaitForEndOfFrame();
        l_animComplete(this, l_callBack, objs);
    }
}

/// <summary>One window a type, each a root object named like its view.</summary>
public static class UIManager
{
    static readonly Dictionary<Type, UIWindowBase> windows = new Dictionary<Type, UIWindowBase>();

    public static T OpenUIWindow<T>() where T : UIWindowBase
    {
        T window = GetUI<T>();
        if (window != null) return window;
        window = GameObjectManager.CreateGameObject(typeof(T).Name).GetComponent<T>();
        windows[typeof(T)] = window;
        window.OnInit();
        window.OnOpen();
        window.StartCoroutine(window.EnterAnim((w, callBack, objs) => { }, null));
        return window;
    }

    public static T GetUI<T>() where T : UIWindowBase
    {
        windows.TryGetValue(typeof(T), out UIWindowBase window);
        // A destroyed window counts as closed, so the next OpenUIWindow creates a new one.
        return window == null || window.destroyed ? null : (T)window;
    }

    public static void CloseUIWindow<T>() where T : UIWindowBase
    {
        T window = GetUI<T>();
        if (window != null) CloseUIWindow(window);
    }

    public static void CloseUIWindow(UIWindowBase window, bool isPlayAnim = true)
    {
        if (windows.TryGetValue(window.GetType(), out UIWindowBase open) && open == window)
            windows.Remove(window.GetType());
        if (isPlayAnim)
            window.StartCoroutine(window.ExitAnim((w, callBack, objs) => Destroy(w), null));
        else
            Destroy(window);
    }

    static void Destroy(UIWindowBase window)
    {
        window.OnClose();
        Object.Destroy(window.gameObject);
    }
}

public static class UGUITool
{
    /// <summary>Sets a sprite of that name (no art is loaded).</summary>
    public static void set_SpriteRender(GameObject go, string name)
    {
        go.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
    }

    public static void set_icon(this Image image, string name, bool isSetNativeSize = false)
    {
        image.sprite = new Sprite { name = name };
    }
}
