using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia.Start
{
    /// <summary>
    /// The host's part: loads scene 0, then takes one command a line on standard input:
    /// "tap NAME", "drag PIXELS" or "wait SECONDS". After each it prints the location, the texts
    /// on screen that changed and the buttons that can be tapped. At the end of input it quits.
    /// </summary>
    public static class Program
    {
        private const float Step = 1f / 60f;
        private static readonly Dictionary<Text, string> s_shown = new Dictionary<Text, string>();

        public static void Main()
        {
            Host.RegisterScene(0, SceneZero.Build);
            Host.LoadScene(0);
            Host.Frame(Step);
            Report();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                if (words[0].Length == 0 || words[0].StartsWith("#")) continue;
                Console.WriteLine($"> {line.Trim()}");
                string argument = words.Length > 1 ? words[1] : string.Empty;

                switch (words[0])
                {
                    case "tap":
                        var button = Tappable().FirstOrDefault(b => b.name == argument);
                        if (button == null) Console.WriteLine($"no button to tap: {argument}");
                        else Host.Tap(button);
                        Host.Frame(Step);
                        break;
                    case "drag":
                        Drag(float.Parse(argument, CultureInfo.InvariantCulture));
                        break;
                    case "wait":
                        Host.Run(float.Parse(argument, CultureInfo.InvariantCulture), Step);
                        break;
                    default:
                        Console.WriteLine($"unknown command: {words[0]} (tap NAME, drag PIXELS, wait SECONDS)");
                        continue;
                }
                Report();
            }

            Host.Quit();
        }

        /// <summary>
        /// Presses in the middle of the screen, moves the pointer sideways over ten frames and
        /// lets go.
        /// </summary>
        private static void Drag(float pixels)
        {
            var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            for (int i = 0; i <= 10; i++)
            {
                Host.SetPointer(true, start + new Vector3(pixels * i / 10f, 0, 0));
                Host.Frame(Step);
            }
            Host.SetPointer(false, start + new Vector3(pixels, 0, 0));
            Host.Frame(Step);
        }

        // A button can be tapped while it is interactable, active and not scaled away.
        private static IEnumerable<Button> Tappable() => UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable && Visible(b.transform));

        private static bool Visible(Transform transform) => transform == null || (transform.localScale.x != 0 && Visible(transform.parent));

        private static void Report()
        {
            var location = Manager.Use.currentLocation != null ? Manager.Use.currentLocation.name : "-";
            Console.WriteLine($"  location: {location}, camera x {Manager.Use.gameCamera.transform.position.x:0.00}");

            var texts = UnityEngine.Object.FindObjectsOfType<Text>();
            foreach (var text in texts)
            {
                if (s_shown.TryGetValue(text, out var shown) && shown == text.text) continue;
                s_shown[text] = text.text;
                if (text.text.Length > 0) Console.WriteLine($"  {text.name}: {text.text.Replace("\n", " / ")}");
            }
            foreach (var gone in s_shown.Keys.Where(t => !texts.Contains(t)).ToList()) s_shown.Remove(gone);

            Console.WriteLine($"  buttons: {string.Join(", ", Tappable().Select(b => b.name))}");
        }
    }
}
