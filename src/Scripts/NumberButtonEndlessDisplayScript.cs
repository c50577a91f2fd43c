/*
 * Shows a number and animates this element's height toward a value derived from that number;
 * assigning number or calling ChangeDisplay updates the text and restarts the height animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NumberButtonEndlessDisplayScript : MonoBehaviour
{
    /// <summary>
    /// Shared divisor for every instance; a number equal to it gives the maximum height of 200.
    /// </summary>
    public static float HEIGHT_SCALE;

    [SerializeField] private TextMeshProUGUI numberDisplay;
    [SerializeField] private float heightChangeSpeed;

    private Coroutine heightRoutine;

    private int Number;
    public int number
    {
        get
        {
            return Number;
        }

        set
        {
            Number = value;
            UpdateDisplay();
        }
    }

    public void ChangeDisplay(int number)
    {
        this.number = number;
    }

    /// <summary>
    /// Any running height coroutine is stopped first so two never fight over sizeDelta; the new one
    /// starts from the current size.
    /// </summary>
    private void UpdateDisplay()
    {
        numberDisplay.text = number.ToString();

        if (heightRoutine != null)
        {
            StopCoroutine(heightRoutine);
        }
        heightRoutine = StartCoroutine(UpdateHeight());
    }

    private IEnumerator UpdateHeight()
    {
        Vector2 startSize = GetComponent<RectTransform>().sizeDelta;
        // Mathf.Lerp clamps its factor, so with HEIGHT_SCALE 50 the number 25 gives 150 and 80
        // gives 200.
        Vector2 newSize = new Vector2(startSize.x, Mathf.Lerp(100f, 200f, number / HEIGHT_SCALE));

        float t = 0f;

        while (t < 1f)
        {
            GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(startSize, newSize, t);

            yield return null;

            t += Time.deltaTime * heightChangeSpeed;
        }
    }
}
