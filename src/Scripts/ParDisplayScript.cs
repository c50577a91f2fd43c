/*
 * Copies one scene instance's animator and text into static fields in Start so Display can be
 * called from anywhere afterwards; calling it before that Start has run leaves the statics null.
 */
using UnityEngine;
using TMPro;

public class ParDisplayScript : MonoBehaviour
{
    [SerializeField] private Animator thisAnimator;
    [SerializeField] private TextMeshProUGUI thisText;

    private static Animator animator;
    private static TextMeshProUGUI text;

    void Start()
    {
        animator = thisAnimator;
        text = thisText;
    }

    public enum Width { Wide, Thin }

    public static void Display(Width width, string displayText) {
        text.text = displayText;
        // The enum choice selects which of two Animator triggers fires.
        animator.SetTrigger(width == Width.Wide ? "Wide" : "Thin");
    }
}
