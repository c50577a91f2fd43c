/*
 * Builds the story level list and sends the chosen level to the play scene. Start loads saved
 * data, then a coroutine adds one button per unlocked level, 0.2 seconds apart, each with a random
 * horizontal offset. It also hands its notification objects to NotificationScript where those
 * statics are still null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectionSceneManager : MonoBehaviour
{
    [SerializeField] private GameObject levelButton;
    [SerializeField] private Transform levelButtonParent;
    [SerializeField] private LevelInfo[] levels;

    [SerializeField] private GameObject notificationMenu;
    [SerializeField] private GameObject backToMenuNotification;
    [SerializeField] private GameObject gameOverNotification;

    void Start() {
        UniversalData.LOAD_DATA();
        StartCoroutine(LoadButtons());

        // Only empty slots are filled, so objects already set by another scene are kept.
        if (NotificationScript.notificationMenu == null) {
            NotificationScript.notificationMenu = notificationMenu;
        }
        if (NotificationScript.backToMenuNotification == null) {
            NotificationScript.backToMenuNotification = backToMenuNotification;
        }
        if (NotificationScript.gameOverNotification == null) {
            NotificationScript.gameOverNotification = gameOverNotification;
        }
    }

    public void LoadPlayScene(LevelInfo level) {
        // These statics tell the play scene which level and mode to start.
        PlaySceneManager.LOADING_LEVEL = level.level;
        PlaySceneManager.CURRENT_GAME_MODE = GameMode.Story;
        FindObjectOfType<LoadingSceneManager>().Transition("Play Scene", "Fade 1");
    }

    private IEnumerator LoadButtons() {
        // HIGHEST_STORY_LEVEL 4 gives buttons for levels[0] to levels[4]; if the levels array
        // holds only 3, it stops after three.
        for (int i = 0; i < UniversalData.HIGHEST_STORY_LEVEL + 1; i++) {
            if (i >= levels.Length) {
                yield break;
            }
            // The offset is between -1.5 and 1.5 world units along x from the parent's position.
            GameObject l = Instantiate(levelButton, (Vector3)(Random.Range(-1.5f, 1.5f) * Vector2.right) + levelButtonParent.position, Quaternion.identity, levelButtonParent);
            l.GetComponent<LevelButtonScript>().Init(levels[i]);
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void Pause() {
        NotificationScript.Pause();
    }

    public void Hint() {
        NotificationScript.Notify(new string[] {
            "HOW TO PLAY",
            "Tap once to choose a level, tap again to play it.",
            "Easy, right?"
        }, true, 400);
    }
}
