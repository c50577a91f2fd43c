/*
 * Animates the main menu background with pooled squares that drift in from either side toward the
 * centre while fading out. Start fills a queue with count inactive squares and calls
 * AnimateBackground every 0.02 seconds. Each call starts a coroutine that takes one square if any
 * is free. The coroutine picks a side, height, scale and starting alpha at random, moves and fades
 * the square, then returns it to the pool. So count caps how many squares are on screen at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSceneBackgroundManager : MonoBehaviour
{
    [SerializeField] private RectTransform canvasRectTransform;
    [SerializeField] private Transform squareParent;
    [SerializeField] private GameObject square;
    [SerializeField] private int count;
    [SerializeField] private float speed;
    [SerializeField] private float offset;
    [SerializeField] private float centerOffset;

    private Queue<GameObject> squarePool;

    void Start() {
        squarePool = new();

        for (int i = 0; i < count; i++) {
            EnqueuePlus(Instantiate(square, squareParent));
        }

        InvokeRepeating("AnimateBackground", 0, 0.02f);
    }

    void AnimateBackground() {
        StartCoroutine(AnimateSquare());
    }

    private void EnqueuePlus(GameObject square) {
        square.SetActive(false);
        squarePool.Enqueue(square);
    }

    private IEnumerator AnimateSquare() {
        // When every square is in use, this tick adds nothing.
        if (!squarePool.TryDequeue(out GameObject spawnedSquare)) {
            yield break;
        }

        bool right = Random.value >= 0.5f;

        spawnedSquare.SetActive(true);

        // Starts offset units beyond the canvas edge on the chosen side, at a random height within
        // the canvas.
        Vector3 startPos = right ?
            new Vector3(canvasRectTransform.rect.xMax + offset, Random.Range(canvasRectTransform.rect.yMin, canvasRectTransform.rect.yMax)) :
            new Vector3(-canvasRectTransform.rect.xMax - offset, Random.Range(canvasRectTransform.rect.yMin, canvasRectTransform.rect.yMax));
        spawnedSquare.GetComponent<RectTransform>().localScale = Vector3.one * Random.Range(0.5f, 2f);

        Image squareComponent = spawnedSquare.GetComponent<Image>();
        Color startColor = new(squareComponent.color.r, squareComponent.color.g, squareComponent.color.b, Random.Range(0.1f, 0.5f));

        // Progress rises from 0 to 1 by deltaTime times speed times a fresh 0.5 to 2 factor each
        // frame. So a trip takes roughly between 0.5 / speed and 2 / speed seconds.
        for (float i = 0; i < 1; i += Time.deltaTime * speed * Random.Range(0.5f, 2f)) {
            if (right) {
                spawnedSquare.GetComponent<RectTransform>().localPosition = Vector3.Lerp(startPos, new Vector3(centerOffset, startPos.y), i);
            } else {
                spawnedSquare.GetComponent<RectTransform>().localPosition = Vector3.Lerp(startPos, new Vector3(-centerOffset, startPos.y), i);
            }
            // Alpha falls linearly from its random start to 0 as progress reaches 1.
            squareComponent.color = Color.Lerp(startColor, new(startColor.r, startColor.g, startColor.b, 0), i);
            yield return null;
        }

        // Returning the square hides it again and makes it available to a later tick.
        EnqueuePlus(spawnedSquare);
    }
}
