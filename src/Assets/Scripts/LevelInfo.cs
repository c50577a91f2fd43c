/*
 * Inspector-created asset for one story level. It holds the level number, the numbers used, step
 * thresholds and hint text per mark, and layout data.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Level Info", menuName = "Level Info")]
public class LevelInfo : ScriptableObject
{
    public int level;
    public int[] numbers;
    
    public int goldStepMin;
    public int silverStepMin;
    public int bronzeStepMin;
    public int bronzeStepMax;

    public string goldHints;
    public string silverHints;
    public string bronzeHints;

    [Header("Internal Info")]
    public int heightScale;
    public bool isBoss;
}
