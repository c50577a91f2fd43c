// Stands in for Unity's player: loads the first scene, runs frames and turns typed commands into input, button calls and a printed screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game {
    /// <summary>
    /// Frames advance only when a command asks for them, each exactly 1/50 s long, unlike Unity's
    /// player, which runs frames continuously with a varying delta time.
    /// </summary>
    public const float FrameLength = 1 / 50f;
    public static bool quit;

    static Game() {
        Application.quitting += () => quit = true;
        SceneManager.sceneLoaded += scene => Console.WriteLine("Scene: " + scene.name);
    }

    public static void Start(params string[] args) {
        quit = false;
        Scenes.Register();
        // The first argument without '=' names the scene, or else Main Menu Scene is used, whereas
        // Unity's player always opens the first scene in its build list.
        SceneManager.LoadScene(args.FirstOrDefault(a => !a.Contains('=')) ?? "Main Menu Scene");
        foreach (string setting in args.Where(a => a.Contains('='))) {
            string[] parts = setting.Split('=', 2);
            int dot = parts[0].LastIndexOf('.');
            foreach (Component component in Components(parts[0][..dot])) {
                Scenes.Set(component, parts[0][(dot + 1)..], parts[1]);
            }
        }
        Engine.Frame(FrameLength);
    }

    public static string Run(string line) {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault()) {
            case "key":
                Input.anyKeyDown = true;
                Engine.Frame(FrameLength);
                break;
            case "drag":
                // A drag is one Moved frame followed by one Ended frame, with no Began phase,
                // unlike a real Unity touch, which always starts in Began.
                Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new(0, float.Parse(words[1])) } };
                Engine.Frame(FrameLength);
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
                Engine.Frame(FrameLength);
                break;
            case "call":
                return Call(words[1], words[2].Split(' ', 2));
            case "wait":
                for (int i = (int)Math.Round(float.Parse(words[1]) / FrameLength); i > 0 && !quit; i--) {
                    Engine.Frame(FrameLength);
                }
                break;
            case "show":
                return Show();
            case "quit":
                quit = true;
                break;
            case null:
                break;
            default:
                return "Commands: key, drag DY, call TYPE[#N] METHOD [ARG], wait S, show, quit";
        }
        return "";
    }

    private static string Call(string target, string[] call) {
        string[] typeAndIndex = target.Split('#');
        int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 0;
        Component component = Components(typeAndIndex[0]).ElementAtOrDefault(index);
        MethodInfo method = component?.GetType().GetMethod(call[0]);
        if (component == null || method == null) {
            return $"No active {target} with a method {call[0]}";
        }
        if (call.Length > 1 && Scenes.sliders.TryGetValue(call[0], out Slider slider) && slider != null) {
            slider.value = float.Parse(call[1]);
        }
        method.Invoke(component, method.GetParameters().Select(p =>
            p.ParameterType == typeof(PointerEventData) ? new PointerEventData() :
            call.Length > 1 ? Scenes.To(call[1], p.ParameterType) :
            p.HasDefaultValue ? p.DefaultValue : Activator.CreateInstance(p.ParameterType)).ToArray());
        return "";
    }

    private static IEnumerable<Component> Components(string typeName) {
        Type type = typeof(PlaySceneManager).Assembly.GetType(typeName);
        return type == null ? new Component[0] : Engine.SceneObjects().Select(o => o.GetComponent(type)).Where(c => c != null);
    }

    public static string Show() {
        StringBuilder screen = new("Scene: " + SceneManager.GetActiveScene().name + "\n");
        IEnumerable<GameObject> objects = Engine.SceneObjects();
        foreach (GameObject gameObject in objects) {
            string shown = string.Join(", ", new[] {
                gameObject.GetComponent<TextMeshProUGUI>() is { enabled: true } text ? text.text.Replace("\n", " / ") + (text.fontSize != 36 ? $" (size {text.fontSize}, y {text.transform.localPosition.y})" : "") : null,
                gameObject.GetComponent<Slider>() is Slider slider ? "value " + slider.value : null,
                gameObject.GetComponent<Image>()?.sprite is Sprite sprite ? "sprite " + sprite.name : null,
                gameObject.GetComponent<Animator>() is Animator animator ? Animation(animator) : null,
                gameObject.GetComponent<Volume>() is Volume volume ? "profile " + (volume.profile?.name ?? "none") : null,
                gameObject.GetComponent<Rigidbody2D>() != null ? "y " + gameObject.transform.position.y.ToString("0.##") : null,
            }.Where(s => !string.IsNullOrEmpty(s)));
            if (shown != "" && gameObject.transform.localScale.x != 1) {
                shown += ", scale " + gameObject.transform.localScale.x.ToString("0.##");
            }
            if (shown != "") {
                screen.AppendLine(gameObject.name + ": " + shown);
            }
        }
        if (UnityEngine.Object.FindObjectOfType<EndlessLoadSceneManager>() != null && EndlessLoadSceneManager.ENDLESS_INFO is EndlessInfo info) {
            screen.AppendLine($"Endless: length {info.levelMinLength}-{info.levelMaxLength}, max height {info.levelMaxHeight}, min depth {info.levelMinDepth}");
        }
        foreach (var group in objects.Where(o => o.name.EndsWith("(Clone)")).GroupBy(o => o.name)) {
            screen.AppendLine($"{group.Key} x{group.Count()}");
        }
        return screen.ToString();
    }

    private static string Animation(Animator animator) {
        string shown = string.Join(" ", animator.parameters.Select(p => $"{p.Key}={p.Value}"));
        shown += animator.trigger != null ? " trigger " + animator.trigger : "";
        shown += animator.state != null ? " state " + animator.state : "";
        return shown == "" ? null : "animator " + shown.Trim();
    }
}
