// Part of the stand-in of the Unity engine: the host's typed commands, which stand in for the
// touch screen, mouse and keyboard and for the display, and the console loop of the start.
//
//   click PATH             a Button's onClick (only when active and interactable)
//   type PATH TEXT         an InputField's text (the rest of the line; may be empty)
//   key KEYCODE [SECONDS]  a key down for one frame, held for SECONDS (default one frame)
//   tap PATH [SECONDS]     pointer on the object, left button held SECONDS (default one frame)
//   rightclick PATH        the same with the right button
//   wait SECONDS           frames in real time
//   pause / resume         OnApplicationPause(true / false)
//   gallery FILE           the picture the gallery picker hands over next
//   screen [PATH]          what is visible under PATH (everything when omitted)
//   quit                   ends the console loop
// A PATH with spaces may be given in double quotes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class StandInHost
    {
        private static int soundsPrinted;
        private static bool quitRequested;
        private static List<string> commandPrinted = new List<string>();

        // Runs one command, with the frames it needs; returns what the command printed to Output
        // ("" when nothing; what the game prints meanwhile, like a quit or an opened link, goes to
        // Output only).
        public static string Execute(string commandLine)
        {
            List<string> outer = commandPrinted;
            commandPrinted = new List<string>();
            try
            {
                RunCommand((commandLine ?? "").Trim());
            }
            catch (Exception e)
            {
                ReportException(e, "command '" + commandLine + "'");
                Say("error: " + e.Message);
            }
            string printed = string.Join("\n", commandPrinted);
            commandPrinted = outer;
            return printed;
        }

        private static void Say(string text)
        {
            commandPrinted.Add(text);
            Print(text);
        }

        // The start's loop: frames run in real time while lines are read on a background
        // thread; each line is run on this (the frame) thread. Ends on `quit`, at the end of the
        // input (once the lines read are done) or when the game calls Application.Quit.
        public static void RunConsole(TextReader input, TextWriter writer)
        {
            TextWriter previous = Output;
            Output = writer;
            var lines = new ConcurrentLines();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Add(line);
                lines.Finish();
            });
            reader.IsBackground = true;
            reader.Start();
            quitRequested = false;
            try
            {
                while (!IsQuit && !quitRequested)
                {
                    if (lines.TryTake(out string line))
                        Execute(line);
                    else if (lines.Finished)
                        break;
                    else
                        PacedStep();
                }
            }
            finally
            {
                Output = previous;
            }
        }

        private sealed class ConcurrentLines
        {
            private readonly Queue<string> queue = new Queue<string>();
            private volatile bool finished;

            public bool Finished
            {
                get
                {
                    lock (queue)
                        return finished && queue.Count == 0;
                }
            }

            public void Add(string line)
            {
                lock (queue)
                    queue.Enqueue(line);
            }

            public void Finish()
            {
                lock (queue)
                    finished = true;
            }

            public bool TryTake(out string line)
            {
                lock (queue)
                    return queue.TryDequeue(out line);
            }
        }

        private static void RunCommand(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb.ToLowerInvariant())
            {
                case "click":
                    Click(Unquote(rest));
                    break;
                case "type":
                    SplitFirst(line.Substring(Math.Min(line.Length, verb.Length + 1)), out string field, out string text);
                    Type(field, text);
                    break;
                case "key":
                    Key(rest);
                    break;
                case "tap":
                    SplitTrailingSeconds(rest, out string tapPath, out string seconds);
                    Pointer(tapPath, PointerEventData.InputButton.Left, seconds);
                    break;
                case "rightclick":
                    Pointer(Unquote(rest), PointerEventData.InputButton.Right, null);
                    break;
                case "wait":
                    if (TryParseSeconds(rest, out float waitSeconds))
                        Run(waitSeconds);
                    break;
                case "pause":
                case "resume":
                    bool paused = verb.ToLowerInvariant() == "pause";
                    QueueUiEvent(() => LifeCycle.SendApplicationPause(paused));
                    PacedStep();
                    break;
                case "gallery":
                    GalleryFile = Unquote(rest);
                    break;
                case "screen":
                    string screen = ScreenText(rest.Length == 0 ? null : Unquote(rest));
                    if (screen.Length > 0)
                        Say(screen);
                    break;
                case "quit":
                    quitRequested = true;
                    break;
                default:
                    Say("unknown command: " + verb);
                    break;
            }
        }

        private static void Click(string path)
        {
            GameObject go = FindOrSay(path);
            if (go == null)
                return;
            Button button = go.GetComponent<Button>();
            if (button == null || !button.isActiveAndEnabled || !button.IsInteractable())
            {
                Say("not clickable: " + path);
                return;
            }
            QueueUiEvent(() =>
            {
                if (button.isActiveAndEnabled && button.IsInteractable())
                    button.onClick.Invoke();
            });
            PacedStep();
        }

        private static void Type(string path, string text)
        {
            GameObject go = FindOrSay(path);
            if (go == null)
                return;
            InputField input = go.GetComponent<InputField>();
            if (input == null || !input.isActiveAndEnabled || !input.IsInteractable())
            {
                Say("not typable: " + path);
                return;
            }
            QueueUiEvent(() => input.text = text);
            PacedStep();
        }

        private static void Key(string arguments)
        {
            string[] parts = arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !TryParseKey(parts[0], out KeyCode key))
            {
                Say("unknown key: " + (parts.Length > 0 ? parts[0] : ""));
                return;
            }
            float seconds = 0f;
            if (parts.Length > 1 && !TryParseSeconds(parts[1], out seconds))
                return;
            var held = Stopwatch.StartNew();
            Input.QueueKey(key, true);
            PacedStep();
            while (held.Elapsed.TotalSeconds < seconds)
                PacedStep();
            Input.QueueKey(key, false);
            PacedStep();
        }

        private static bool TryParseKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (name.Length == 0 || char.IsDigit(name[0]) || name[0] == '-')
                return false;
            return Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
        }

        // `tap` and `rightclick`: the pointer goes to the object and stays there; the button is
        // pressed for a frame (or SECONDS) and released. The object's pointer handlers get down,
        // then up and click (a left click on a Button invokes onClick).
        private static void Pointer(string path, PointerEventData.InputButton button, string secondsText)
        {
            GameObject go = FindOrSay(path);
            if (go == null)
                return;
            float seconds = 0f;
            if (secondsText != null && !TryParseSeconds(secondsText, out seconds))
                return;
            Vector3 position = go.transform.position;
            Input.SetPointer(position);
            var data = new PointerEventData { button = button };
            int mouseButton = (int)button;

            var held = Stopwatch.StartNew();
            Input.QueueMouse(mouseButton, true);
            QueueUiEvent(() => SendPointer<IPointerDownHandler>(go, h => h.OnPointerDown(data)));
            PacedStep();
            while (held.Elapsed.TotalSeconds < seconds)
                PacedStep();
            Input.QueueMouse(mouseButton, false);
            QueueUiEvent(() =>
            {
                SendPointer<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                SendPointer<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            });
            PacedStep();
        }

        private static void SendPointer<T>(GameObject go, Action<T> send)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (T handler in go.GetComponents<T>())
            {
                if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    continue;
                Guard(() => send(handler), "pointer event on " + PathOf(go));
            }
        }

        // What `screen` prints: under PATH (every root when null), for each object active in the
        // hierarchy: non-empty Texts, InputFields, Buttons, and Images that are not plain white
        // or not full; then the sounds played since the last print.
        public static string ScreenText(string pathPrefix = null)
        {
            var tops = new List<GameObject>();
            if (pathPrefix == null)
            {
                tops.AddRange(Scene.Roots());
            }
            else
            {
                GameObject top = Find(pathPrefix);
                if (top == null)
                    return "no object: " + pathPrefix;
                tops.Add(top);
            }

            var lines = new List<string>();
            foreach (GameObject top in tops)
            {
                var subtree = new List<GameObject>();
                Scene.AddSubtree(top, subtree);
                foreach (GameObject go in subtree)
                {
                    if (!go.activeInHierarchy)
                        continue;
                    string path = PathOf(go);
                    foreach (Component c in go.components)
                    {
                        if (c is Text text && text.enabled && text.text.Length > 0)
                            lines.Add(path + " = \"" + OneLine(text.text) + "\"");
                        else if (c is InputField input && input.enabled)
                            lines.Add(path + " [input] \"" + OneLine(input.text) + "\"");
                        else if (c is Button button)
                            lines.Add(path + " [button] " + (button.enabled && button.IsInteractable() ? "interactable" : "disabled"));
                        else if (c is Image image && image.enabled && (image.color != Color.white || image.fillAmount != 1f))
                            lines.Add(path + " [image] color=(" + Number(image.color.r) + "," + Number(image.color.g) + ","
                                + Number(image.color.b) + "," + Number(image.color.a) + ") fill=" + Number(image.fillAmount));
                    }
                }
            }
            if (SoundsPlayed.Count > soundsPrinted)
            {
                lines.Add("sounds: " + string.Join(", ", SoundsPlayed.GetRange(soundsPrinted, SoundsPlayed.Count - soundsPrinted)));
                soundsPrinted = SoundsPlayed.Count;
            }
            return string.Join("\n", lines);
        }

        private static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parentRef; t != null; t = t.parentRef)
                path = t.name + "/" + path;
            return path;
        }

        private static string OneLine(string text)
        {
            return text.Replace("\r", "").Replace("\n", "\\n");
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static GameObject FindOrSay(string path)
        {
            GameObject go = Find(path);
            if (go == null)
                Say("no object: " + path);
            return go;
        }

        private static bool TryParseSeconds(string text, out float seconds)
        {
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f)
                return true;
            Say("not a number of seconds: " + text);
            return false;
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                return text.Substring(1, text.Length - 2);
            return text;
        }

        // "PATH rest" or "\"PATH WITH SPACES\" rest": the path, and the rest after one space.
        private static void SplitFirst(string text, out string first, out string rest)
        {
            text = text.TrimStart();
            int end;
            if (text.StartsWith("\""))
            {
                end = text.IndexOf('"', 1);
                if (end < 0)
                    end = text.Length;
                first = text.Substring(1, Math.Max(0, end - 1));
                end = Math.Min(text.Length, end + 1);
            }
            else
            {
                end = text.IndexOf(' ');
                if (end < 0)
                    end = text.Length;
                first = text.Substring(0, end);
            }
            rest = end < text.Length ? text.Substring(end + 1) : "";
        }

        // "PATH [SECONDS]": a last word that is a number is the seconds.
        private static void SplitTrailingSeconds(string text, out string path, out string seconds)
        {
            seconds = null;
            path = Unquote(text);
            if (text.StartsWith("\""))
            {
                SplitFirst(text, out path, out string after);
                seconds = after.Trim().Length > 0 ? after.Trim() : null;
                return;
            }
            int space = text.LastIndexOf(' ');
            if (space > 0 && float.TryParse(text.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                path = text.Substring(0, space).Trim();
                seconds = text.Substring(space + 1);
            }
        }
    }
}
