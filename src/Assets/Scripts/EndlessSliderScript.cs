/*
 * Keeps the endless-mode settings in EndlessLoadSceneManager.ENDLESS_INFO in step with the UI
 * sliders. In range mode, two sliders set the minimum and maximum length. Each handler refuses a
 * value that would meet or cross the other bound and snaps its slider to one step away. With range
 * off, the min slider is hidden and the max slider alone sets both length bounds, shown as one
 * wider handle. Height and depth are single sliders written straight through. Start applies
 * rangeEnabled so the visuals match the mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessSliderScript : MonoBehaviour
{
    [SerializeField] private Slider maxSlider;
    [SerializeField] private Slider minSlider;

    [SerializeField] private Sprite handleLeft;
    [SerializeField] private Sprite handleRight;
    [SerializeField] private Sprite handleBoth;

    [SerializeField] private Sprite backgroundLeft;
    [SerializeField] private Sprite backgroundRight;
    [SerializeField] private Sprite backgroundBoth;

    /// <summary>
    /// Chooses between a two-slider length range and a single fixed length; Range keeps this flag
    /// and the slider visuals together.
    /// </summary>
    private bool rangeEnabled = true;

    private void Start() {
        Range(rangeEnabled);
    }

    public void ChangeLengthMax(float newValue) {
        if (rangeEnabled) {
            if (newValue > EndlessLoadSceneManager.ENDLESS_INFO.levelMinLength) {
                EndlessLoadSceneManager.ENDLESS_INFO.levelMaxLength = (int)newValue;
            } else {
                // With min at 5, dragging max to 5 or lower pushes the max slider back to 6 and
                // stores 6, so max stays strictly above min.
                maxSlider.value = minSlider.value + 1;
                EndlessLoadSceneManager.ENDLESS_INFO.levelMaxLength = (int)minSlider.value + 1;
            }
        } else {
            // One slider means a fixed length, so both bounds take the same value.
            EndlessLoadSceneManager.ENDLESS_INFO.levelMaxLength = (int)newValue;
            EndlessLoadSceneManager.ENDLESS_INFO.levelMinLength = (int)newValue;
        }
    }

    public void ChangeLengthMin(float newValue) {
        // When range is off the min slider is hidden, so its changes are ignored here.
        if (rangeEnabled) {
            if (newValue < EndlessLoadSceneManager.ENDLESS_INFO.levelMaxLength) {
                EndlessLoadSceneManager.ENDLESS_INFO.levelMinLength = (int)newValue;
            } else {
                // Mirrors ChangeLengthMax: with max at 7, a min of 7 or more is pulled back to 6.
                minSlider.value = maxSlider.value - 1;
                EndlessLoadSceneManager.ENDLESS_INFO.levelMinLength = (int)maxSlider.value - 1;
            }
        }
    }

    public void ChangeHeightMax(float newValue) {
        EndlessLoadSceneManager.ENDLESS_INFO.levelMaxHeight = (int)newValue;
    }

    public void ChangeDepthMin(float newValue) {
        EndlessLoadSceneManager.ENDLESS_INFO.levelMinDepth = (int)newValue;
    }

    public void Range(bool newValue) {
        rangeEnabled = newValue;
        minSlider.gameObject.SetActive(newValue);

        if (newValue) {
            // Range mode gives both handles a width of 40 and left and right sprites, so they read
            // as the two ends of one bar. Child 0 of each handle holds the inner sprite, and the
            // height is taken from the max handle.
            maxSlider.handleRect.GetComponent<RectTransform>().sizeDelta = new(40, maxSlider.handleRect.GetComponent<RectTransform>().sizeDelta.y);
            maxSlider.handleRect.GetComponent<Image>().sprite = backgroundRight;
            maxSlider.handleRect.GetChild(0).GetComponent<Image>().sprite = handleRight;
            minSlider.handleRect.GetComponent<RectTransform>().sizeDelta = new(40, maxSlider.handleRect.GetComponent<RectTransform>().sizeDelta.y);
            minSlider.handleRect.GetComponent<Image>().sprite = backgroundLeft;
            minSlider.handleRect.GetChild(0).GetComponent<Image>().sprite = handleLeft;
        } else {
            // Single mode widens the max handle to 60 with the combined sprites; the min slider
            // was just hidden, so it is left as is.
            maxSlider.handleRect.GetComponent<RectTransform>().sizeDelta = new(60, maxSlider.handleRect.GetComponent<RectTransform>().sizeDelta.y);
            maxSlider.handleRect.GetComponent<Image>().sprite = backgroundBoth;
            maxSlider.handleRect.GetChild(0).GetComponent<Image>().sprite = handleBoth;
        }
    }
}
