/*
 * Helpers that reset and drive the running game. Start destroys every root object and re-enters
 * GameStatus. Output redirects the console so printed text can be captured. The other helpers find
 * an object inside a window by name, then click its button or read its sprite and sorting order,
 * or they find an active root object by name.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>Starts the game afresh the way the host does, and reads what it prints.</summary>
static class Scene
{
    public static BoxManager Start()
    {
        // Iterates over a copy, so the loop is unaffected if destroying an object changes the
        // roots list.
        foreach (GameObject root in GameObject.roots.ToArray())
            Object.Destroy(root);
        ApplicationStatusManager.EnterStatus<GameStatus>();
        return BoxManager.GetInstance();
    }

    public static string Output(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        // The finally block restores the previous writer even when the action throws, so later
        // output goes to the console again.
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }

    public static void Click(UIBase ui, string name)
    {
        ui.GetGameObject(name).GetComponent<Button>().onClick.Invoke();
    }

    public static string Sprite(UIBase ui, string name)
    {
        SpriteRenderer sr = ui.GetGameObject(name).GetComponentInChildren<SpriteRenderer>();
        // A missing sprite gives an empty name, so the result is just "@" followed by the sorting
        // order.
        return sr.sprite?.name + "@" + sr.sortingOrder;
    }

    public static GameObject Root(string name)
    {
        return GameObject.roots.Find(g => g.name == name && g.activeSelf);
    }
}
