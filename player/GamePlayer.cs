// The host loop: what the Unity player does around the scene. Builds the scene, runs frames,
// passes typed commands in as input and prints the UI as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Digger.Player
{
    public class GamePlayer
    {
        public readonly SceneBuilder Scene;

        /// <summary>Resets the engine, builds and activates the scene, runs a few frames to the title; a seed fixes the random draws.</summary>
        public GamePlayer(string saveFolder, int? seed = null)
        {
            EngineHost.Reset();
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Localization.Locales.Clear();
            Localization.OnLocaleChanged.RemoveAllListeners();
            Application.persistentDataPath = saveFolder;
            UnityEngine.Screen.SetResolution(720, 1280, true);
            EngineHost.StartOrder = ExecutionOrder;
            Scene = new SceneBuilder();
            Scene.Build();
            Scene.Activate();
            for (int i = 0; i < 3; i++) EngineHost.RunFrame();
        }

        /// <summary>Script Execution Order: UI (and everything else) first, then Game, then the scripts that use its data.</summary>
        public static int ExecutionOrder(MonoBehaviour b)
        {
            if (b is Game) return 1;
            if (b is Digger || b is CameraSync || b is GameStateMachine) return 2;
            return 0;
        }

        public void Frame() { EngineHost.RunFrame(); }

        public void Tap(string name)
        {
            var go = Find(name, g => g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null, "button or toggle");
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                if (!button.interactable || !button.enabled) throw new ArgumentException(name + " is not interactable");
                button.onClick.Invoke();
            }
            else
            {
                var toggle = go.GetComponent<Toggle>();
                if (!toggle.interactable) throw new ArgumentException(name + " is not interactable");
                toggle.isOn = !toggle.isOn; // a toggle group keeps its one toggle that is on
            }
            Frame();
        }

        public void Hold(string name) { Pointer(name, EventTriggerType.PointerDown); }
        public void Release(string name) { Pointer(name, EventTriggerType.PointerUp); }

        void Pointer(string name, EventTriggerType type)
        {
            var trigger = Find(name, g => g.GetComponent<EventTrigger>() != null, "pointer target").GetComponent<EventTrigger>();
            foreach (var entry in trigger.triggers.ToArray())
                if (entry.eventID == type && entry.callback != null) entry.callback.Invoke(new BaseEventData());
            Frame();
        }

        public void Key(string keyName)
        {
            KeyCode code;
            if (!Enum.TryParse(keyName, true, out code)) throw new ArgumentException("no key " + keyName);
            EngineHost.PressKey(code);
            Frame();
        }

        /// <summary>Runs frames for that much game time (at least one frame).</summary>
        public void Wait(float seconds)
        {
            float fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            float scale = Time.timeScale > 0 ? Time.timeScale : 1;
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * fps / scale - 1e-4));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>The app goes to / comes back from the background: OnApplicationPause only, no frame runs.</summary>
        public void Background() { EngineHost.SendApplicationPause(true); }
        public void Foreground() { EngineHost.SendApplicationPause(false); }

        /// <summary>Runs one command line; returns null, "quit", or a one-line error.</summary>
        public string Run(string commandLine)
        {
            var parts = (commandLine ?? "").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string arg = parts.Length > 1 ? parts[1].Trim() : null;
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "tap": Tap(Need(arg)); break;
                    case "hold": Hold(Need(arg)); break;
                    case "release": Release(Need(arg)); break;
                    case "key": Key(Need(arg)); break;
                    case "wait":
                        float s;
                        if (!float.TryParse(Need(arg), NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0 || s > 36000)
                            throw new ArgumentException("wait needs a number of seconds");
                        Wait(s);
                        break;
                    case "background": Background(); break;
                    case "foreground": Foreground(); break;
                    case "quit": return "quit";
                    default: return "error: unknown command " + parts[0];
                }
            }
            catch (ArgumentException e) { return "error: " + e.Message; }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                return "error: " + e.GetType().Name + ": " + e.Message;
            }
            return null;
        }

        static string Need(string arg)
        {
            if (string.IsNullOrEmpty(arg)) throw new ArgumentException("missing name");
            return arg;
        }

        // ---- screen ----

        static bool IsElement(GameObject go)
        {
            var image = go.GetComponent<Image>();
            return go.GetComponent<Text>() != null || go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null
                || go.GetComponent<Slider>() != null || go.GetComponent<ScrollRect>() != null || (image != null && image.type == Image.Type.Filled);
        }

        static string BaseName(GameObject go) { return go.name.Replace("(Clone)", "").Trim(); }

        /// <summary>Every UI element of the scene (active or not) in hierarchy order, prefabs left out.</summary>
        List<GameObject> Elements()
        {
            var list = new List<GameObject>();
            foreach (var root in EngineHost.RootObjects)
                if (root != null && root != Scene.PrefabHolder) Walk(root.transform, list);
            return list;
        }

        static void Walk(Transform t, List<GameObject> list)
        {
            if (IsElement(t.gameObject)) list.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), list);
        }

        /// <summary>Display names: the plain name, or NAME#k (k counting all same-named elements) while several are on screen.</summary>
        Dictionary<GameObject, string> Names(List<GameObject> all)
        {
            var index = new Dictionary<GameObject, int>();
            var count = new Dictionary<string, int>();
            var active = new Dictionary<string, int>();
            foreach (var go in all)
            {
                string n = BaseName(go);
                int c; count.TryGetValue(n, out c); index[go] = c; count[n] = c + 1;
                if (go.activeInHierarchy) { active.TryGetValue(n, out c); active[n] = c + 1; }
            }
            var names = new Dictionary<GameObject, string>();
            foreach (var go in all)
            {
                string n = BaseName(go);
                int a; active.TryGetValue(n, out a);
                names[go] = a > 1 ? n + "#" + index[go] : n;
            }
            return names;
        }

        /// <summary>The active element named NAME (or NAME#k) that passes the filter.</summary>
        public GameObject Find(string name, Func<GameObject, bool> filter = null, string what = "element")
        {
            var all = Elements();
            int hash = name.IndexOf('#');
            string baseName = hash >= 0 ? name.Substring(0, hash) : name;
            int k = -1;
            if (hash >= 0 && !int.TryParse(name.Substring(hash + 1), out k)) throw new ArgumentException("bad name " + name);
            int i = 0;
            foreach (var go in all)
            {
                if (BaseName(go) != baseName) continue;
                bool hit = k < 0 || i == k;
                i++;
                if (hit && go.activeInHierarchy && (filter == null || filter(go))) return go;
            }
            throw new ArgumentException("no " + what + " on screen named " + name);
        }

        static readonly Regex Tags = new Regex("</?(color|b|i|size)(=[^>]*)?>");

        public string Screen()
        {
            var all = Elements();
            var names = Names(all);
            var sb = new StringBuilder();
            foreach (var go in all)
            {
                if (!go.activeInHierarchy) continue;
                string n = names[go];
                var text = go.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    sb.Append(n).Append(": ").Append(Tags.Replace(text.text, "").Replace("\r", "").Replace("\n", " / ")).Append('\n');
                var button = go.GetComponent<Button>();
                if (button != null)
                    sb.Append('[').Append(n).Append(']').Append(button.interactable && button.enabled ? "" : " (off)").Append('\n');
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null) sb.Append(toggle.isOn ? "[x] " : "[ ] ").Append(n).Append('\n');
                var slider = go.GetComponent<Slider>();
                if (slider != null) sb.Append(n).Append(" = ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
                var image = go.GetComponent<Image>();
                if (image != null && image.type == Image.Type.Filled && image.enabled)
                    sb.Append(n).Append(' ').Append(Mathf.RoundToInt(image.fillAmount * 100)).Append("%\n");
                var scroll = go.GetComponent<ScrollRect>();
                if (scroll != null)
                    sb.Append(n).Append(" = ").Append((scroll.horizontal ? scroll.horizontalNormalizedPosition : scroll.verticalNormalizedPosition)
                        .ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
            }
            return sb.ToString();
        }
    }
}
