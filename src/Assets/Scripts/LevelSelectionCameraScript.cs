/*
 * Scrolls the level-selection camera vertically by turning touch drags into forces on a
 * Rigidbody2D. Damping slows it and hard clamps stop it at downBarrier and upBarrier. Choosing a
 * level button halts it, and the static isEnabled flag lets other code freeze scrolling.
 */
using UnityEngine;

public class LevelSelectionCameraScript : MonoBehaviour
{
    private Rigidbody2D rb;
    public float speed;
    public float stopSpeed;
    public float downBarrier;
    public float upBarrier;

    public static bool isEnabled = true;

    void Start() {
        rb = GetComponent<Rigidbody2D>();
        LevelButtonScript.OnChosen += StopCamera;
    }

    private void OnDisable() {
        LevelButtonScript.OnChosen -= StopCamera;
    }

    void Update() {
        if (!isEnabled) {
            return;
        }

        if (Input.touchCount > 0) {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved) {
                // The drag is negated, so moving a finger up pushes the camera down and the
                // content follows the finger.
                rb.AddForce(-new Vector2(0, touch.deltaPosition.y) * speed);
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Stationary) {
                // Extra braking at five times stopSpeed while the finger is lifted or held still.
                rb.AddForce(- rb.velocity * stopSpeed * 5);
            }
        }

        // The clamp also zeroes velocity, so the camera cannot keep pushing past either barrier.
        if (transform.position.y > upBarrier) {
            transform.position = new Vector3(transform.position.x, upBarrier, transform.position.z);
            rb.velocity = Vector2.zero;
        }
        if (transform.position.y < downBarrier) {
            transform.position = new Vector3(transform.position.x, downBarrier, transform.position.z);
            rb.velocity = Vector2.zero;
        }

        // Steady damping in proportion to velocity every frame, so motion dies out between drags.
        rb.AddForce(-rb.velocity * stopSpeed);
    }

    public void StopCamera() {
        rb.velocity = Vector3.zero;
    }
}
