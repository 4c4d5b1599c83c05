/*
 * Runs the scene through Player from standard input, one command per line. Run turns each command
 * into a wait, a button click, a pointer press and release, a drag or a slider value. A target is
 * given either by a button's name or label, or as 'planet N', 'asteroid N' or 'order N', which
 * Point and Pick look up in the left-to-right lists that Scene returns. Show prints a text
 * snapshot after the opening 1.5-second step and after each accepted command. A refused command
 * prints 'cannot do:' and no snapshot.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the scene, then reads a player's actions, one a line, and prints what the
/// screen shows after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Shown checks these names, and they are printed in this order; each one has to match the name
    /// of an object that Scene builds.
    /// </summary>
    static readonly string[] panels = { "Main Menu Canvas", "Inventory Panel", "Orders Panel", "Property Panel", "Details Panel", "Help Panel" };

    public static void Main()
    {
        Player.Load(Scene.Build);
        Player.Step(1.5f);
        Show();
        string line;
        // The loop stops when Player.Ended is set or when input runs out and ReadLine gives null.
        while (!Player.Ended && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries keeps repeated spaces from making empty words, so a blank line
            // has no words and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (!Run(words))
            {
                Console.WriteLine("cannot do: " + line);
                continue;
            }
            Show();
        }
    }

    static bool Run(string[] words)
    {
        // This is every word after the verb, joined again with single spaces, so 'click Play
        // Button' looks for 'Play Button'.
        string rest = string.Join(" ", words.Skip(1));
        float seconds;
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes '0.5' parse the same on any locale, and anything
                // other than exactly one number is refused.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    return false;
                Player.Step(seconds);
                return true;
            case "click":
                // 'click order N' invokes that order's Button directly rather than pressing at its
                // screen point.
                if (words.Length > 1 && words[1] == "order" && words.Length == 3)
                {
                    Order order = Pick(Scene.Orders(), words[2]);
                    if (order == null)
                        return false;
                    order.GetComponent<Button>().onClick.Invoke();
                    return true;
                }
                // A name or label match is tried before coordinates, so only 'click planet N' or
                // 'click asteroid N' that matches no button reaches the press and release below.
                Button button = Scene.FindButton(rest);
                if (button != null)
                {
                    button.onClick.Invoke();
                    return true;
                }
                if (words.Length != 3 || !Point(words[1], words[2], out Vector3 point))
                    return false;
                Player.Press(point);
                Player.Release();
                return true;
            case "drag":
                // There are ten moves, each 1/10 further along and each followed by a 1/60 s step,
                // so the drag takes 10/60 ≈ 0.17 s and frame 10 lands exactly on the end point.
                if (words.Length != 5 || !Point(words[1], words[2], out Vector3 from) || !Point(words[3], words[4], out Vector3 to))
                    return false;
                Player.Press(from);
                for (int frame = 1; frame <= 10; frame++)
                {
                    Player.Move(Vector3.Lerp(from, to, frame / 10f));
                    Player.Step(1 / 60f);
                }
                Player.Release();
                return true;
            case "slider":
                // The words between the verb and the last word form the object name: 'slider Tilt
                // Slider 0.3' finds 'Tilt Slider' and sets its value to 0.3.
                Slider slider = GameObject.Find(string.Join(" ", words.Skip(1).SkipLast(1)))?.GetComponent<Slider>();
                if (slider == null || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    return false;
                slider.value = value;
                return true;
        }
        return false;
    }

    /// <summary>The screen point of planet N, asteroid N or order N, counted from 1 left to right.</summary>
    static bool Point(string kind, string number, out Vector3 point)
    {
        // An unknown kind gives null, and the point is then zero only because an out parameter
        // must be assigned.
        Component target = kind == "planet" ? Pick(Scene.Planets(), number)
            : kind == "asteroid" ? Pick(Scene.Asteroids(), number)
            : kind == "order" ? Pick(Scene.Orders(), number) : null;
        point = target != null ? Scene.ScreenPoint(target.transform) : Vector3.zero;
        return target != null;
    }

    static T Pick<T>(T[] list, string number) where T : Component
    {
        // Numbers count from 1: with three items, '3' gives list[2], while '0', '4' or a word that
        // is not a number gives null.
        return int.TryParse(number, out int n) && n >= 1 && n <= list.Length ? list[n - 1] : null;
    }

    static void Show()
    {
        foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(l => l.text != ""))
            Console.WriteLine("  " + label.text);
        Console.WriteLine("panels: " + string.Join(", ", panels.Where(Shown)));
        Console.WriteLine("camera: " + Camera.main.transform.position);
        Console.WriteLine("sun: " + UnityEngine.Object.FindObjectsOfType<Light>()[0].intensity.ToString("F2"));
        Console.WriteLine("effects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.isPlaying)));
        Planet[] planets = Scene.Planets();
        for (int i = 0; i < planets.Length; i++)
            Console.WriteLine($"planet {i + 1}: {planets[i].Name} at {planets[i].transform.position} size {planets[i].Size:F2}");
        Asteroid[] asteroids = Scene.Asteroids();
        for (int i = 0; i < asteroids.Length; i++)
            Console.WriteLine($"asteroid {i + 1} at {asteroids[i].transform.position}");
        Console.WriteLine("orders: " + Scene.Orders().Length);
    }

    /// <summary>A sliding panel is shown while it faces the camera.</summary>
    static bool Shown(string name)
    {
        GameObject panel = GameObject.Find(name);
        // A panel without MoveTo counts as shown whenever it is active. A sliding panel counts
        // only while its rotated forward has a positive z. For example, Scene's 135° turn about y
        // gives z = cos 135° ≈ -0.71, so the panel is hidden.
        return panel != null && (panel.GetComponent<MoveTo>() == null || (panel.transform.localRotation * Vector3.forward).z > 0);
    }
}
