/*
 * Drifts random strings across the canvas using a fixed pool of text objects. Start fills the pool
 * with count inactive copies. Each SpawnText call takes one from the pool, flies it horizontally
 * from beyond one side edge to beyond the other, and returns it. When all copies are in flight,
 * further requests are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PlaySceneBackgroundManager : MonoBehaviour
{
    [SerializeField] private RectTransform canvasRectTransform;
    [SerializeField] private Transform backgroundTextParent;
    [SerializeField] private GameObject backgroundText;
    [SerializeField] private int count;
    [SerializeField] private float speed;
    [SerializeField] private float offset;

    /// <summary>
    /// Holds only idle, inactive text objects; an object is out of the queue for the whole time it
    /// is moving.
    /// </summary>
    Queue<GameObject> textPool;

    private void Start()
    {
        textPool = new Queue<GameObject>();

        for (int i = 0; i < count; i++)
        {
            EnqueuePlus(Instantiate(backgroundText, backgroundTextParent));
        }
    }

    private void EnqueuePlus(GameObject text)
    {
        text.SetActive(false);
        textPool.Enqueue(text);
    }

    public void SpawnText(List<string> texts)
    {
        StartCoroutine(AnimateText(texts));
    }

    /// <summary>
    /// Side, height, scale (0.5–2×), alpha (0.1–0.5) and string are all chosen once per flight.
    /// </summary>
    private IEnumerator AnimateText(List<string> texts)
    {
        GameObject spawnedText;
        if (!textPool.TryDequeue(out spawnedText))
        {
            yield break;
        }

        bool right = Random.value >= 0.5f;
        spawnedText.SetActive(true);

        // Start and end x are xMax + offset and its negation, so the text is off-canvas at both
        // ends whenever the canvas is centred on its pivot.
        Vector3 startPos = right ? new Vector3(canvasRectTransform.rect.xMax + offset, Random.Range(canvasRectTransform.rect.yMin, canvasRectTransform.rect.yMax)) : new Vector3(-canvasRectTransform.rect.xMax - offset, Random.Range(canvasRectTransform.rect.yMin, canvasRectTransform.rect.yMax));
        spawnedText.GetComponent<RectTransform>().localScale = Vector3.one * Random.Range(.5f, 2f);

        TextMeshProUGUI thisText = spawnedText.GetComponent<TextMeshProUGUI>();
        thisText.text = texts[Random.Range(0, texts.Count)];

        thisText.color = new Color(thisText.color.r, thisText.color.g, thisText.color.b, Random.Range(.1f, .5f));

        float t = 0f;

        while (t < 1f)
        {
            if (right)
            {
                spawnedText.GetComponent<RectTransform>().localPosition = Vector3.Lerp(startPos, new Vector3(-canvasRectTransform.rect.xMax - offset, startPos.y), t);
            }
            else
            {
                spawnedText.GetComponent<RectTransform>().localPosition = Vector3.Lerp(startPos, new Vector3(canvasRectTransform.rect.xMax + offset, startPos.y), t);
            }

            yield return null;

            // The step is scaled by a new random 0.5–2× factor each frame, so speed varies along
            // the way and each crossing takes a different time.
            t += Time.deltaTime * speed * Random.Range(.5f, 2f);
        }

        // Returning the object deactivates it, so the same object is ready for a later SpawnText.
        EnqueuePlus(spawnedText);
    }
}
