/*
 * Helpers shared by the game tests: they reset the save folder, rewrite save lines, start the play
 * scene with debug settings, send text commands to Game.Run and parse the bars and move count out
 * of the Game.Show screen text. After and Solve model the merge rule apart from the game, so tests
 * can check the game's counts against a shortest solution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Play {
    public static string Run(params string[] commands) => string.Concat(commands.Select(Game.Run));
    public static string Screen => Game.Show();
    public static string DataPath => Path.Combine(Application.persistentDataPath, "DATA");
    public static string Data => File.ReadAllText(DataPath);

    /// <summary>
    /// A new temporary folder per call means LOAD_DATA finds no save and writes defaults; the
    /// static survival flag is reset because statics persist between tests.
    /// </summary>
    public static void Fresh() {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        PlaySceneManager.JUST_UNLOCKED_SURVIVAL = false;
        UniversalData.LOAD_DATA();
    }

    public static void Edit(params string[] settings) {
        // Lines match by key: the text before '=', except LevelInfo lines, keyed by the text
        // before the first '_', so "LevelInfo=3_1_1_0" replaces the line for level 3. A setting
        // whose key is absent from the file is not added.
        Func<string, string> key = line => line.StartsWith("LevelInfo=") ? line.Split('_')[0] : line.Split('=')[0];
        File.WriteAllLines(DataPath, File.ReadAllLines(DataPath).Select(line => settings.FirstOrDefault(s => key(s) == key(line)) ?? line));
    }

    public static void StartAt(string mode, int level) {
        Game.Start("Play Scene", "PlaySceneManager.DEBUG_MODE=true", "PlaySceneManager.gameMode=" + mode, "PlaySceneManager.startAtLevel=" + level);
    }

    public static void Await(Func<bool> ready) {
        // Polls for up to ten real minutes, advancing game time 0.1 s each round.
        for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalMinutes < 10 && !ready();) {
            Run("wait 0.1");
            System.Threading.Thread.Sleep(10);
        }
    }

    public static void AwaitLevel() => Await(() => Bars.Length > 0 && !Screen.Contains("Level Cleared"));

    /// <summary>
    /// l[8..] drops the 8-character "Number: " prefix.
    /// </summary>
    public static int[] Bars => Screen.Split('\n').Where(l => l.StartsWith("Number: ")).Select(l => int.Parse(l[8..])).ToArray();

    public static int Moves => int.Parse(Screen.Split('\n').First(l => l.StartsWith("Move: ")).Split(' ').Last());

    public static void Tap(int i, int j) => Run($"call NumberButtonScript#{i} OnPointerDown", $"call NumberButtonScript#{j} OnPointerDown");

    public static void PlayHints(string hints) {
        // A hint string such as "(0, 1), (1, 2)" loses its outer parentheses, then splits into "0,
        // 1" and "1, 2".
        foreach (string pair in hints.Trim('(', ')').Split("), (")) {
            int[] indices = pair.Split(", ").Select(int.Parse).ToArray();
            Tap(indices[0], indices[1]);
        }
    }

    public static int[] After(int[] bars, int i, int j) {
        int[] next = (int[])bars.Clone();
        // Both bars become the rounded-up average: 2 and 5 give (2 + 5 + 1) / 2 = 4.
        next[i] = next[j] = (bars[i] + bars[j] + 1) / 2;
        return next;
    }

    /// <summary>
    /// Breadth-first search, so the first all-equal state dequeued carries a shortest move list;
    /// null when none is reachable.
    /// </summary>
    public static List<(int, int)> Solve(int[] bars) {
        Dictionary<string, (int[] bars, List<(int, int)> path)> seen = new() { [Key(bars)] = (bars, new()) };
        Queue<string> queue = new(seen.Keys);
        while (queue.Count > 0) {
            var (state, path) = seen[queue.Dequeue()];
            if (state.Distinct().Count() == 1) {
                return path;
            }
            for (int i = 0; i < state.Length; i++) {
                for (int j = i + 1; j < state.Length; j++) {
                    int[] next = After(state, i, j);
                    // Equal pairs are skipped because merging them changes nothing. States are
                    // keyed by sorted values, so each reordering of one multiset is searched once,
                    // and the stored array keeps the positions that the path's indices refer to.
                    if (state[i] != state[j] && seen.TryAdd(Key(next), (next, path.Append((i, j)).ToList()))) {
                        queue.Enqueue(Key(next));
                    }
                }
            }
        }
        return null;
    }

    private static string Key(int[] bars) => string.Join(",", bars.Order());
}
