// The host: plays Unity's part. Enters GameStatus, then reads commands until end of input:
//   show [NAME]      prints the active scene tree (or the subtree of the first active NAME)
//   click NAME [K]   invokes the K-th active Button named NAME, in show order
//   tick SECONDS     runs frames
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The status is entered before the loop, so its board and shop bar already exist when the first
// command collects the active objects.
ApplicationStatusManager.EnterStatus<GameStatus>();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    List<GameObject> active = new List<GameObject>();
    // The active list is rebuilt before every command, depth-first with each parent before its
    // children. This is the show order that K counts in, and it reflects windows opened or closed
    // by the previous command.
    foreach (GameObject root in GameObject.roots.ToArray()) Collect(root, active);
    if (words[0] == "show")
    {
        // With a NAME, only the first active match in that depth-first order is printed. A name
        // with no active match prints the message instead of the whole tree.
        GameObject from = words.Length > 1 ? active.FirstOrDefault(g => g.name == words[1]) : null;
        if (words.Length > 1 && from == null) Console.WriteLine("no active " + words[1]);
        else if (from != null) Print(from, 0);
        else foreach (GameObject root in GameObject.roots.ToArray()) if (root.activeSelf) Print(root, 0);
    }
    else if (words[0] == "click" && words.Length > 1)
    {
        // K counts from 1 and defaults to 1.
        int k = words.Length > 2 ? int.Parse(words[2]) : 1;
        // Objects named NAME that have no Button are dropped before counting. So "click ok 2"
        // picks the second active ok that has a Button. ElementAtOrDefault gives null past the
        // end, and for K of 0 or below.
        Button button = active.Where(g => g.name == words[1]).Select(g => g.GetComponent<Button>()).Where(b => b != null).ElementAtOrDefault(k - 1);
        if (button == null) Console.WriteLine("no active button " + words[1] + " " + k);
        else button.onClick.Invoke();
    }
    else if (words[0] == "tick" && words.Length > 1)
        FrameLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
    else
        Console.WriteLine("commands: show [NAME], click NAME [K], tick SECONDS");
}

static void Collect(GameObject go, List<GameObject> into)
{
    // An inactive object hides its whole subtree, because the recursion stops here before reaching
    // its children.
    if (!go.activeSelf) return;
    into.Add(go);
    for (int i = 0; i < go.transform.childCount; i++) Collect(go.transform.GetChild(i).gameObject, into);
}

static void Print(GameObject go, int depth)
{
    if (!go.activeSelf) return;
    // Two spaces of indent per level: a grandchild of a root starts with four spaces.
    string text = new string(' ', 2 * depth) + go.name;
    Text t = go.GetComponent<Text>();
    if (t != null) text += " text=\"" + t.text + "\"";
    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
    if (sr != null && sr.sprite != null) text += " sprite=" + sr.sprite.name + " order=" + sr.sortingOrder;
    Image image = go.GetComponent<Image>();
    if (image != null && image.sprite != null) text += " sprite=" + image.sprite.name;
    Console.WriteLine(text + " at " + go.transform.localPosition);
    for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1);
}
