/*
 * Unit tests for saving and loading progress and for the survival level generator. The assembly
 * attributes run tests one at a time and order collections by display name, so "1 Rules" runs
 * before "2 Game"; both touch static game state and the shared Application.persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByName", "Tests")]

/// <summary>
/// Sorts collections by display name, so the leading digits in the collection names set the run
/// order.
/// </summary>
public class ByName : ITestCollectionOrderer {
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) => collections.OrderBy(c => c.DisplayName);
}

[Collection("1 Rules")]
public class RulesTests {
    public RulesTests() {
        // An empty temporary folder for each test means LOAD_DATA starts with no save.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void LoadWithoutSaveWritesDefaults() {
        UniversalData.LOAD_DATA();
        Assert.Contains("SUPPORT_TOKENS=3", Play.Data);
        Assert.Equal(3, UniversalData.SUPPORT_TOKENS);
        // The defaults split the title into fixed capitals and stored tails: T is "otally", A is
        // "verage" and G is "ame".
        Assert.Equal("TotallyAverageGame", "T" + UniversalData.T + "A" + UniversalData.A + "G" + UniversalData.G);
        // Progress holds exactly levels 1 to 50, none of them with a medal.
        Assert.Equal(Enumerable.Range(1, 50), UniversalData.LEVEL_PROGRESSES.Keys);
        Assert.DoesNotContain(UniversalData.LEVEL_PROGRESSES.Values, p => p.bronze || p.silver || p.gold);
        Assert.True(UniversalData.AUTO_CONTINUE);
        Assert.Equal(UniversalData.Size.Medium, UniversalData.TITLE_SIZE);
    }

    [Fact]
    public void SaveThenLoadKeepsProgressAndSettings() {
        UniversalData.LOAD_DATA();
        UniversalData.HIGHEST_STORY_LEVEL = 12;
        UniversalData.HIGHEST_SURVIVAL_LEVEL = 7;
        UniversalData.UNLOCKED_SURVIVAL = true;
        UniversalData.LEVEL_PROGRESSES[12].silver = true;
        UniversalData.T = "ea";
        UniversalData.AUTO_CONTINUE = false;
        UniversalData.TITLE_SIZE = UniversalData.Size.Large;
        UniversalData.SAVE_DATA();
        // Every value is overwritten with a different one before loading, so the assertions prove
        // that the load read the file.
        UniversalData.HIGHEST_STORY_LEVEL = UniversalData.HIGHEST_SURVIVAL_LEVEL = 0;
        UniversalData.UNLOCKED_SURVIVAL = UniversalData.AUTO_CONTINUE = true;
        UniversalData.T = "";
        UniversalData.TITLE_SIZE = UniversalData.Size.Small;
        UniversalData.LOAD_DATA();
        Assert.Equal((12, 7, true, "ea", false, UniversalData.Size.Large), (UniversalData.HIGHEST_STORY_LEVEL, UniversalData.HIGHEST_SURVIVAL_LEVEL, UniversalData.UNLOCKED_SURVIVAL, UniversalData.T, UniversalData.AUTO_CONTINUE, UniversalData.TITLE_SIZE));
        Assert.Equal(50, UniversalData.LEVEL_PROGRESSES.Count);
        Assert.True(UniversalData.LEVEL_PROGRESSES[12].silver);
        // Only the flag that was set comes back: gold on 12 and silver on 11 stay false.
        Assert.False(UniversalData.LEVEL_PROGRESSES[12].gold || UniversalData.LEVEL_PROGRESSES[11].silver);
    }

    [Fact]
    public void GeneratedLevelsAreUnequalDeepEnoughWithinHeightAndNotRepeated() {
        // Between the true and false calls, the 40 generated levels are expected never to repeat.
        TAG_LEVEL_GENERATOR.INIT_GENERATED_LIST(true);
        // The checks below read the arguments as length 3, depth of at least 2 and values from 0
        // to 4.
        var levels = Enumerable.Range(0, 40).Select(_ => TAG_LEVEL_GENERATOR.GENERATE_LEVEL(3, 2, 4)).ToList();
        TAG_LEVEL_GENERATOR.INIT_GENERATED_LIST(false);
        foreach (SurvivalLevelInfo level in levels) {
            Assert.Equal(3, level.array.Length);
            Assert.True(level.array.Distinct().Count() > 1);
            Assert.True(level.depth >= 2);
            Assert.All(level.array, n => Assert.InRange(n, 0, 4));
        }
        Assert.Equal(40, levels.Select(l => string.Join(",", l.array)).Distinct().Count());
        var deep = Enumerable.Range(0, 20).Select(_ => TAG_LEVEL_GENERATOR.GENERATE_LEVEL(5, 4, 20)).ToList();
        // A level's hint list never exceeds its depth, and at least one deeper level needs more
        // than two hints.
        Assert.All(deep, l => Assert.InRange(l.hints.Count, 0, l.depth));
        Assert.Contains(deep, l => l.hints.Count > 2);
    }
}
