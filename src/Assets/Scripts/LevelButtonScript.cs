/*
 * Shows one story level's number and earned bronze, silver and gold marks, and handles a two-tap
 * choose-then-play input. Each initialized button subscribes to the static OnChosen event. A first
 * tap clears the chosen state on every subscribed button, then marks itself. A second tap on the
 * chosen button asks the LevelSelectionSceneManager to load the level. Init must run before any
 * click, since it supplies the level and its progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelButtonScript : MonoBehaviour
{
    private LevelInfo level;
    private LevelProgress levelProgress;

    public static event LevelButtonAction OnChosen;
    public delegate void LevelButtonAction();

    private bool chosen;

    [SerializeField] private Animator animator;

    [SerializeField] private TextMeshProUGUI levelNumber;
    [SerializeField] private Slider markSlider;
    [SerializeField] private GameObject bronzeMark;
    [SerializeField] private GameObject silverMark;
    [SerializeField] private GameObject goldMark;

    public void Init(LevelInfo levelInfo) {
        OnChosen += Unchosen;
        level = levelInfo;
        // LEVEL_PROGRESSES is indexed by the level's own number, not by the button's order.
        levelProgress = UniversalData.LEVEL_PROGRESSES[level.level];

        if (level.isBoss) {
            GetComponent<RectTransform>().localScale = 2 * Vector3.one;
        }

        bronzeMark.SetActive(levelProgress.bronze);
        silverMark.SetActive(levelProgress.silver);
        goldMark.SetActive(levelProgress.gold);
        levelNumber.text = levelInfo.level.ToString("00");

        bool isCleared = false;

        // The fill is 0 with no marks, 0.25 with bronze, 0.5 with bronze and silver, and 1 with
        // all three; without bronze it stays 0 whatever else is set.
        if (levelProgress.bronze) {
            markSlider.value = 0.25f;
        } else {
            markSlider.value = 0f;
        }
        if (levelProgress.bronze && levelProgress.silver) {
            markSlider.value = 0.5f;
        }
        if (levelProgress.bronze && levelProgress.silver && levelProgress.gold) {
            markSlider.value = 1;
            isCleared = true;
        }

        animator.SetBool("Cleared", isCleared);
    }

    private void OnDisable() {
        OnChosen -= Unchosen;
    }

    private void Unchosen() {
        chosen = false;
        animator.SetBool("Chosen", false);
    }

    public void OnClick() {
        if (!chosen) {
            // Fired before setting chosen, so this button's own Unchosen also runs and is then
            // overridden below.
            OnChosen?.Invoke();
            chosen = true;
            animator.SetBool("Chosen", true);
        } else {
            FindObjectOfType<LevelSelectionSceneManager>().LoadPlayScene(level);
        }
    }
}
