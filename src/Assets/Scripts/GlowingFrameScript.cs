/*
 * Lets any code flash a frame red or green through a static Glow call, which uses the animator of
 * the first instance to start.
 */
using UnityEngine;

public class GlowingFrameScript : MonoBehaviour
{
    [SerializeField] private Animator thisAnimator;
    private static Animator animator;

    void Start() {
        // Later instances leave the shared animator unchanged.
        if (animator == null) {
            animator = thisAnimator;
        }
    }

    public static void Glow(GlowColor color) {
        switch (color) {
            case GlowColor.Red:
                animator.SetTrigger("Red");
                break;
            case GlowColor.Green:
                animator.SetTrigger("Green");
                break;
        }
    }

    public enum GlowColor {
        Red,
        Green
    }
}
