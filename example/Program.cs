// The start: boots the game's scenes, then reads the engine's input device from standard input, one
// command a line, and runs frames, until `quit` or the end of the input.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Main boots all scenes, then reads input lines until Host.QuitRequested is set or the input
    /// ends; the flag is checked before each read, so no line is read after the quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameScenes.Boot();
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Commands.Run(line);
            }
        }
    }

    /// <summary>The typed input: frames, wait, call, tap, button, key, swipe, select, screen, quit.</summary>
    public static class Commands
    {
        /// <summary>
        /// Words are split on spaces with empty entries removed; blank lines and lines starting
        /// with # do nothing. arg is the second word or null, so a command that needs a number but
        /// has none throws from its Parse call.
        /// </summary>
        public static void Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "frames":
                    Host.Frames(int.Parse(arg));
                    break;
                case "wait":
                    // The wait time is parsed with the invariant culture, so 0.5 is read the same
                    // way in every locale.
                    Host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "call":
                    Call(arg, words.Length > 2 ? words[2] : null);
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "button":
                    // button and key each run one frame afterwards; swipe runs three.
                    Input.PressButton(arg);
                    Host.Frames(1);
                    break;
                case "key":
                    Input.ReleaseKey(Enum.Parse<KeyCode>(arg));
                    Host.Frames(1);
                    break;
                case "swipe":
                    Input.Swipe(float.Parse(arg), float.Parse(words[2]));
                    Host.Frames(3);
                    break;
                case "select":
                    // A name no button has selects null.
                    EventSystem.current.SetSelectedGameObject(FindButton(arg)?.gameObject);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "quit":
                    // Main's loop stops once Host.QuitRequested reports the quit.
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("[Input] unknown command: " + words[0]);
                    break;
            }
        }

        /// <summary>What a scene button's listener calls: the public method of the active component of that type.</summary>
        public static void Call(string typeAndMethod, string arg)
        {
            // The argument has the form Type.Method, e.g. GameController.PauseGame; without a dot,
            // parts[1] throws.
            string[] parts = typeAndMethod.Split('.');
            // The type is matched by simple name only; the first match in the game assembly wins.
            Type type = typeof(Assets._Scripts.GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
            Object target = type == null ? null : Object.FindObjectOfType(type);
            // The method is matched by name and by parameter count, one when an argument is given
            // and none otherwise.
            MethodInfo method = type?.GetMethods().FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (target == null || method == null)
            {
                Console.WriteLine("[Input] nothing active answers " + typeAndMethod);
                return;
            }
            // The text argument is converted to the method's parameter type with the invariant
            // culture, e.g. "2" to an int.
            object[] args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
            method.Invoke(target, args);
        }

        /// <summary>Invokes the onClick of the active Button of that name, as a touch on it does.</summary>
        public static void Tap(string name)
        {
            Button button = FindButton(name);
            if (button == null || !button.interactable)
            {
                Console.WriteLine("[Input] no active button " + name + (button == null ? "" : " is interactable"));
                return;
            }
            // Only a found, interactable button gets its onClick invoked, and the invocation goes
            // through Host.Run.
            Host.Run(button.onClick.Invoke);
        }

        private static Button FindButton(string name)
        {
            // Matches by object name alone; when several buttons share a name, the last one found
            // is used.
            return Object.FindObjectsOfType<Button>().LastOrDefault(b => b.gameObject.name == name);
        }

        /// <summary>The active scene, then each active object that shows a text, a button or a sprite, indented, with them.</summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
            // Only active root objects that have a Text, Button or SpriteRenderer somewhere
            // beneath them are listed.
            foreach (GameObject root in Host.Live().Where(g => g.transform.parent == null && g.activeSelf
                && (g.GetComponentInChildren<Text>() != null || g.GetComponentInChildren<Button>() != null || g.GetComponentInChildren<SpriteRenderer>() != null)))
            {
                Describe(root, 1, screen);
            }
            return screen.ToString();
        }

        private static void Describe(GameObject go, int depth, StringBuilder screen)
        {
            // Two spaces per depth level, so roots at depth 1 are indented by two spaces.
            screen.Append(new string(' ', depth * 2)).Append(go.name);
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                screen.Append(" \"").Append(text.text).Append('"');
            }
            if (go.GetComponent<SpriteRenderer>() != null)
            {
                // Sprites show their world position, not their local one.
                screen.Append(' ').Append(go.transform.position);
            }
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                screen.Append(button.interactable ? " [button]" : " [button, locked]");
                if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
                {
                    screen.Append(" <selected>");
                }
            }
            screen.Append('\n');
            // Only children that are active themselves are described.
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Describe(child.gameObject, depth + 1, screen);
                }
            }
        }
    }
}
