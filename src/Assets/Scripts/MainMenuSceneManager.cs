/*
 * Drives the main menu. Start loads and then saves persistent data, applies the stored title text
 * and size, and fills NotificationScript's shared notification objects. It also dims the survival
 * button when locked, shows unlock messages once, and waits for a first touch or key to play the
 * menu intro. Button handlers change UniversalData settings, cycle the title size, edit the three
 * custom title suffixes, and show notifications. They start transitions to the level selection or
 * play scene through LoadingSceneManager. The static mode and unlock flags on PlaySceneManager
 * carry state between this menu and the play scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MainMenuSceneManager : MonoBehaviour
{
    [SerializeField] private GameObject notificationMenu;
    [SerializeField] private GameObject backToMenuNotification;
    [SerializeField] private GameObject gameOverNotification;

    /// <summary>
    /// Stays active until the first input in StartGame, then is turned off as the menu intro
    /// starts.
    /// </summary>
    [SerializeField] private GameObject block;

    [SerializeField] private Animator menuAnimator;
    [SerializeField] private Animator transitionAnimator;

    [SerializeField] private TextMeshProUGUI T;
    [SerializeField] private TextMeshProUGUI A;
    [SerializeField] private TextMeshProUGUI G;

    [SerializeField] private TextMeshProUGUI autoContinue;
    [SerializeField] private TextMeshProUGUI titleSize;

    [SerializeField] private GameObject storyModeButton;
    [SerializeField] private GameObject survivalModeButton;

    [Header("Notification Texts - Pre Awaken")]
    [SerializeField] private string[] loadingStoryMode;

    [SerializeField] private string[] survivalModeLocked;
    [SerializeField] private string[] loadingSurvivalMode;

    [SerializeField] private string[] endlessModeLocked;
    [SerializeField] private string[] loadingEndlessMode;

    [SerializeField] private string[] quitGame;

    [Header("Notification Texts - Post Awaken")]
    [SerializeField] private string[] loadingStoryMode_2;

    [SerializeField] private string[] loadingSurvivalMode_2;

    [SerializeField] private string[] loadingEndlessMode_2;

    [SerializeField] private string[] quitGame_2;

    void Start() {
        UniversalData.LOAD_DATA();
        UniversalData.SAVE_DATA();
        SetTitle();
        SetSettingsText();
        GameSetup();

        // A locked survival button stays clickable, but its label is drawn at 30% black, and
        // ToSurvivalMode shows the locked message instead.
        if (!UniversalData.UNLOCKED_SURVIVAL) {
            survivalModeButton.GetComponentInChildren<TextMeshProUGUI>().color = new(0, 0, 0, 0.3f);
        }

        // The flag is cleared after queuing the two messages, so they appear only on the first
        // menu visit after the unlock.
        if (PlaySceneManager.JUST_UNLOCKED_SURVIVAL) {
            NotificationScript.Notify(new string[] {
                "REMINDER",
                "There are still some unaccquired Marks in Story Mode. Remember to get all of them!"
            }, true, 400);
            NotificationScript.Notify(new string[] {
                "CONGRATULATIONS",
                "You have finally cleared Story Mode! Survival Mode now awaits you!"
            }, true, 400);
            PlaySceneManager.JUST_UNLOCKED_SURVIVAL = false;
        }

        StartCoroutine(StartGame());
    }

    void GameSetup() {
        // Unlike the level selection scene, this always overwrites, so the menu's own notification
        // objects replace any set earlier.
        NotificationScript.notificationMenu = notificationMenu;
        NotificationScript.backToMenuNotification = backToMenuNotification;
        NotificationScript.gameOverNotification = gameOverNotification;
    }

    public void UpdateCustomTitleT(string newValue) {
        // The typed suffix follows a fixed letter, so "est" shows as "Test". Nothing is saved
        // until SaveTitle runs.
        UniversalData.T = newValue;
        T.text = "T" + UniversalData.T;
    }
    public void UpdateCustomTitleA(string newValue) {
        UniversalData.A = newValue;
        A.text = "A" + UniversalData.A;
    }
    public void UpdateCustomTitleG(string newValue) {
        UniversalData.G = newValue;
        G.text = "G" + UniversalData.G;
    }

    public void SaveTitle() {
        UniversalData.SAVE_DATA();
    }

    public void ToStoryMode() {
        // The mode is set before leaving; level selection sets Story again when a level is
        // actually picked.
        PlaySceneManager.CURRENT_GAME_MODE = GameMode.Story;
        NotificationScript.Notify(loadingStoryMode, false, 400);
        FindObjectOfType<LoadingSceneManager>().Transition("Level Selection Scene", "Fade 1");
    }

    public void ToSurvivalMode() {
        // Only an unlocked survival mode sets the mode and transitions; otherwise just the locked
        // message is shown.
        if (UniversalData.UNLOCKED_SURVIVAL) {
            PlaySceneManager.CURRENT_GAME_MODE = GameMode.Survival;
            NotificationScript.Notify(loadingSurvivalMode, false, 400);
            FindObjectOfType<LoadingSceneManager>().Transition("Play Scene", "Fade 1");
        } else {
            NotificationScript.Notify(survivalModeLocked, true, 400);
        }
    }

    public void AutoContinue() {
        // Flips the setting and refreshes the labels, which also saves.
        UniversalData.AUTO_CONTINUE = !UniversalData.AUTO_CONTINUE;
        SetSettingsText();
    }

    public void TitleSize() {
        UniversalData.Size titleSizeTemp;
        // Cycles Small, Medium, Large and back to Small; any other stored value restarts at Small.
        switch (UniversalData.TITLE_SIZE) {
            case UniversalData.Size.Small:
                titleSizeTemp = UniversalData.Size.Medium;
                break;
            case UniversalData.Size.Medium:
                titleSizeTemp = UniversalData.Size.Large;
                break;
            case UniversalData.Size.Large:
                titleSizeTemp = UniversalData.Size.Small;
                break;
            default:
                titleSizeTemp = UniversalData.Size.Small;
                break;
        }
        UniversalData.TITLE_SIZE = titleSizeTemp;
        SetSettingsText();
        // Both refreshes are needed: one updates the settings label, the other resizes and
        // repositions the title letters.
        SetTitle();
    }

    public void SetSettingsText() {
        autoContinue.text = "Auto Continue: " + (UniversalData.AUTO_CONTINUE ? "On" : "Off");
        // Unknown sizes are labelled Small, the same fallback TitleSize uses.
        titleSize.text = "Title Size: " + UniversalData.TITLE_SIZE switch {
            UniversalData.Size.Small => "Small",
            UniversalData.Size.Medium => "Medium",
            UniversalData.Size.Large => "Large",
            _ => "Small",
        };

        // Every settings change goes through this method, so this call is what persists the
        // settings.
        UniversalData.SAVE_DATA();
    }

    public void QuitGame() {
        NotificationScript.Notify(quitGame, true, 400);
    }

    private IEnumerator StartGame() {
        // Checks once per frame until a touch or key press starts the menu.
        while (true) {
            if (Input.touchCount > 0 || Input.anyKeyDown) {
                break;
            }
            yield return null;
        }

        // The intro trigger fires only after the first input.
        menuAnimator.SetTrigger("Start");
        block.SetActive(false);
    }

    private void SetTitle() {
        T.text = "T" + UniversalData.T;
        A.text = "A" + UniversalData.A;
        G.text = "G" + UniversalData.G;

        // Medium gives 200-point letters, with T placed 200 above and G 200 below y 250, at y 450
        // and y 50.
        int titleFontSize = UniversalData.TITLE_SIZE switch {
            UniversalData.Size.Small => 150,
            UniversalData.Size.Medium => 200,
            UniversalData.Size.Large => 250,
            _ => 250,
        };
        int titleGap = UniversalData.TITLE_SIZE switch {
            UniversalData.Size.Small => 150,
            UniversalData.Size.Medium => 200,
            UniversalData.Size.Large => 250,
            _ => 250,
        };
        T.fontSize = titleFontSize;
        A.fontSize = titleFontSize;
        G.fontSize = titleFontSize;
        // Only T and G are moved, so the gap grows around A, which keeps its scene position.
        T.GetComponent<RectTransform>().localPosition = new Vector3(0, 250 + titleGap, 0);
        G.GetComponent<RectTransform>().localPosition = new Vector3(0, 250 - titleGap, 0);
    }

    public void Credits() {
        NotificationScript.Notify(new string[] {
            "CREDITS",
            "Game Design: Sam Rivera",
            "Art and Effects: Sam Rivera",
            "Programming: Sam Rivera",
            "Music: No one yet. Probably will be Sam Rivera"
        }, true, 700);
    }

    /// <summary>
    /// The menu animator switches between panels by this integer.
    /// </summary>
    public void ToMenu(int index) {
        menuAnimator.SetInteger("Menu Index", index);
    }
}
