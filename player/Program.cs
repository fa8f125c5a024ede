using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Starts the game as Unity's player would: registers the scenes and prefabs, loads Menu, then
/// reads commands: click NAME, tap N, wait SECONDS, show.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (WWW.bucketEndpoint == null)
            Console.Error.WriteLine("BUCKET_ENDPOINT is not set: the app config and patch downloads will fail.");
        Scenes.Register();
        Engine.LoadScene("Menu");
        Engine.Frame(1f / 60f);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            string argument = words.Length > 1 ? words[1] : string.Empty;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "click": Console.WriteLine(Click(argument) ? "clicked " + argument : "no active button " + argument); break;
                case "tap": Console.WriteLine(Tap(int.Parse(argument)) ? "tapped lemming " + argument : "no lemming " + argument); break;
                case "wait": Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": Show(); break;
                default: Console.WriteLine("commands: click NAME, tap N, wait SECONDS, show"); break;
            }
        }
        Engine.Quit();
    }

    /// <summary>
    /// Runs frames of 1/60 s, each given a little real time for downloads to arrive.
    /// </summary>
    static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 0.0001f; t += 1f / 60f)
        {
            Engine.Frame(1f / 60f);
            System.Threading.Thread.Sleep(2);
        }
    }

    /// <summary>
    /// Clicks the button on the active object of that name, then runs a frame.
    /// </summary>
    public static bool Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null || target.GetComponent<Button>() == null)
            return false;
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Engine.Frame(1f / 60f);
        return true;
    }

    /// <summary>
    /// Touches the screen where lemming N (in the level's list) is for one frame, and lifts the
    /// finger in the next, so the following tap is again the first touch.
    /// </summary>
    public static bool Tap(int index)
    {
        GameObject game = GameObject.Find("Game");
        if (game == null || index < 0 || index >= game.GetComponent<Game>().lemmings.Count)
            return false;
        Lemming lemming = (Lemming)game.GetComponent<Game>().lemmings[index];
        Input.Tap(lemming.GetScreenPosition());
        Engine.Frame(1f / 60f);
        Engine.Frame(1f / 60f);
        return true;
    }

    public static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(text.gameObject.name + ": " + text.text.Replace("\n", " "));
        foreach (TMPro.TextMeshPro text in UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>())
            Console.WriteLine(text.gameObject.name + ": " + text.text);
        GameObject game = GameObject.Find("Game");
        if (game == null)
            return;
        int i = 0;
        foreach (Lemming lemming in game.GetComponent<Game>().lemmings.Cast<Lemming>())
        {
            Vector3 p = lemming.transform.position;
            Console.WriteLine("Lemming " + i++ + ": (" + p.x.ToString("0.0") + ", " + p.y.ToString("0.0") + ") " + lemming.ability);
        }
    }
}
