using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the editor scene, runs frames of 1/60 s and takes the user's
/// input as typed lines, one command a line, until the input ends or quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : ".");
        string line;
        // Ends at the end of input, or when Execute returns false on quit.
        while((line = Console.ReadLine()) != null && Execute(line, Console.Out))
        {
        }
    }

    /// <summary>
    /// Workspace.json is kept in dataFolder, through Application.persistentDataPath.
    /// </summary>
    public static void Start(string dataFolder)
    {
        Application.persistentDataPath = dataFolder;
        Time.deltaTime = 1f / 60f;
        EditorScene.Load();
    }

    /// <summary>
    /// Runs one command; false once it is quit.
    /// </summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if(words.Length == 0) return true;
        switch(words[0])
        {
            case "quit":
                return false;
            case "frames":
                for(int i = 0; i < Number(words, 1, 1); i++) Engine.RunFrame();
                return true;
            case "click":
                Button button = Find<Button>(words, output);
                // A disabled button is ignored, but the frame still runs.
                if(button != null && button.interactable) button.onClick.Invoke();
                Engine.RunFrame();
                return true;
            case "type":
                InputField field = Find<InputField>(words, output, false);
                // Words from the third on, joined by one space. Runs of spaces collapse, because
                // Split drops empty entries.
                if(field != null) field.text = string.Join(" ", words, 2, words.Length - 2);
                return true;
            case "key":
            case "down":
            case "up":
                // Enum.TryParse is case-sensitive here and also accepts a number. None is refused.
                if(!Enum.TryParse(Word(words, 1), out KeyCode key) || key == KeyCode.None)
                {
                    output.WriteLine("unknown key " + Word(words, 1));
                    return true;
                }
                // down holds the key and up releases it. key presses, runs one frame, then
                // releases.
                if(words[0] == "up") Input.Release(key);
                else Input.Press(key);
                if(words[0] == "key")
                {
                    Engine.RunFrame();
                    Input.Release(key);
                }
                return true;
            case "mouse":
                Input.mousePosition = new Vector3(Number(words, 1, 0), Number(words, 2, 0), 0f);
                return true;
            case "scroll":
                Input.mouseScrollDelta = new Vector2(0f, Number(words, 1, 0));
                Engine.RunFrame();
                return true;
            case "point":
                // The index may be left out before the point.
                int at = words.Length == 5 ? 2 : 3;
                Transform target = Find<Transform>(words, output, at == 3);
                if(target != null) Physics.PointAt(target, new Vector3(Number(words, at, 0), Number(words, at + 1, 0), Number(words, at + 2, 0)));
                return true;
            case "show":
                if(words.Length == 1)
                {
                    foreach(GameObject root in Engine.RootObjects()) Show(root.transform, 0, output);
                }
                else
                {
                    Transform shown = Find<Transform>(words, output, false);
                    if(shown != null) Show(shown, 0, output);
                }
                return true;
            default:
                output.WriteLine("unknown command " + words[0]);
                return true;
        }
    }

    static string Word(string[] words, int index)
    {
        return index < words.Length ? words[index] : "";
    }

    static float Number(string[] words, int index, float fallback)
    {
        // Invariant culture, so 0.5 reads the same in any locale. A word that isn't a number
        // throws FormatException out of Execute.
        return index < words.Length ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
    }

    /// <summary>
    /// The I-th T (from 0, in hierarchy order) on an active object named by the word after the
    /// command.
    /// </summary>
    static T Find<T>(string[] words, TextWriter output, bool hasIndex = true) where T : UnityEngine.Component
    {
        List<T> found = Engine.ActiveComponents<T>().FindAll(component => component.name == Word(words, 1));
        // The index word is truncated to int, so 1.7 picks 1.
        int which = hasIndex ? (int)Number(words, 2, 0) : 0;
        if(which < found.Count) return found[which];
        output.WriteLine("no active " + typeof(T).Name + " " + Word(words, 1) + (which > 0 ? " " + which : ""));
        return null;
    }

    static void Show(Transform transform, int depth, TextWriter output)
    {
        // An inactive object is skipped along with its whole subtree.
        if(!transform.gameObject.activeSelf) return;
        Text text = transform.GetComponent<Text>();
        Button button = transform.GetComponent<Button>();
        output.WriteLine(new string(' ', 2 * depth) + transform.name + " " + transform.position
            + (text != null ? " \"" + text.text + "\"" : "")
            + (button != null ? (button.interactable ? " on" : " off") : ""));
        foreach(Transform child in transform) Show(child, depth + 1, output);
    }
}
