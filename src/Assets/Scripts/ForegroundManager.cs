/*
 * Draws a screen glitch by flashing pooled black rectangles at random sizes, positions and
 * opacities over a foreground canvas. Start fills a queue with count inactive copies of
 * glitchTexture. Glitch copies the intensity, duration and delay from a GlitchEffectInfo and
 * starts the loop coroutine only if none is running. Each cycle shows intensity rectangles for
 * duration seconds, returns them to the pool, then waits delay. The loop rereads the public fields
 * every cycle, so later Glitch calls only retune a running effect. Glitch_Break uses that to
 * script a sequence that ends by saving data and quitting on the next input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ForegroundManager : MonoBehaviour
{
    [SerializeField] private RectTransform foregroundCanvas;

    [Header("GLITCH")]
    public bool glitchOn;
    public int intensity;
    public float duration;
    public float delay;

    [SerializeField] private GameObject glitchTexture;
    [SerializeField] private int count;
    /// <summary>
    /// Inactive rectangles ready for reuse; spawnedGlitches holds the ones shown in the current
    /// cycle.
    /// </summary>
    private Queue<GameObject> glitchPool;
    private List<GameObject> spawnedGlitches;

    private void Start() {
        glitchPool = new();

        for (int i = 0; i < count; i++) {
            EnqueuePlus(Instantiate(glitchTexture, foregroundCanvas));
        }
    }

    private void EnqueuePlus(GameObject glitch) {
        glitch.SetActive(false);
        glitchPool.Enqueue(glitch);
    }

    public void Glitch(GlitchEffectInfo glitchEffectInfo) {
        intensity = glitchEffectInfo.intensity;
        duration = glitchEffectInfo.duration;
        delay = glitchEffectInfo.delay;

        // If a loop is already running, only the parameters change and spawnedGlitches is kept for
        // that loop.
        if (!glitchOn) {
            spawnedGlitches = new();
            StartCoroutine(_Glitch());
        }
    }

    public void Glitch_Break() {
        StartCoroutine(_Glitch_Break());
    }

    private IEnumerator _Glitch_Break() {
        // Zero intensity makes the running loop show nothing during the four-second pause.
        intensity = 0;
        duration = 0;
        delay = 0;

        yield return new WaitForSeconds(4f);

        // Then comes two seconds of dense flicker: 100 rectangles about every 0.11 seconds.
        intensity = 100;
        duration = 0.1f;
        delay = 0.01f;

        yield return new WaitForSeconds(2f);

        GameObject.Find("Raycast Blocker").GetComponent<Animator>().Play("RaycastBlocker_Crash");

        // Ends the glitch loop once its current cycle finishes.
        glitchOn = false;

        yield return new WaitForSeconds(5f);

        NotificationScript.Notify(new string[] {
            "TBA"
        }, true, 400);

        // Polls every frame until any touch or key press, then saves and quits.
        while (true) {
            if (Input.touchCount > 0 || Input.anyKeyDown) {
                break;
            }
            yield return null;
        }

        UniversalData.SAVE_DATA();
        Application.Quit();
    }

    private IEnumerator _Glitch() {
        glitchOn = true;

        while (glitchOn) {
            for (int i = 0; i < intensity; i++) {
                // Waits frame by frame until a pooled rectangle is free, including before Start
                // has built the pool.
                while (glitchPool == null || glitchPool.Count == 0) {
                    yield return null;
                }

                GameObject glitch = glitchPool.Dequeue();
                glitch.SetActive(true);
                spawnedGlitches.Add(glitch);

                // Each side is 50 to 200 units times a shared 0.5 to 2 factor, so 25 to 400. The
                // position is anywhere within the canvas, measured from its centre.
                glitch.GetComponent<RectTransform>().sizeDelta = Random.Range(0.5f, 2f) * new Vector2(Random.Range(50f, 200f), Random.Range(50f, 200f));
                glitch.GetComponent<RectTransform>().anchoredPosition = new(Random.Range(-0.5f, 0.5f) * foregroundCanvas.sizeDelta.x, Random.Range(-0.5f, 0.5f) * foregroundCanvas.sizeDelta.y);
                glitch.GetComponent<Image>().color = new(0, 0, 0, Random.Range(0.3f, 1f));
            }

            yield return new WaitForSeconds(duration);

            // Returning every shown rectangle at the end of the cycle restores the pool for the
            // next one.
            foreach (GameObject glitch in spawnedGlitches) {
                EnqueuePlus(glitch);
            }

            spawnedGlitches.Clear();

            yield return new WaitForSeconds(delay);
        }
    }
}

[System.Serializable]
public class GlitchEffectInfo {
    public int intensity;
    public float duration;
    public float delay;
}
