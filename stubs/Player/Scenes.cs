// Stands in for the game's Unity scenes and prefabs: builds Main Menu Scene, Level Selection Scene and Play Scene in code and sets their serialized fields as Unity's loader does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {
    private static GameObject notification, backToMenuNotification, gameOverNotification;
    public static readonly Dictionary<string, Slider> sliders = new();
    private static GameObject numberButton, endlessNumberButton, levelButton, backgroundText, square, glitch, loadingIcon;

    public static void Register() {
        SceneManager.builders["Main Menu Scene"] = MainMenu;
        SceneManager.builders["Level Selection Scene"] = LevelSelection;
        SceneManager.builders["Play Scene"] = Play;
        if (notification != null) {
            return;
        }
        notification = Prefab(Notification("Notification", "Text"));
        backToMenuNotification = Prefab(Notification("Back To Menu Notification", "Back to the main menu?"));
        GameObject gameOver = Notification("Game Over Notification", "GAME OVER");
        Set(gameOver.GetComponent<NotificationScript>(), "titleText", gameOver.transform.GetChild(1).GetComponent<TextMeshProUGUI>(),
            "scoreText", Text("Score", gameOver.transform, ""), "wellDoneText", Text("Well Done", gameOver.transform, ""));
        gameOverNotification = Prefab(gameOver);

        numberButton = Make("Number Button", null, typeof(NumberButtonScript), typeof(Animator), typeof(Image));
        Set(numberButton.GetComponent<NumberButtonScript>(), "numberDisplay", Text("Number", numberButton.transform, ""),
            "heightChangeSpeed", 4f, "animator", numberButton.GetComponent<Animator>());
        Prefab(numberButton);
        endlessNumberButton = Make("Endless Number Button", null, typeof(NumberButtonEndlessDisplayScript));
        Set(endlessNumberButton.GetComponent<NumberButtonEndlessDisplayScript>(), "numberDisplay", Text("Number", endlessNumberButton.transform, ""), "heightChangeSpeed", 4f);
        Prefab(endlessNumberButton);

        levelButton = Make("Level Button", null, typeof(LevelButtonScript), typeof(Animator));
        Set(levelButton.GetComponent<LevelButtonScript>(), "animator", levelButton.GetComponent<Animator>(),
            "levelNumber", Text("Number", levelButton.transform, ""), "markSlider", Make("Mark Slider", levelButton.transform, typeof(Slider)).GetComponent<Slider>(),
            "bronzeMark", Mark("Bronze Mark"), "silverMark", Mark("Silver Mark"), "goldMark", Mark("Gold Mark"));
        Prefab(levelButton);

        backgroundText = Prefab(Text("Background Text", null, "").gameObject);
        square = Prefab(Make("Square", null, typeof(Image)));
        glitch = Prefab(Make("Glitch", null, typeof(Image)));
        loadingIcon = Prefab(Make("Loading Icon", null, typeof(Image)));
    }

    private static GameObject Notification(string name, string text) {
        GameObject root = Make(name, null, typeof(NotificationScript));
        Make("Frame", root.transform, typeof(Image)).tag = "KeepForExpand";
        Set(root.GetComponent<NotificationScript>(), "text", Text("Text", root.transform, text));
        return root;
    }

    private static GameObject Mark(string name) {
        GameObject mark = Make(name, levelButton.transform, typeof(Image));
        mark.GetComponent<Image>().sprite = Sprite(name);
        return mark;
    }

    private static void MainMenu() {
        RectTransform canvas = Canvas();
        GameObject background = Make("Background", canvas, typeof(MainMenuSceneBackgroundManager));
        Set(background.GetComponent<MainMenuSceneBackgroundManager>(), "canvasRectTransform", canvas, "squareParent", background.transform,
            "square", square, "count", 20, "speed", 1f, "offset", 100f, "centerOffset", 200f);
        Transform title = Make("Title", canvas).transform;
        GameObject block = Make("Block", canvas);
        Text("Press", block.transform, "Press any key");
        GameObject storyModeButton = Make("Story Mode Button", canvas);
        Text("Label", storyModeButton.transform, "Story Mode");
        GameObject survivalModeButton = Make("Survival Mode Button", canvas);
        Text("Label", survivalModeButton.transform, "Survival Mode");
        Set(Make("Main Menu", null, typeof(MainMenuSceneManager)).GetComponent<MainMenuSceneManager>(),
            "notificationMenu", notification, "backToMenuNotification", backToMenuNotification, "gameOverNotification", gameOverNotification,
            "block", block, "menuAnimator", Make("Menu", canvas, typeof(Animator)).GetComponent<Animator>(),
            "transitionAnimator", Make("Menu Transition", canvas, typeof(Animator)).GetComponent<Animator>(),
            "T", Text("T", title, ""), "A", Text("A", title, ""), "G", Text("G", title, ""),
            "autoContinue", Text("Auto Continue", canvas, ""), "titleSize", Text("Title Size", canvas, ""),
            "storyModeButton", storyModeButton, "survivalModeButton", survivalModeButton,
            "loadingStoryMode", Lines("LOADING", "Entering Story Mode..."), "survivalModeLocked", Lines("LOCKED", "Clear Story Mode to unlock Survival Mode."),
            "loadingSurvivalMode", Lines("LOADING", "Entering Survival Mode..."), "endlessModeLocked", Lines("LOCKED", "Endless Mode is not open yet."),
            "loadingEndlessMode", Lines("LOADING", "Entering Endless Mode..."), "quitGame", Lines("QUIT", "Leaving so soon?"),
            "loadingStoryMode_2", Lines("LOADING", "Story Mode..."), "loadingSurvivalMode_2", Lines("LOADING", "Survival Mode..."),
            "loadingEndlessMode_2", Lines("LOADING", "Endless Mode..."), "quitGame_2", Lines("QUIT", "You cannot leave now."));
        title.GetChild(1).localPosition = new Vector3(0, 250, 0);

        GameObject panel = Make("Endless Panel", canvas, typeof(EndlessLoadSceneManager), typeof(EndlessSliderScript));
        Set(panel.GetComponent<EndlessLoadSceneManager>(), "numberButton", endlessNumberButton);
        sliders["ChangeHeightMax"] = Slider("Max Height", panel.transform, 10);
        sliders["ChangeDepthMin"] = Slider("Min Depth", panel.transform, 0);
        Set(panel.GetComponent<EndlessSliderScript>(), "maxSlider", sliders["ChangeLengthMax"] = Slider("Max Length", panel.transform, 10),
            "minSlider", sliders["ChangeLengthMin"] = Slider("Min Length", panel.transform, 3),
            "handleLeft", Sprite("Handle Left"), "handleRight", Sprite("Handle Right"), "handleBoth", Sprite("Handle Both"),
            "backgroundLeft", Sprite("Background Left"), "backgroundRight", Sprite("Background Right"), "backgroundBoth", Sprite("Background Both"));
        UnityEngine.Object.Instantiate(endlessNumberButton, panel.transform).name = "Preview";
        Loading(canvas);
    }

    private static void LevelSelection() {
        RectTransform canvas = Canvas();
        // This camera object has no Camera component, only a body and the script, unlike Unity,
        // where Main Camera carries a Camera.
        GameObject camera = Make("Main Camera", null, typeof(Rigidbody2D), typeof(LevelSelectionCameraScript));
        Set(camera.GetComponent<LevelSelectionCameraScript>(), "speed", 50f, "stopSpeed", 1f, "downBarrier", -500f, "upBarrier", 0f);
        Set(Make("Level Selection", null, typeof(LevelSelectionSceneManager)).GetComponent<LevelSelectionSceneManager>(),
            "levelButton", levelButton, "levelButtonParent", Make("Level Buttons", canvas).transform, "levels", LevelAssets.All,
            "notificationMenu", notification, "backToMenuNotification", backToMenuNotification, "gameOverNotification", gameOverNotification);
        Loading(canvas);
    }

    private static void Play() {
        RectTransform canvas = Canvas();
        GameObject background = Make("Background", canvas, typeof(PlaySceneBackgroundManager));
        Set(background.GetComponent<PlaySceneBackgroundManager>(), "canvasRectTransform", canvas, "backgroundTextParent", background.transform,
            "backgroundText", backgroundText, "count", 10, "speed", 1f, "offset", 100f);
        Transform positions = Make("Positions", canvas).transform;
        List<Transform> slots = new();
        for (int length = 2; length <= 8; length++) {
            Transform group = Make("Slots " + length, positions).transform;
            for (int i = 0; i < length; i++) {
                Make("Slot " + i, group).transform.localPosition = new Vector3(120 * i - 60 * (length - 1), 0);
            }
            slots.Add(group);
        }
        GameObject restartButton = Make("Restart Button", canvas, typeof(Image));
        Text("Support Tokens", restartButton.transform, "");
        GameObject hintButton = Make("Hint Button", canvas, typeof(Image));
        Text("Hint Tokens", hintButton.transform, "");
        GameObject continueButton = Make("Continue Button", canvas);
        Text("Label", continueButton.transform, "Continue");
        GameObject healthBar = Make("Health Bar", canvas);
        GameObject blocker = Make("Raycast Blocker", canvas, typeof(Image), typeof(Animator));
        GameObject frame = Make("Glowing Frame", canvas, typeof(GlowingFrameScript), typeof(Animator));
        Set(frame.GetComponent<GlowingFrameScript>(), "thisAnimator", frame.GetComponent<Animator>());
        GameObject par = Make("Par Display", canvas, typeof(ParDisplayScript), typeof(Animator));
        Set(par.GetComponent<ParDisplayScript>(), "thisAnimator", par.GetComponent<Animator>(), "thisText", Text("Par", par.transform, ""));
        GameObject foreground = Make("Foreground", canvas, typeof(ForegroundManager));
        Set(foreground.GetComponent<ForegroundManager>(), "foregroundCanvas", foreground.transform, "glitchTexture", glitch, "count", 40);

        Set(Make("Play Scene Manager", null, typeof(PlaySceneManager)).GetComponent<PlaySceneManager>(),
            "playSceneBackgroundManager", background.GetComponent<PlaySceneBackgroundManager>(),
            "transition", Make("Level Transition", canvas, typeof(Animator)).GetComponent<Animator>(),
            "positions", slots, "levels", LevelAssets.All.ToList(), "numberButton", numberButton,
            "healthCountDisplay", Text("Health", canvas, ""), "moveCountDisplay", Text("Move", canvas, ""), "tutorial", Text("Tutorial", canvas, ""),
            "restartButton", restartButton, "restartButtonSprites", Sprites("Restart", "Support Token"),
            "hintButton", hintButton, "continueHintButton", Make("Continue Hint Button", canvas, typeof(Animator)), "continueNextLevelButton", continueButton,
            "healthBar", healthBar, "healthBarCharge", Make("Charge", healthBar.transform, typeof(Image)),
            "healthBarSprites", Sprites(Enumerable.Range(0, 9).Select(i => "Charge " + i).ToArray()), "raycastBlocker", blocker.GetComponent<Image>(),
            "storyModeSpeeches", Speeches((1, "Tap two bars of different height to set both to their mean."), (2, "Clear a level in fewer moves for better medals.")),
            "survivalModeSpeeches", Speeches((1, "Clear each level before your moves run out."), (51, "Something is wrong...")),
            "notificationMenu", notification, "backToMenuNotification", backToMenuNotification, "gameOverNotification", gameOverNotification,
            "sceneVolume", Make("Volume", canvas, typeof(Volume)).GetComponent<Volume>(),
            "glitchProfileLow", Profile("Glitch Low"), "glitchEffectLow", new GlitchEffectInfo { intensity = 5, duration = 0.1f, delay = 1f },
            "glitchProfileMedium", Profile("Glitch Medium"), "glitchEffectMedium", new GlitchEffectInfo { intensity = 10, duration = 0.1f, delay = 0.5f },
            "glitchProfileHigh", Profile("Glitch High"), "glitchEffectHigh", new GlitchEffectInfo { intensity = 20, duration = 0.1f, delay = 0.2f });
        Loading(canvas);
    }

    private static void Loading(RectTransform canvas) {
        GameObject loading = Make("Loading", canvas, typeof(LoadingSceneManager), typeof(Canvas));
        GameObject loadingText = Text("Loading Text", loading.transform, "Loading...").gameObject;
        loadingText.SetActive(false);
        GameObject fade = Make("Fade", loading.transform, typeof(Animator), typeof(Image));
        Set(loading.GetComponent<LoadingSceneManager>(), "loadingCanvas", loading.GetComponent<Canvas>(), "loadingIcons", new[] { loadingIcon },
            "loadingText", loadingText, "iconParent", Make("Icon Parent", loading.transform).transform,
            "fadeAnimator", fade.GetComponent<Animator>(), "transitionAnimator", Make("Transition", loading.transform, typeof(Animator)).GetComponent<Animator>());
        Make("Notification Parent", canvas);
    }

    /// <summary>
    /// The canvas is a plain object with a fixed 1080 by 1920 RectTransform and no Canvas
    /// component, unlike a Unity canvas, which takes its size from the screen.
    /// </summary>
    private static RectTransform Canvas() {
        RectTransform canvas = (RectTransform)Make("Canvas", null).transform;
        canvas.sizeDelta = new(1080, 1920);
        return canvas;
    }

    private static GameObject Make(string name, Transform parent, params Type[] components) {
        GameObject gameObject = new(name, components.Prepend(typeof(RectTransform)).ToArray());
        if (parent != null) {
            gameObject.transform.SetParent(parent);
        }
        return gameObject;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string text) {
        TextMeshProUGUI display = Make(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        display.text = text;
        return display;
    }

    private static Slider Slider(string name, Transform parent, float value) {
        Slider slider = Make(name, parent, typeof(Slider)).GetComponent<Slider>();
        slider.value = value;
        slider.handleRect = (RectTransform)Make("Handle", slider.transform, typeof(Image)).transform;
        Make("Knob", slider.handleRect, typeof(Image));
        return slider;
    }

    private static GameObject Prefab(GameObject prefab) {
        Engine.MakePrefab(prefab);
        return prefab;
    }

    private static string[] Lines(params string[] lines) => lines;
    /// <summary>
    /// Sprites here are bare named objects made with new and have no texture, whereas Unity creates
    /// sprites from a texture through Sprite.Create.
    /// </summary>
    private static Sprite Sprite(string name) => new() { name = name };
    private static List<Sprite> Sprites(params string[] names) => names.Select(Sprite).ToList();

    private static VolumeProfile Profile(string name) {
        VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.name = name;
        return profile;
    }

    private static List<PlaySceneManager.Speeches> Speeches(params (int level, string text)[] speeches) =>
        speeches.Select(s => new PlaySceneManager.Speeches { level = s.level, text = s.text }).ToList();

    /// <summary>
    /// Fields are looked up through base types, private ones included, so any field can be set,
    /// while Unity's loader sets only public fields or private ones marked SerializeField.
    /// </summary>
    public static void Set(object target, params object[] fields) {
        for (int i = 0; i < fields.Length; i += 2) {
            Type type = target.GetType();
            FieldInfo field = null;
            for (; field == null; type = type.BaseType) {
                field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, To(fields[i + 1], field.FieldType));
        }
    }

    public static object To(object value, Type type) {
        if (value is string text && type.IsEnum) {
            return Enum.Parse(type, text);
        }
        return value is IConvertible ? Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture) : value;
    }
}
