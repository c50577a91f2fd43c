/*
 * Runs a scene change behind a transition animation. It starts loading the target scene in the
 * background with activation held back and plays the named transition trigger. During a fade it
 * shows loading text and a randomly chosen loading icon, then lets the new scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour
{
    [SerializeField] private Canvas loadingCanvas;
    [SerializeField] private GameObject[] loadingIcons;

    [SerializeField] private GameObject loadingText;
    [SerializeField] private Transform iconParent;

    [SerializeField] private Animator fadeAnimator;
    [SerializeField] private Animator transitionAnimator;

    public void Transition(string toScene, string transitionType) {
        StartCoroutine(_Transition(toScene, transitionType));
    }

    public void Crash() {
        transitionAnimator.SetTrigger("Crash");
    }

    IEnumerator _Transition(string toScene, string transitionType) {
        AsyncOperation loadLevel = SceneManager.LoadSceneAsync(toScene);
        // Holding activation lets the full animation play even when loading finishes early.
        loadLevel.allowSceneActivation = false;

        transitionAnimator.SetTrigger(transitionType);

        Color startColor = fadeAnimator.GetComponent<Image>().color;
        // Makes the fade image fully opaque at the start, whatever its earlier alpha.
        fadeAnimator.GetComponent<Image>().color = new Color(startColor.r, startColor.g, startColor.b, 1);

        yield return new WaitForSeconds(2f);

        loadingText.SetActive(true);

        fadeAnimator.SetTrigger("Fade");

        GameObject loadingIcon = Instantiate(loadingIcons[Random.Range(0, loadingIcons.Length)], iconParent);
        loadingIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(-200, 200, 0);
        // Scaling by the canvas scale factor keeps the icon's on-screen size in step with the
        // canvas scaling.
        loadingIcon.GetComponent<RectTransform>().localScale = loadingCanvas.scaleFactor * Vector3.one;

        // The timeline is fixed at 2, 3 and 1.5 seconds, so the switch comes about 6.5 seconds
        // after the call, however long loading takes.
        yield return new WaitForSeconds(3f);

        fadeAnimator.SetTrigger("Unfade");

        yield return new WaitForSeconds(1.5f);

        loadLevel.allowSceneActivation = true;
    }
}
