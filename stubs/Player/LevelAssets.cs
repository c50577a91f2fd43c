// Stands in for Unity's asset loader: reads the story levels' .asset files into LevelInfo objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class LevelAssets {
    private static LevelInfo[] levels;

    public static LevelInfo[] All => levels ??= Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Levels"), "*.asset").Order().Select(Read).ToArray();

    public static LevelInfo Read(string path) {
        LevelInfo level = ScriptableObject.CreateInstance<LevelInfo>();
        level.name = Path.GetFileNameWithoutExtension(path);
        List<int> numbers = new();
        // Only indented 'key: value' and '- n' lines are read, and every list item goes into
        // numbers, where Unity's loader parses the whole YAML asset.
        foreach (string line in File.ReadLines(path).Where(l => l.StartsWith("  "))) {
            string[] pair = line.Trim().Split(": ", 2);
            if (pair[0].StartsWith("- ")) {
                numbers.Add(int.Parse(pair[0][2..]));
            } else if (pair.Length == 2) {
                FieldInfo field = typeof(LevelInfo).GetField(pair[0]);
                field.SetValue(level, field.FieldType == typeof(bool) ? pair[1] == "1" : Convert.ChangeType(pair[1], field.FieldType));
            }
        }
        level.numbers = numbers.ToArray();
        return level;
    }
}
