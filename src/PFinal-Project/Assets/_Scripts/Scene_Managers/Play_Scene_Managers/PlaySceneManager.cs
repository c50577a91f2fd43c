/*
 * Runs the puzzle scene for two modes: Story plays authored levels one by one and awards bronze,
 * silver or gold by how few moves the player used, and Survival plays up to sixty generated levels
 * against a move budget and a health count. In every move the player picks two buttons with
 * different numbers, and both take the rounded-up average of the two. The goal is to make all the
 * numbers equal. Start picks the mode and starts a board coroutine, which rebuilds the buttons and
 * routes taps through AddIndex, MakeMove and CheckVictory. For Survival, a worker thread fills a
 * concurrent queue with levels while a coroutine takes them one at a time, waiting on shared flags
 * that mark each stage as done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

using TMPro;

public class PlaySceneManager : MonoBehaviour
{
    /// <summary>
    /// Story level to open, starting at 1. Levels are read as levels[level - 1] but progress as
    /// LEVEL_PROGRESSES[level].
    /// </summary>
    public static int LOADING_LEVEL = 1;
    /// <summary>
    /// Set when finishing level 50 first unlocks Survival, so that ContinueNextLevel goes back to
    /// the main menu instead of asking for the next level.
    /// </summary>
    public static bool JUST_UNLOCKED_SURVIVAL = false;
    /// <summary>
    /// Read by Start, TextGeneration, Replay, MakeMove and CheckVictory to choose between the Story
    /// and Survival behaviour.
    /// </summary>
    public static GameMode CURRENT_GAME_MODE;

    [SerializeField] private PlaySceneBackgroundManager playSceneBackgroundManager;
    [SerializeField] private Animator transition;

    /// <summary>
    /// Layout anchors grouped by board size: entry n holds the child transforms for a board of n +
    /// 2 numbers, one button per child.
    /// </summary>
    [SerializeField] private List<Transform> positions;
    [SerializeField] private List<LevelInfo> levels;
    [SerializeField] private GameObject numberButton;

    [SerializeField] private TextMeshProUGUI healthCountDisplay;
    [SerializeField] private TextMeshProUGUI moveCountDisplay;
    [SerializeField] private TextMeshProUGUI tutorial;

    [SerializeField] private GameObject restartButton;
    [SerializeField] private List<Sprite> restartButtonSprites;
    [SerializeField] private GameObject hintButton;
    [SerializeField] private GameObject continueHintButton;
    [SerializeField] private GameObject continueNextLevelButton;

    [SerializeField] private GameObject healthBar;
    [SerializeField] private GameObject healthBarCharge;
    [SerializeField] private List<Sprite> healthBarSprites;

    [SerializeField] private Image raycastBlocker;

    [Header("Speeches")]
    [SerializeField] private List<Speeches> storyModeSpeeches;
    /// <summary>
    /// Text shown in the tutorial label when the level being built matches level. Only the first
    /// matching entry in the list is used.
    /// </summary>
    [System.Serializable] public class Speeches
    {
        public int level;
        public string text;
    }
    [SerializeField] private List<Speeches> survivalModeSpeeches;
    
    [SerializeField] private GameObject notificationMenu;
    [SerializeField] private GameObject backToMenuNotification;
    [SerializeField] private GameObject gameOverNotification;

    [Header("SURVIVAL MODE EFFECTS")]
    [SerializeField] private Volume sceneVolume;
    /// <summary>
    /// Post-processing profile and glitch effect pairs for the last survival levels, used in rising
    /// strength as the level number goes up.
    /// </summary>
    [SerializeField] private VolumeProfile glitchProfileLow;
    [SerializeField] private GlitchEffectInfo glitchEffectLow;
    [SerializeField] private VolumeProfile glitchProfileMedium;
    [SerializeField] private GlitchEffectInfo glitchEffectMedium;
    [SerializeField] private VolumeProfile glitchProfileHigh;
    [SerializeField] private GlitchEffectInfo glitchEffectHigh;

    [Header("DEBUG")]
    public bool DEBUG_MODE = false;
    /// <summary>
    /// With DEBUG_MODE on, this mode and startAtLevel replace the static mode and the normal first
    /// level.
    /// </summary>
    public GameMode gameMode;
    public int startAtLevel;

    private LevelInfo currentPlayingLevel;

    /// <summary>
    /// Buttons of the current board in layout order. The indices in a hint string refer to
    /// positions in this list.
    /// </summary>
    private List<NumberButtonScript> allButtons = new();

    private SurvivalLevelInfo currentPlayingSurvivalLevel;
    /// <summary>
    /// Filled by the worker thread in PreGeneratingSurvivalLevels and emptied on the main thread by
    /// LoadGame_Survival. The concurrent queue lets both threads use it without a lock.
    /// </summary>
    private ConcurrentQueue<SurvivalLevelInfo> generatedLevels = new();
    private int currentLevel;
    private int currentSurvivalLevel;

    /// <summary>
    /// Health bar progress from 0 to 7. Reaching the end heals one point and wraps the value
    /// around.
    /// </summary>
    private int healthCharge;
    private int healthCount;
    /// <summary>
    /// In Story this counts up the moves made. In Survival it counts down the moves left and also
    /// feeds the health bar.
    /// </summary>
    private int moveCount;

    /// <summary>
    /// Up to two selected buttons. A move fires once both are set and hold different numbers.
    /// </summary>
    private NumberButtonScript index_1;
    private NumberButtonScript index_2;

    /// <summary>
    /// startHint is on while a hint replay runs. continueHint and stopHint are set by the UI
    /// buttons to move the replay forward or end it.
    /// </summary>
    private bool startHint;
    private bool continueHint;
    private bool stopHint;

    /// <summary>
    /// Set by the continue button to release LevelCleared when auto-continue is off.
    /// </summary>
    private bool canContinue;

    /// <summary>
    /// Keeps the fade transition from firing for the first board after the scene loads.
    /// </summary>
    private bool justLoadedScene;

    // SURVIVAL MODE
    private int combo;

    private System.Random rand;
    /// <summary>
    /// Handshake flags for LoadGame_Survival: CheckVictory sets the first when a level is solved,
    /// and HealthBar sets the second when its animation ends.
    /// </summary>
    private bool survivalLevelCompleted = false;

    // Continue the Health bar coroutine
    private bool completeLoop = false;

    // Start is called before the first frame update
    void Start()
    {
        // Saved data has to load before the switch below reads the support tokens and before any
        // level progress is read.
        UniversalData.LOAD_DATA();

        // The static notification references are filled only when empty, so any value already set
        // is kept.
        if (NotificationScript.notificationMenu == null)
            NotificationScript.notificationMenu = notificationMenu;
        if (NotificationScript.backToMenuNotification == null)
            NotificationScript.backToMenuNotification = backToMenuNotification;
        if (NotificationScript.gameOverNotification == null)
            NotificationScript.gameOverNotification = gameOverNotification;

        justLoadedScene = true;

        rand = new System.Random();

        if (DEBUG_MODE)
            CURRENT_GAME_MODE = gameMode;

        switch (CURRENT_GAME_MODE)
        {
            case GameMode.Story:
                {
                    // Story starts at the requested level and builds it from levels[currentLevel -
                    // 1]. The restart button shows no counter, and the hint button shows the
                    // tokens left.
                    currentLevel = DEBUG_MODE ? startAtLevel : LOADING_LEVEL;
                    restartButton.GetComponent<Image>().sprite = restartButtonSprites[0];
                    restartButton.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                    hintButton.SetActive(true);
                    hintButton.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                    hintButton.GetComponentInChildren<TextMeshProUGUI>().text = UniversalData.SUPPORT_TOKENS.ToString();
                    healthBar.SetActive(false);
                    healthCountDisplay.gameObject.SetActive(false);
                    continueNextLevelButton.SetActive(false);
                    StartCoroutine(GenerateGame_Story(levels[currentLevel - 1]));
                    break;
                }
            case GameMode.Survival:
                {
                    // In Survival the restart button shows the token count, because restarting
                    // there costs a token or a point of health. Hints are hidden in this mode.
                    restartButton.GetComponent<Image>().sprite = restartButtonSprites[1];
                    restartButton.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                    restartButton.GetComponentInChildren<TextMeshProUGUI>().text = UniversalData.SUPPORT_TOKENS.ToString();
                    healthBar.SetActive(true);
                    healthBarCharge.GetComponent<Image>().sprite = healthBarSprites[0];
                    healthCountDisplay.gameObject.SetActive(true);
                    hintButton.SetActive(false);
                    continueNextLevelButton.SetActive(false);
                    StartCoroutine(LoadGame_Survival());
                    break;
                }
            default:
                {
                    Debug.LogError("Unimplemented");
                    break;
                }
        }
        // Background text starts after one second and then refreshes every 0.2 seconds, so it
        // follows the current level, combo and health.
        InvokeRepeating(nameof(SpawnBackgroundText), 1, 0.2f);
    }

    void SpawnBackgroundText() => playSceneBackgroundManager.SpawnText(TextGeneration());

    /// <summary>
    /// Builds the phrases for the scrolling background. In Story these are the level number and the
    /// move ranges for medals not yet earned. In Survival they are the level, combo and low-health
    /// warning, and after level 50 a set of fixed glitch phrases.
    /// </summary>
    List<string> TextGeneration()
    {
        List<string> textList = new();
        switch (CURRENT_GAME_MODE)
        {
            case GameMode.Story:
                if (!startHint)
                {
                    textList.Add("Level " + currentLevel.ToString());
                    // The gold range runs from goldStepMin to silverStepMin - 1. With gold 3 and
                    // silver 5 this shows "Gold: 3-4". With gold 4 and silver 5 it collapses to
                    // "Gold: 4".
                    if (UniversalData.LEVEL_PROGRESSES[currentLevel].gold == false)
                        textList.Add(
                        currentPlayingLevel.goldStepMin >= currentPlayingLevel.silverStepMin-1 ?
                        "Gold: " + currentPlayingLevel.goldStepMin.ToString()
                        : "Gold: " + currentPlayingLevel.goldStepMin.ToString() + "-" + (currentPlayingLevel.silverStepMin-1).ToString());

                    if (UniversalData.LEVEL_PROGRESSES[currentLevel].silver == false)
                        textList.Add(
                        currentPlayingLevel.silverStepMin >= currentPlayingLevel.bronzeStepMin-1 ?
                        "Silver: " + currentPlayingLevel.silverStepMin.ToString()
                        : "Silver: " + currentPlayingLevel.silverStepMin.ToString() + "-" + (currentPlayingLevel.bronzeStepMin-1).ToString());

                    if (UniversalData.LEVEL_PROGRESSES[currentLevel].bronze == false)
                        textList.Add(
                        currentPlayingLevel.bronzeStepMin >= currentPlayingLevel.bronzeStepMax ?
                        "Bronze: " + currentPlayingLevel.bronzeStepMin.ToString()
                        : "Bronze: " + currentPlayingLevel.bronzeStepMin.ToString() + "-" + currentPlayingLevel.bronzeStepMax.ToString());

                    if (UniversalData.LEVEL_PROGRESSES[currentLevel].gold == true && UniversalData.LEVEL_PROGRESSES[currentLevel].silver == true && UniversalData.LEVEL_PROGRESSES[currentLevel].bronze == true)
                        textList.Add("FULL CLEARED");
                }
                else if (startHint)
                {
                    textList.Add("Level " + currentLevel.ToString());
                    textList.Add("Hint Activated");
                }
                break;
            case GameMode.Survival:
                {
                    if (currentSurvivalLevel <= 50)
                    {
                        textList.Add("Level " + currentSurvivalLevel.ToString());
                        if (combo >= 3)
                            textList.Add("Combo " + combo.ToString());
                        if (healthCount == 1)
                            textList.Add("WARNING");
                    }
                    else if (currentSurvivalLevel > 50 && currentSurvivalLevel <= 60)
                    {
                        textList.Add("APPROACHING CORE DATA");
                        textList.Add("ERR0R");
                        textList.Add("01010100 01000001 01000111");
                        textList.Add("!!!!!!1!!!!!!!1!!");
                        textList.Add("OUT OF BOUND");
                        
                        if (healthCount == 1)
                            textList.Add("WARNING");
                    }
                }
                break;
        }
        // An empty string is added so the list handed to SpawnText is never empty, for example in
        // Story while no hint is active and all medals are already won.
        if (textList.Count == 0)
            textList.Add("");

        return textList;
    }

    /// <summary>
    /// Restarts the current board. In Story this is free. In Survival a button press with a token
    /// left spends the token, while any other restart costs one health point and does nothing more
    /// once health reaches zero.
    /// </summary>
    public void Replay(bool fromButton = false)
    {
        switch (CURRENT_GAME_MODE)
        {
            case GameMode.Story:
                {
                    StopCoroutine(GenerateGame_Story(currentPlayingLevel));
                    StartCoroutine(GenerateGame_Story(currentPlayingLevel));
                    break;
                }
            case GameMode.Survival:
                {
                    // The token is decremented and shown in one step, so the label always matches
                    // the stored count.
                    if (fromButton && UniversalData.SUPPORT_TOKENS > 0)
                        restartButton.GetComponentInChildren<TextMeshProUGUI>().text = (--UniversalData.SUPPORT_TOKENS).ToString();
                    else
                    {
                        Damage();
                        // Damage has already started GameOver by this point, so no new board is
                        // built.
                        if (healthCount <= 0)
                            break;
                    }

                    StopCoroutine(GenerateGame_Survival());
                    StartCoroutine(GenerateGame_Survival());
                    break;
                }
        }
    }

    /// <summary>
    /// Replaces the board with a Story level. Input is blocked, the old board fades for half a
    /// second, the old buttons are destroyed and new ones are made from level.numbers, and input is
    /// unblocked half a second later.
    /// </summary>
    IEnumerator GenerateGame_Story(LevelInfo level)
    {
        // Both the height scale and the current level are set before the first yield, so Replay,
        // Hint and TextGeneration see the new level at once.
        NumberButtonScript.HEIGHT_SCALE = level.heightScale;
        currentPlayingLevel = level;

        if (!justLoadedScene)
            transition.SetTrigger("Fade 2");
        justLoadedScene = false;

        raycastBlocker.raycastTarget = true;
        continueNextLevelButton.SetActive(false);
        // Any hint replay still showing its continue button is cleared from the screen before the
        // board changes.
        continueHintButton.GetComponent<Animator>().Play("ContinueHint_StopHint");
        yield return new WaitForSeconds(.5f);

        foreach (NumberButtonScript button in allButtons)
            Destroy(button.gameObject);
        allButtons.Clear();

        moveCount = 0;
        moveCountDisplay.text = "Move: " + moveCount.ToString();
        tutorial.text = "";
        foreach (Speeches speech in storyModeSpeeches)
        {
            if (speech.level == level.level)
            {
                tutorial.text = speech.text;
                break;
            }
        }

        int index = 0;
        // A level with 4 numbers uses positions[2]. Each child gets level.numbers at the same
        // index, so the child count has to match the length of the array.
        foreach (Transform t in positions[level.numbers.Length - 2])
        {
            GameObject button = Instantiate(numberButton, t.position, Quaternion.identity, t);
            button.GetComponent<NumberButtonScript>().Init(level.numbers[index]);
            allButtons.Add(button.GetComponent<NumberButtonScript>());
            index++;
        }
        yield return new WaitForSeconds(.5f);
        raycastBlocker.raycastTarget = false;
    }

    /// <summary>
    /// The Survival version of the board build. It uses the level LoadGame_Survival last took from
    /// the queue and sets a move budget instead of a move counter.
    /// </summary>
    IEnumerator GenerateGame_Survival()
    {
        NumberButtonScript.HEIGHT_SCALE = currentPlayingSurvivalLevel.maxHeight;

        if (!justLoadedScene)
            transition.SetTrigger("Fade 2");
        justLoadedScene = false;

        raycastBlocker.raycastTarget = true;
        continueNextLevelButton.SetActive(false);
        yield return new WaitForSeconds(.5f);

        foreach (NumberButtonScript button in allButtons)
            Destroy(button.gameObject);
        allButtons.Clear();

        // The budget is the level's depth plus one move for each ten levels past the first ten.
        // For example, level 25 with depth 4 gets 4 + 2 = 6 moves, and any level above 40 gets
        // depth + 4.
        moveCount = currentSurvivalLevel <= 10 ? currentPlayingSurvivalLevel.depth :
                    currentSurvivalLevel <= 20 ? currentPlayingSurvivalLevel.depth + 1 :
                    currentSurvivalLevel <= 30 ? currentPlayingSurvivalLevel.depth + 2 :
                    currentSurvivalLevel <= 40 ? currentPlayingSurvivalLevel.depth + 3 : currentPlayingSurvivalLevel.depth + 4;

        moveCountDisplay.text = "Move Left: " + moveCount.ToString();
        tutorial.text = "";
        foreach (Speeches speech in survivalModeSpeeches)
        {
            if (speech.level == currentSurvivalLevel)
            {
                tutorial.text = speech.text;
                break;
            }
        }
        
        int index = 0;
        foreach (Transform t in positions[currentPlayingSurvivalLevel.array.Length - 2])
        {
            GameObject button = Instantiate(numberButton, t.position, Quaternion.identity, t);
            button.GetComponent<NumberButtonScript>().Init(currentPlayingSurvivalLevel.array[index]);
            allButtons.Add(button.GetComponent<NumberButtonScript>());
            index++;
        }
        yield return new WaitForSeconds(.5f);
        raycastBlocker.raycastTarget = false;
    }

    /// <summary>
    /// Clears the board after the last survival level. The background text stops and the move label
    /// is left at zero.
    /// </summary>
    IEnumerator GenerateEmpty()
    {
        transition.SetTrigger("Fade 2");
        CancelInvoke(nameof(SpawnBackgroundText));
        raycastBlocker.raycastTarget = true;
        continueNextLevelButton.SetActive(false);
        yield return new WaitForSeconds(.5f);

        foreach (NumberButtonScript button in allButtons)
            Destroy(button.gameObject);
        allButtons.Clear();

        moveCountDisplay.text = "Move Left: 0";
        tutorial.text = "";

        yield return new WaitForSeconds(.5f);
        raycastBlocker.raycastTarget = false;
    }

    /// <summary>
    /// Drives a Survival run. Health starts at 3, generation runs on a worker thread, and each
    /// level goes through a fixed cycle: set the visuals, wait for the queue, build the board, wait
    /// for a win, then play the health bar animation before the next level.
    /// </summary>
    IEnumerator LoadGame_Survival()
    {
        // Level generation is set up here, then PreGeneratingSurvivalLevels runs on the thread
        // pool. It uses the same start index and the same upper limit of 60 as this loop, so each
        // loop step has exactly one queued level.
        TAG_LEVEL_GENERATOR.INIT_GENERATED_LIST(true);
        Task.Run(() => PreGeneratingSurvivalLevels());

        healthCountDisplay.text = "Health: " + (healthCount = 3).ToString();
        var index = DEBUG_MODE ? startAtLevel : 1;
        for (int i = index; i <= 60; i++)
        {
            // Both flags are cleared at the start of each level so the waits below can only end on
            // events from this level.
            survivalLevelCompleted = false;
            completeLoop = false;

            currentSurvivalLevel = i;

            // Up to level 50 the screen has no glitch profile. From 51 the glitch profile and
            // effect get stronger in steps.
            if (i < 51)
                sceneVolume.profile = null;
            else if (i >= 51 && i < 56)
            {
                sceneVolume.profile = glitchProfileLow;
                FindObjectOfType<ForegroundManager>().Glitch(glitchEffectLow);
                
                if (i == 51)
                    StartCoroutine(GlitchingTextEffect());
            }
            else if (i >= 56 && i < 58)
            {
                sceneVolume.profile = glitchProfileMedium;
                FindObjectOfType<ForegroundManager>().Glitch(glitchEffectMedium);

                if (i == 55)
                    StartCoroutine(GlitchingTextEffect());
            }
            else if (i > 58 && i <= 60)
            {
                sceneVolume.profile = glitchProfileHigh;
                FindObjectOfType<ForegroundManager>().Glitch(glitchEffectHigh);

                if (i == 58)
                    StartCoroutine(GlitchingTextEffect());
            }

            Debug.Log("LOADING NEXT LEVEL");
            // Waits one frame at a time until the worker thread has queued the next level.
            while (!generatedLevels.TryDequeue(out currentPlayingSurvivalLevel))
                yield return null;
            StartCoroutine(GenerateGame_Survival());

            // CheckVictory sets this flag once all the buttons hold the same number.
            while (!survivalLevelCompleted)
                yield return null;

            StartCoroutine(LevelClearedSurvival());
            while (!completeLoop)
                yield return null;

            // Clearing level 60 marks the core as reached in saved data and replaces the board
            // with an empty one.
            if (currentSurvivalLevel == 60)
            {
                UniversalData.ACCESSED_CORE = true;
                FindObjectOfType<ForegroundManager>().Glitch_Break();
                StartCoroutine(GenerateEmpty());
            }
        }
    }

    /// <summary>
    /// Adds the moves left, plus 1 once combo is 3 or more, to the health charge and wraps it below
    /// 8. It then steps the bar one frame every half second. For example, charge 6 with 3 moves
    /// left and combo 3 gives 6 + 3 + 1 = 10, which wraps to 2. The bar then runs 6 → 7, reaches
    /// the full sprite and heals, and goes on through 0 → 1 → 2.
    /// </summary>
    IEnumerator HealthBar()
    {
        var shownCharge = healthCharge;
        healthCharge += moveCount;
        healthCharge += combo < 3 ? 0 : 1;

        if (healthCharge >= 8)
            healthCharge -= 8;

        // Only one banner is shown: the combo message the first time combo reaches 3, or otherwise
        // a golf score name for 1 to 4 moves left.
        if (combo == 3)
        {
            ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Combo Activated");
            yield return new WaitForSeconds(.5f);
        }
        else if (moveCount == 1)
        {
            ParDisplayScript.Display(ParDisplayScript.Width.Thin, "Birdie");
            yield return new WaitForSeconds(.5f);
        }
        else if (moveCount == 2)
        {
            ParDisplayScript.Display(ParDisplayScript.Width.Thin, "Eagle");
            yield return new WaitForSeconds(.5f);
        }
        else if (moveCount == 3)
        {
            ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Albatross");
            yield return new WaitForSeconds(.5f);
        }
        else if (moveCount == 4)
        {
            ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Condor");
            yield return new WaitForSeconds(.5f);
        }

        while (shownCharge != healthCharge)
        {
            // At 7 the bar shows the full sprite, restores a health point and starts again from 0.
            // This step does not count toward the move label.
            if (shownCharge == 7)
            {
                healthBarCharge.GetComponent<Image>().sprite = healthBarSprites[8];
                yield return new WaitForSeconds(.5f);
                shownCharge = 0;
                Heal();
                healthBarCharge.GetComponent<Image>().sprite = healthBarSprites[0];
                yield return new WaitForSeconds(.5f);
            }
            else
            {
                shownCharge++;
                // Each step forward takes one move off the label and never goes below zero, so the
                // moves left look as if they drain into the bar.
                moveCountDisplay.text = "Move Left: " + ((moveCount <= 0) ? 0 : --moveCount).ToString();
                healthBarCharge.GetComponent<Image>().sprite = healthBarSprites[shownCharge];
                yield return new WaitForSeconds(.5f);
            }
        }
        // Lets LoadGame_Survival go on to the next level.
        completeLoop = true;
    }

    /// <summary>
    /// Runs on a worker thread and fills the queue in level order. Board length, minimum depth and
    /// maximum height come from the level number. Level 25, for example, gives length 5, depth 4
    /// and height 15.
    /// </summary>
    void PreGeneratingSurvivalLevels()
    {
        var index = DEBUG_MODE ? startAtLevel : 1;
        for (int i = index; i <= 60; i++)
        {
            var length =
                i is > 0 and <= 10 ? 3 :
                i is > 10 and <= 20 ? 4 :
                i is > 20 and <= 30 ? 5 :
                i is > 30 and <= 40 ? 6 :
                i is > 40 and <= 45 ? 7 :
                i is > 45 and <= 50 ? 8 :
                i is > 50 and <= 60 ? rand.Next(3, 8) : 3;

            var minDepth =
                i is > 0 and <= 4 ? 1 :
                i is > 4 and <= 7 ? 2 :
                i is > 7 and <= 10 ? 3 :
                i is > 10 and <= 14 ? 2 :
                i is > 14 and <= 17 ? 3 :
                i is > 17 and <= 20 ? 4 :
                i is > 20 and <= 23 ? 3 :
                i is > 23 and <= 26 ? 4 :
                i is > 26 and <= 28 ? 5 :
                i is > 28 and <= 30 ? 6 :
                i is > 30 and <= 33 ? 4 :
                i is > 33 and <= 36 ? 5 :
                i is > 36 and <= 38 ? 6 :
                i is > 38 and <= 40 ? 7 :
                i is > 40 and <= 43 ? 5 :
                i is > 43 and <= 46 ? 6 :
                i is > 46 and <= 48 ? 7 :
                i is > 48 and <= 50 ? 8 :
                i is > 50 and <= 60 ? 0 : 0;
            
            // Maximum height is copied into the level, and GenerateGame_Survival uses it as the
            // button height scale.
            var maxHeight =
                i is > 0 and <= 10 ? 10 :
                i is > 10 and <= 35 ? 15 :
                i is > 35 and <= 50 ? 20 :
                i is > 50 and <= 60 ? 30 : 10;

            generatedLevels.Enqueue(TAG_LEVEL_GENERATOR.GENERATE_LEVEL(length, minDepth, maxHeight));
            Debug.Log("Generated Level " + i);
        }
    }

    /// <summary>
    /// Spends one support token to replay a Story solution. It does nothing outside Story, while a
    /// hint is running or when no tokens are left. If bronze is already earned it plays
    /// bronzeHints. Otherwise it plays silverHints when silver is earned, and goldHints when
    /// neither is.
    /// </summary>
    public void Hint()
    {
        if (CURRENT_GAME_MODE == GameMode.Story && !startHint && UniversalData.SUPPORT_TOKENS > 0)
        {
            StartCoroutine(ReplayHint(
                UniversalData.LEVEL_PROGRESSES[currentLevel].bronze ? currentPlayingLevel.bronzeHints :
                UniversalData.LEVEL_PROGRESSES[currentLevel].silver ? currentPlayingLevel.silverHints : currentPlayingLevel.goldHints));
            
            hintButton.GetComponentInChildren<TextMeshProUGUI>().text = (--UniversalData.SUPPORT_TOKENS).ToString();
        }
    }

    public void Pause() => NotificationScript.Pause();

    public void ContinueHint() => continueHint = true;
    /// <summary>
    /// Once Survival has just been unlocked, the continue button returns to the main menu instead
    /// of moving on to the next level.
    /// </summary>
    public void ContinueNextLevel()
    {
        if (JUST_UNLOCKED_SURVIVAL)
        {
            FindObjectOfType<LoadingSceneManager>().Transition("Main Menu Scene", "Fade 1");
            return;
        }

        canContinue = true;
    }

    public void StopHint() => stopHint = true;

    /// <summary>
    /// Restarts the level and plays the hint moves one pair at a time through AddIndex, as if the
    /// player tapped them. After each pair it waits for the continue button, and the stop button
    /// ends the replay at once.
    /// </summary>
    IEnumerator ReplayHint(string hints)
    {
        startHint = true;
        stopHint = false;

        Replay();
        // Any selection from before the replay is dropped so the first pair in the hint starts
        // clean.
        index_1 = null; index_2 = null;
        yield return new WaitForSeconds(.5f);

        continueHintButton.GetComponent<Animator>().Play("ContinueHint_StartHint");
        // The hint text is a list of index pairs. For "(0, 1), (2, 3)", removing the first and
        // last characters gives "0, 1), (2, 3", and splitting on "), (" gives "0, 1" and "2, 3".
        string[] allMoves = hints.Substring(1, hints.Length-2).Split("), (");
        foreach (string hintBlock in allMoves)
        {
            string[] moves = hintBlock.Split(", ");
            
            // The second pick comes half a second after the first, so the player can watch the
            // move being made.
            AddIndex(allButtons[int.Parse(moves[0])]);
            yield return new WaitForSeconds(.5f);
            AddIndex(allButtons[int.Parse(moves[1])]);

            continueHint = false;
            while (!continueHint)
            {
                if (stopHint)
                {
                    continueHintButton.GetComponent<Animator>().Play("ContinueHint_StopHint");
                    startHint = false;
                    yield break;
                }
                yield return null;
            }
        }
        startHint = false;
    }

    /// <summary>
    /// Handles a button tap. Tapping a selected button clears it, and tapping an unselected one
    /// fills the first free slot. A third tap while both slots are full is ignored.
    /// </summary>
    public void AddIndex(NumberButtonScript numberButtonScript)
    {
        if (index_1 == numberButtonScript)
        {
            numberButtonScript.isChosen = false;
            index_1 = null;
        }
        else if (index_2 == numberButtonScript)
        {
            numberButtonScript.isChosen = false;
            index_2 = null;
        }
        else if (index_1 == null)
        {
            numberButtonScript.isChosen = true;
            index_1 = numberButtonScript;
        }
        else if (index_2 == null)
        {
            numberButtonScript.isChosen = true;
            index_2 = numberButtonScript;
        }

        // Two buttons with the same number can't make a move, so both are released and nothing is
        // counted.
        if (index_1 != null && index_2 != null)
        {
            if (index_1.number != index_2.number)
            {
                MakeMove();
            }
            else
            {
                index_1.isChosen = false;
                index_2.isChosen = false;
                index_1 = null;
                index_2 = null;
            }
        }
    }

    /// <summary>
    /// Sets both selected buttons to the rounded-up average of their numbers. For 3 and 6 that is
    /// ceil(4.5) = 5. It then clears the selection and counts the move.
    /// </summary>
    void MakeMove()
    {
        int newNum = Mathf.CeilToInt((index_1.number + index_2.number) / 2f);

        index_1.number = newNum;
        index_2.number = newNum;
        index_1.isChosen = false;
        index_2.isChosen = false;
        index_1 = null;
        index_2 = null;

        switch (CURRENT_GAME_MODE)
        {
            case GameMode.Story:
                {
                    moveCount++;
                    moveCountDisplay.text = "Move: " + moveCount.ToString();
                    CheckVictory();
                    break;
                }
            case GameMode.Survival:
                {
                    moveCount--;
                    moveCountDisplay.text = "Move Left: " + moveCount.ToString();

                    // In Survival, using up the budget without a win goes through Replay as if the
                    // restart button had not been pressed, which costs a point of health.
                    if (!CheckVictory())
                        if (moveCount == 0)
                            Replay();
                    break;

                }
        }
        
    }

    /// <summary>
    /// Takes one health point, clears the combo and flashes the frame red. GameOver starts as soon
    /// as health reaches zero.
    /// </summary>
    void Damage()
    {
        combo = 0;
        healthCountDisplay.text = "Health: " + (--healthCount).ToString();
        GlowingFrameScript.Glow(GlowingFrameScript.GlowColor.Red);
        if (healthCount <= 0)
            StartCoroutine(GameOver());
    }

    /// <summary>
    /// Saves progress, darkens the screen and shows the game over message with the level reached.
    /// It then waits for a touch or key press and loads the main menu.
    /// </summary>
    IEnumerator GameOver()
    {
        UniversalData.SAVE_DATA();
        raycastBlocker.GetComponent<Animator>().Play("RaycastBlocker_Darken");
        yield return new WaitForSeconds(2);

        NotificationScript.GameOver(currentSurvivalLevel);

        yield return new WaitForSeconds(.5f);
        while (true)
        {
            if (Input.touchCount > 0 || Input.anyKeyDown)
                break;
            yield return null;
        }

        FindObjectOfType<LoadingSceneManager>().Transition("Main Menu Scene", "Fade 1");
    }

    void Heal()
    {
        healthCountDisplay.text = "Health: " + (++healthCount).ToString();
        GlowingFrameScript.Glow(GlowingFrameScript.GlowColor.Green);
    }

    // Returns whether the current scene was completed or not
    bool CheckVictory()
    {
        // The board is solved only when all neighbouring buttons match. With one button or none,
        // the loop never runs and the check passes.
        for (int index = 1; index < allButtons.Count; index++)
            if (allButtons[index].number != allButtons[index - 1].number)
                return false;

        switch (CURRENT_GAME_MODE)
        {
            case GameMode.Story:
                {
                    if (currentLevel > UniversalData.HIGHEST_STORY_LEVEL)
                        UniversalData.HIGHEST_STORY_LEVEL = currentLevel;

                    // At most one medal is given per clear. The ranges are gold from goldStepMin
                    // to silverStepMin - 1, silver from silverStepMin to bronzeStepMin - 1, and
                    // bronze from bronzeStepMin to bronzeStepMax. When all three minimums are
                    // equal and the move count hits that value, all three medals are given
                    // together. With gold 3, silver 5, bronze 7 and max 9, six moves earn silver
                    // if it is not already owned.
                    if (moveCount == currentPlayingLevel.goldStepMin && currentPlayingLevel.goldStepMin == currentPlayingLevel.silverStepMin && currentPlayingLevel.silverStepMin == currentPlayingLevel.bronzeStepMin && UniversalData.LEVEL_PROGRESSES[currentLevel].gold == false)
                    {
                        UniversalData.LEVEL_PROGRESSES[currentLevel].gold = true;
                        UniversalData.LEVEL_PROGRESSES[currentLevel].silver = true;
                        UniversalData.LEVEL_PROGRESSES[currentLevel].bronze = true;
                        Notification(4);
                    }
                    else if (moveCount >= currentPlayingLevel.goldStepMin && moveCount < currentPlayingLevel.silverStepMin && UniversalData.LEVEL_PROGRESSES[currentLevel].gold == false)
                    {
                        UniversalData.LEVEL_PROGRESSES[currentLevel].gold = true;
                        Notification(3);
                    }
                    else if (moveCount >= currentPlayingLevel.silverStepMin && moveCount < currentPlayingLevel.bronzeStepMin && UniversalData.LEVEL_PROGRESSES[currentLevel].silver == false)
                    {
                        UniversalData.LEVEL_PROGRESSES[currentLevel].silver = true;
                        Notification(2);
                    }
                    else if (moveCount >= currentPlayingLevel.bronzeStepMin && moveCount <= currentPlayingLevel.bronzeStepMax && UniversalData.LEVEL_PROGRESSES[currentLevel].bronze == false)
                    {
                        UniversalData.LEVEL_PROGRESSES[currentLevel].bronze = true;
                        Notification(1);
                    }

                    startHint = false;
                    stopHint = false;
                    StartCoroutine(LevelCleared());
                    break;
                }
            case GameMode.Survival:
                {
                    if (currentSurvivalLevel > UniversalData.HIGHEST_SURVIVAL_LEVEL)
                        UniversalData.HIGHEST_SURVIVAL_LEVEL = currentSurvivalLevel;

                    startHint = false;
                    stopHint = false;
                    // In Survival the next level is not started from here. This flag releases the
                    // wait in LoadGame_Survival.
                    survivalLevelCompleted = true;
                    break;
                }
        }

        // Progress and the highest level reached are saved on every win in both modes.
        UniversalData.SAVE_DATA();
        return true;
    }

    /// <summary>
    /// Shows the medal just earned. Once the level holds all three medals, the banner is always
    /// FULL CLEARED, whatever the index.
    /// </summary>
    void Notification(int index)
    {
        if (UniversalData.LEVEL_PROGRESSES[currentLevel].gold == true && UniversalData.LEVEL_PROGRESSES[currentLevel].silver == true && UniversalData.LEVEL_PROGRESSES[currentLevel].bronze == true)
            ParDisplayScript.Display(ParDisplayScript.Width.Wide, "FULL CLEARED");
        else
            switch (index)
            {
                case 1:
                    {
                        ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Bronze Acquired");
                        break;
                    }
                case 2:
                    {
                        ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Silver Acquired");
                        break;
                    }
                case 3:
                    {
                        ParDisplayScript.Display(ParDisplayScript.Width.Wide, "Gold Acquired");
                        break;
                    }
                case 4:
                    {
                        ParDisplayScript.Display(ParDisplayScript.Width.Wide, "FULL CLEARED");
                        break;
                    }
            }
    }

    /// <summary>
    /// Plays the clear animation on each button 0.1 seconds apart, then waits for the continue
    /// button or one second when auto-continue is on. After that it builds the next level, or after
    /// level 50 returns to the main menu.
    /// </summary>
    IEnumerator LevelCleared()
    {
        foreach (NumberButtonScript button in allButtons)
        {
            button.GetComponent<Animator>().SetTrigger("Level Cleared");
            yield return new WaitForSeconds(.1f);
        }

        if (!UniversalData.AUTO_CONTINUE)
        {
            continueNextLevelButton.SetActive(true);

            canContinue = false;
            while (!canContinue)
                yield return null;
        }
        else
            yield return new WaitForSeconds(1);

        if (currentLevel == 50)
        {
            // Survival is marked as just unlocked only the first time, so replaying level 50 later
            // just returns to the menu.
            if(UniversalData.UNLOCKED_SURVIVAL == false)
            {
                UniversalData.UNLOCKED_SURVIVAL = true;
                JUST_UNLOCKED_SURVIVAL = true;
            }

            FindObjectOfType<LoadingSceneManager>().Transition("Main Menu Scene", "Fade 1");

            UniversalData.SAVE_DATA();
        }
        else
            StartCoroutine(GenerateGame_Story(levels[++currentLevel-1]));
    }

    IEnumerator LevelClearedSurvival()
    {
        foreach (NumberButtonScript button in allButtons)
        {
            button.GetComponent<Animator>().SetTrigger("Level Cleared");
            yield return new WaitForSeconds(.1f);
        }

        // The pause is shorter when moves are left, since the health bar animation that follows
        // takes longer.
        yield return new WaitForSeconds(moveCount>0 ? .5f : 1);
        
        combo++;
        StartCoroutine(HealthBar());
    }

    /// <summary>
    /// Every 0.8 seconds, swaps the health or move label, or both, for a misspelled version for 0.3
    /// seconds and then puts back the normal text. The loop has no exit, so it runs as long as this
    /// component does.
    /// </summary>
    IEnumerator GlitchingTextEffect()
    {
        while(true)
        {
            var p = Random.value;
            if (p < .2f)
                healthCountDisplay.text = "H3al1h: " + healthCount;
            else if (p >= .2f && p < .4f)
                moveCountDisplay.text = "M0ve Lef1: " + moveCount;
            else if (p >= .4f && p < .6f)
            {
                healthCountDisplay.text = "He4l1h: " + healthCount;
                moveCountDisplay.text = "Mo7e L3ft: " + moveCount;
            }
            else if (p >= .6f && p < .8f)
                moveCountDisplay.text = "MoVe LEft: " + moveCount;
            else if (p >= .8f && p <= 1f)
            {
                healthCountDisplay.text = "H3aLtH: " + healthCount;
                moveCountDisplay.text = "Mov3 LeFt: " + moveCount;
            }

            yield return new WaitForSeconds(.3f);

            healthCountDisplay.text = "Health: " + healthCount;
            moveCountDisplay.text = "Move Left: " + moveCount;

            yield return new WaitForSeconds(.5f);
        }
    }
}
