/*
 * Keeps progress and settings in static fields and saves them to a text file named DATA under
 * Application.persistentDataPath. Each line has the form KEY=value, with bools stored as 0/1 and
 * the enum stored as its declaration index. There is one LevelInfo=level_bronze_silver_gold line
 * for each level, 1 to 50. LOAD_DATA must run before UpdateLevelProgress, since it creates
 * LEVEL_PROGRESSES. If the file is missing, LOAD_DATA writes the defaults and loads them.
 */
using System;
using System.IO;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class UniversalData
{
    public static int HIGHEST_STORY_LEVEL;
    public static int HIGHEST_SURVIVAL_LEVEL;
    public static bool UNLOCKED_SURVIVAL;
    public static bool ACCESSED_CORE;
    public static int SUPPORT_TOKENS;
    public static IDictionary<int, LevelProgress> LEVEL_PROGRESSES;
    /// <summary>
    /// Stored and loaded as raw text without parsing.
    /// </summary>
    public static string T, A, G;
    public static bool AUTO_CONTINUE;
    public static Size TITLE_SIZE;

    public enum Size { Small, Medium, Large }

    public static void SAVE_DEFAULT()
    {
        string path = Application.persistentDataPath + "/DATA";
        // Empties the file first, so the appending writer below rewrites it from scratch.
        File.WriteAllText(path, string.Empty);
        using (StreamWriter file = new StreamWriter(path, true))
        {
            file.WriteLine("[PROGRESS]");
            file.WriteLine("HIGHEST_STORY_LEVEL=" + 0);
            file.WriteLine("HIGHEST_SURVIVAL_LEVEL=" + 0);
            file.WriteLine("UNLOCKED_SURVIVAL=" + 0);
            file.WriteLine("ACCESSED_CORE=" + 0);
            file.WriteLine("SUPPORT_TOKENS=" + 3);
            file.WriteLine("T=" + "otally");
            file.WriteLine("A=" + "verage");
            file.WriteLine("G=" + "ame");
            // Default line for each of levels 1 to 50, with every medal unset.
            for (int i = 1; i < 51; i++) { file.WriteLine("LevelInfo=" + i + "_0_0_0"); }

            file.WriteLine("\n[SETTINGS]");
            file.WriteLine("AUTO_CONTINUE=" + 1);
            // Index 1 is Size.Medium in declaration order.
            file.WriteLine("TITLE_SIZE=" + 1);
        }

        // Reloads so the static fields match the defaults just written.
        LOAD_DATA();
    }

    public static void SAVE_DATA()
    {
        Debug.Log("SAVE!");

        string path = Application.persistentDataPath + "/DATA";
        File.WriteAllText(path, string.Empty);
        using (StreamWriter file = new StreamWriter(path, true))
        {
            file.WriteLine("[PROGRESS]");
            file.WriteLine("HIGHEST_STORY_LEVEL=" + HIGHEST_STORY_LEVEL);
            file.WriteLine("HIGHEST_SURVIVAL_LEVEL=" + HIGHEST_SURVIVAL_LEVEL);
            file.WriteLine("UNLOCKED_SURVIVAL=" + BoolToString(UNLOCKED_SURVIVAL));
            file.WriteLine("ACCESSED_CORE=" + BoolToString(ACCESSED_CORE));
            file.WriteLine("SUPPORT_TOKENS=" + SUPPORT_TOKENS);
            file.WriteLine("T=" + T);
            file.WriteLine("A=" + A);
            file.WriteLine("G=" + G);
            // i ends one past the number of stored entries, and the loop below pads from there to
            // level 50. For example, 3 entries leave i=4, so levels 4 to 50 get default lines;
            // with 50 or more entries nothing is padded.
            int i = 1;
            if (LEVEL_PROGRESSES != null)
            {
                foreach (KeyValuePair<int, LevelProgress> data in LEVEL_PROGRESSES)
                {
                    i++;
                    file.WriteLine("LevelInfo=" + data.Key + "_" + BoolToString(data.Value.bronze) + "_" + BoolToString(data.Value.silver) + "_" + BoolToString(data.Value.gold));
                }
            }
            for (; i < 51; i++) { file.WriteLine("LevelInfo=" + i + "_0_0_0"); }

            file.WriteLine("\n[SETTINGS]");
            file.WriteLine("AUTO_CONTINUE=" + BoolToString(AUTO_CONTINUE));
            file.WriteLine("TITLE_SIZE=" + EnumToString(TITLE_SIZE));
        }
    }

    public static void LOAD_DATA()
    {
        Debug.Log("LOAD!");

        string path = Application.persistentDataPath + "/DATA";
        LEVEL_PROGRESSES = new Dictionary<int, LevelProgress>();
        if (File.Exists(path))
        {
            using (StreamReader file = new StreamReader(path))
            {
                while (!file.EndOfStream)
                {
                    // Section headers and blank lines match no case and are skipped; int.Parse
                    // throws on a malformed number.
                    string[] readLine = file.ReadLine().Split('=');
                    switch (readLine[0])
                    {
                        case "HIGHEST_STORY_LEVEL": HIGHEST_STORY_LEVEL = int.Parse(readLine[1]); break;
                        case "HIGHEST_SURVIVAL_LEVEL": HIGHEST_SURVIVAL_LEVEL = int.Parse(readLine[1]); break;
                        case "UNLOCKED_SURVIVAL": UNLOCKED_SURVIVAL = StringToBool(readLine[1]); break;
                        case "ACCESSED_CORE": ACCESSED_CORE = StringToBool(readLine[1]); break;
                        case "SUPPORT_TOKENS": SUPPORT_TOKENS = int.Parse(readLine[1]); break;
                        case "T": T = readLine[1]; break;
                        case "A": A = readLine[1]; break;
                        case "G": G = readLine[1]; break;
                        case "LevelInfo":
                            string[] readLevel = readLine[1].Split('_');
                            LevelProgress newProgress = new LevelProgress();
                            // Part 0 is the level number and parts 1 to 3 are the medals, so each
                            // value needs four underscore-separated parts.
                            for (int i = 1; i < 4; i++)
                            {
                                switch (i)
                                {
                                    case 1: newProgress.bronze = StringToBool(readLevel[i]); break;
                                    case 2: newProgress.silver = StringToBool(readLevel[i]); break;
                                    case 3: newProgress.gold = StringToBool(readLevel[i]); break;
                                }
                            }
                            // Dictionary.Add throws if a level number appears twice in the file.
                            LEVEL_PROGRESSES.Add(int.Parse(readLevel[0]), newProgress);
                            break;
                        case "AUTO_CONTINUE": AUTO_CONTINUE = StringToBool(readLine[1]); break;
                        // The current TITLE_SIZE is passed only so StringToEnum knows the enum
                        // type.
                        case "TITLE_SIZE": TITLE_SIZE = StringToEnum(readLine[1], TITLE_SIZE); break;
                    }
                }
            }
        }
        else { SAVE_DEFAULT(); }
    }

    public static void UpdateLevelProgress(LevelInfo levelInfo, LevelProgress levelProgress)
    {
        // Remove then Add replaces any existing entry; Remove on an absent key does nothing.
        LEVEL_PROGRESSES.Remove(levelInfo.level);
        LEVEL_PROGRESSES.Add(levelInfo.level, levelProgress);
    }

    #region private

    private static string BoolToString(bool value) { return value ? "1" : "0"; }
    /// <summary>
    /// Only "0" reads as false; any other text is true.
    /// </summary>
    private static bool StringToBool(string value) { return value == "0" ? false : true; }
    
    private static string EnumToString<T>(T enumValue) where T : Enum
    {
        // Writes the value's position in Enum.GetValues order, e.g. Large becomes "2".
        return Array.IndexOf(Enum.GetValues(enumValue.GetType()), enumValue).ToString();
    }

    private static T StringToEnum<T>(string enumIndex, T type) where T : Enum
    {
        // Reverses EnumToString; an index outside the enum's range throws.
        return (T)Enum.GetValues(type.GetType()).GetValue(int.Parse(enumIndex));
    }

    #endregion
}

[Serializable]
public class LevelProgress
{
    /// <summary>
    /// Medal flags for one level, stored by level number in LEVEL_PROGRESSES.
    /// </summary>
    public bool bronze, silver, gold;
}

public enum GameMode
{
    Story,
    Survival,
    Endless,
    Corrupted
}
