/*
 * A clickable number bar: setting number updates its label and animates its height, isChosen
 * drives the Animator's "Is Chosen" bool, and a pointer press reports this button to the scene's
 * PlaySceneManager and stops its hint. Init must run before any press because it is what finds the
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class NumberButtonScript : MonoBehaviour, IPointerDownHandler
{
    public static float HEIGHT_SCALE;

    [SerializeField] private TextMeshProUGUI numberDisplay;
    [SerializeField] private float heightChangeSpeed;
    /// <summary>
    /// Turned off for the length of each height animation and back on when it ends.
    /// </summary>
    [SerializeField] private Animator animator;

    private PlaySceneManager playSceneManager;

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

    private bool IsChosen;
    public bool isChosen
    {
        get
        {
            return IsChosen;
        }

        set
        {
            IsChosen = value;
            GetComponent<Animator>().SetBool("Is Chosen", value);
        }
    }

    /// <summary>
    /// Number is set before the manager lookup, so the first height animation starts even though
    /// playSceneManager is still null.
    /// </summary>
    public void Init(int number)
    {
        this.number = number;
        playSceneManager = FindObjectOfType<PlaySceneManager>();
    }

    public void MakeMove(int newNumber)
    {
        number = newNumber;
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        playSceneManager.AddIndex(this);
        playSceneManager.StopHint();
    }

    private void UpdateDisplay()
    {
        numberDisplay.text = number.ToString();

        if (heightRoutine != null)
        {
            StopCoroutine(heightRoutine);
        }
        heightRoutine = StartCoroutine(UpdateHeight());
    }

    /// <summary>
    /// Height follows the same rule as the endless display: 100 to 200 in proportion to number /
    /// HEIGHT_SCALE, clamped. A new value stops the old coroutine mid-way, so its closing line that
    /// re-enables the animator does not run then; the replacement coroutine re-enables it when it
    /// finishes.
    /// </summary>
    private IEnumerator UpdateHeight()
    {
        animator.enabled = false;

        Vector2 startSize = GetComponent<RectTransform>().sizeDelta;
        Vector2 newSize = new Vector2(startSize.x, Mathf.Lerp(100f, 200f, number / HEIGHT_SCALE));

        float t = 0f;

        while (t < 1f)
        {
            GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(startSize, newSize, t);

            yield return null;

            t += Time.deltaTime * heightChangeSpeed;
        }

        animator.enabled = true;
    }
}
