/*
 * Shows pop-up panels (a general text message, a back-to-menu prompt and a game-over summary) by
 * instantiating one of three static prefabs under the scene object named "Notification Parent" and
 * centring it there. Each static entry point calls a private Init method on the new copy. That
 * method sets the shared canBeClosed and isActive flags and starts a coroutine that grows the
 * panel's height from zero. Close shrinks the panel and destroys it, and clearing isActive also
 * ends the game-over message blink. The prefab fields must be assigned before any entry point is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class NotificationScript : MonoBehaviour
{
    /// <summary>
    /// Receives the joined lines of a general notification; unused by the other two panel kinds.
    /// </summary>
    [SerializeField] private TextMeshProUGUI text;

    /// <summary>
    /// Checked by Close; when false, Close does nothing and the panel stays open.
    /// </summary>
    private bool canBeClosed;
    /// <summary>
    /// Set true on every Init path and cleared by Close; the game-over blink loop runs until it is
    /// false.
    /// </summary>
    private bool isActive;

    public static GameObject notificationMenu;
    public static GameObject backToMenuNotification;
    public static GameObject gameOverNotification;

    [Header("Game Over Notification Only")]
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI wellDoneText;

    /// <summary>
    /// Builds a panel whose body text is the given lines and whose final height is size;
    /// canBeClosed false makes the panel ignore Close.
    /// </summary>
    public static void Notify(string[] content, bool canBeClosed = true, float size = 400f)
    {
        GameObject notification = Instantiate(notificationMenu, GameObject.Find("Notification Parent").transform);

        notification.GetComponent<RectTransform>().localPosition = Vector3.zero;

        notification.GetComponent<NotificationScript>().Init(content, canBeClosed, size);
    }

    public static void Pause()
    {
        GameObject notification = Instantiate(backToMenuNotification, GameObject.Find("Notification Parent").transform);

        notification.GetComponent<RectTransform>().localPosition = Vector3.zero;

        notification.GetComponent<NotificationScript>().InitBackToMenu();
    }

    public static void GameOver(int score)
    {
        GameObject notification = Instantiate(gameOverNotification, GameObject.Find("Notification Parent").transform);

        notification.GetComponent<RectTransform>().localPosition = Vector3.zero;

        notification.GetComponent<NotificationScript>().InitGameOver(score);
    }

    private void Init(string[] content, bool canBeClosed = true, float size = 400f)
    {
        this.canBeClosed = canBeClosed;
        isActive = true;

        // Clearing first means the loop only appends; lines are joined with newlines, so {"A","B"}
        // gives "A\nB" and an empty array leaves the text empty.
        text.text = "";

        for (var i = 0; i < content.Length; i++)
        {
            text.text += i == 0 ? content[i] : "\n" + content[i];
        }

        StartCoroutine(EntranceEffect(size));
    }

    private void InitBackToMenu()
    {
        canBeClosed = true;

        isActive = true;
        StartCoroutine(EntranceEffect());
    }

    private void InitGameOver(int score)
    {
        canBeClosed = true;

        isActive = true;
        StartCoroutine(EntranceEffect_GameOver(score));
    }

    /// <summary>
    /// Hides every child not tagged KeepForExpand, then scales sizeDelta from zero to (0, size). t
    /// rises by deltaTime×6, so the grow takes about a sixth of a second. All children, including
    /// any that started hidden, are then switched on.
    /// </summary>
    private IEnumerator EntranceEffect(float size = 400f)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        Vector2 sizeDeltaBegin = new Vector2(0f, size);

        foreach (Transform child in transform)
        {
            if (!child.CompareTag("KeepForExpand"))
            {
                child.gameObject.SetActive(false);
            }
        }

        float t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime * 6f;

            // Clamping makes the last frame land exactly on the full height instead of
            // overshooting it.
            if (t > 1f)
            {
                t = 1f;
            }

            rectTransform.sizeDelta = sizeDeltaBegin * t;

            yield return null;
        }

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same grow as EntranceEffect with a fixed height of 800, then reveals only the title and
    /// score and picks a closing message.
    /// </summary>
    private IEnumerator EntranceEffect_GameOver(int score)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        Vector2 sizeDeltaBegin = new Vector2(0f, 800f);

        foreach (Transform child in transform)
        {
            if (!child.CompareTag("KeepForExpand"))
            {
                child.gameObject.SetActive(false);
            }
        }

        float t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime * 6f;

            if (t > 1f)
            {
                t = 1f;
            }

            rectTransform.sizeDelta = sizeDeltaBegin * t;

            yield return null;
        }

        titleText.gameObject.SetActive(true);
        scoreText.gameObject.SetActive(true);

        // The shown high score is the larger of this score and the stored best, computed before
        // GameOver saves it.
        scoreText.text = "Score: " + score + "\nHigh Score: " + Mathf.Max(score, UniversalData.HIGHEST_SURVIVAL_LEVEL);


        // Cases are checked against the best before it is updated; with a stored best of 10,
        // scores up to 7 give "WELL DONE", 8–9 "SO CLOSE", 11–50 "NEW HIGH SCORE", and above 50
        // the title changes as well.
        switch (score)
        {
            case var expr when expr <= UniversalData.HIGHEST_SURVIVAL_LEVEL - 3 && expr <= 50:
                StartCoroutine(GameOver("WELL DONE", score));
                break;
            case var expr when expr > UniversalData.HIGHEST_SURVIVAL_LEVEL - 3 && expr <= UniversalData.HIGHEST_SURVIVAL_LEVEL - 1 && expr <= 50:
                StartCoroutine(GameOver("SO CLOSE", score));
                break;
            case var expr when expr > UniversalData.HIGHEST_SURVIVAL_LEVEL && expr <= 50:
                StartCoroutine(GameOver("NEW HIGH SCORE", score));
                break;
            case var expr when expr > 50:
                titleText.text = "ACCESS DENIED";
                StartCoroutine(GameOver("Please don't try to go deeper again...", score));
                break;
        }
    }

    /// <summary>
    /// Saves the new best at once, waits one second, then toggles the message on and off every 0.3
    /// s until Close clears isActive, and hides it at the end.
    /// </summary>
    private IEnumerator GameOver(string message, int score)
    {
        UniversalData.HIGHEST_SURVIVAL_LEVEL = Mathf.Max(score, UniversalData.HIGHEST_SURVIVAL_LEVEL);

        yield return new WaitForSeconds(1.0f);

        wellDoneText.gameObject.SetActive(true);
        wellDoneText.text = message;

        bool active = true; 

        while (isActive)
        {
            wellDoneText.gameObject.SetActive(active);
            active = !active;
            yield return new WaitForSeconds(0.3f);
        }

        wellDoneText.gameObject.SetActive(false);
    }
    /// <summary>
    /// Mirrors the entrance effect in reverse, from height 500 down to zero, then destroys the
    /// panel.
    /// </summary>
    private IEnumerator ExitEffect()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        Vector2 sizeDeltaBegin = new Vector2(0f, 500f);

        foreach (Transform child in transform)
        {
            if (!child.CompareTag("KeepForExpand"))
            {
                child.gameObject.SetActive(false);
            }
        }

        float t = 1f;

        while (t > 0f)
        {
            t -= Time.deltaTime * 6f;

            if (t < 0f)
            {
                t = 0f;
            }

            rectTransform.sizeDelta = sizeDeltaBegin * t;

            yield return null;
        }

        Destroy(gameObject);
    }

    public void Close()
    {
        if (canBeClosed)
        {
            isActive = false;
            StartCoroutine(ExitEffect());
        }
    }

    public void BackToMenu()
    {
        FindObjectOfType<LoadingSceneManager>().Transition("Main Menu Scene", "Fade 1");
    }
}
