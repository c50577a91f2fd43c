/*
 * Holds the endless-mode generation settings in one static EndlessInfo. Each time the scene
 * manager's Start runs, it replaces that object with a fresh default instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndlessLoadSceneManager : MonoBehaviour {
    [SerializeField] private GameObject numberButton;
    private List<GameObject> spawnedButtons;

    public static EndlessInfo ENDLESS_INFO;

    private void Start() {
        // The slider handlers in EndlessSliderScript write into this object directly, so it must
        // be created before any slider fires a change.
        ENDLESS_INFO = new();
    }
}

public class EndlessInfo {
    public int levelMinLength;
    public int levelMaxLength;
    public int levelMaxHeight;
    public int levelMinDepth;

    public EndlessInfo() {
        levelMinLength = 3;
        levelMaxLength = 10;
        levelMaxHeight = 10;
        levelMinDepth = 0;
    }
}
