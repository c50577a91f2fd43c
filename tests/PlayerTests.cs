/*
 * Drives the game end to end through text commands ("wait" seconds, "call" a script method with
 * arguments, "key", "drag") and checks the rendered screen text and the DATA save file. The
 * constructor gives each test a fresh save folder, and many tests call Game.Start again to show
 * that state survives a reload. The collection name "2 Game" makes these tests run after "1 Rules"
 * under the ByName orderer.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

[Collection("2 Game")]
public class PlayerTests {
    public PlayerTests() {
        Fresh();
    }

    [Fact]
    public void StartShowsTitleSettingsAndSavesDefaults() {
        Game.Start();
        Run("wait 0.1");
        string screen = Screen;
        foreach (string line in new[] { "T: Totally", "A: Average", "G: Game", "Auto Continue: On", "Title Size: Medium", "Press any key" }) {
            Assert.Contains(line, screen);
        }
        // The save keeps the letters after each fixed capital, so the shown "Totally" is stored as
        // "otally".
        Assert.Contains("T=otally", Data);
        Run("key");
        Assert.Contains("Menu: animator trigger Start", Screen);
        Assert.DoesNotContain("Press any key", Screen);
    }

    [Fact]
    public void CustomTitleIsSavedAndShownAfterRestart() {
        Game.Start();
        // Each update passes the tail after the fixed letter, so "ea" shows as "Tea"; the restart
        // below proves that SaveTitle wrote it to the save.
        Run("wait 0.1", "call MainMenuSceneManager UpdateCustomTitleT ea", "call MainMenuSceneManager UpdateCustomTitleA ll", "call MainMenuSceneManager UpdateCustomTitleG ood", "call MainMenuSceneManager SaveTitle");
        Assert.Contains("T: Tea", Screen);
        Game.Start();
        Run("wait 0.1");
        Assert.Contains("T: Tea", Screen);
        Assert.Contains("A: All", Screen);
        Assert.Contains("G: Good", Screen);
    }

    [Fact]
    public void SettingsToggleCycleAndAreKept() {
        Game.Start();
        // One TitleSize call moves Medium to Large, and a second wraps to Small; font size is 250
        // for Large and 150 for Small.
        Run("wait 0.1", "call MainMenuSceneManager AutoContinue", "call MainMenuSceneManager TitleSize");
        Assert.Contains("Auto Continue: Off", Screen);
        Assert.Contains("Title Size: Large", Screen);
        Assert.Contains("T: Totally (size 250, y 500)", Screen);
        Assert.Contains("A: Average (size 250, y 250)", Screen);
        Run("call MainMenuSceneManager TitleSize");
        Game.Start();
        Run("wait 0.1");
        Assert.Contains("Auto Continue: Off", Screen);
        Assert.Contains("Title Size: Small", Screen);
        Assert.Contains("G: Game (size 150, y 100)", Screen);
    }

    [Fact]
    public void CreditsQuitAndMenuNotifications() {
        Game.Start();
        // The one-second waits give each notification time to appear or close before the screen is
        // read.
        Run("wait 0.1", "call MainMenuSceneManager Credits", "wait 1");
        Assert.Contains("Text: CREDITS / Game Design: Sam Rivera", Screen);
        Run("call NotificationScript Close", "wait 1");
        Assert.DoesNotContain("CREDITS", Screen);
        Run("call MainMenuSceneManager QuitGame", "call MainMenuSceneManager ToMenu 2", "wait 1");
        Assert.Contains("Text: QUIT / Leaving so soon?", Screen);
        Assert.Contains("Menu: animator Menu Index=2", Screen);
    }

    [Fact]
    public void StoryModeLoadsLevelSelection() {
        Game.Start();
        Run("wait 0.1", "call MainMenuSceneManager ToStoryMode", "wait 1");
        Assert.Contains("Text: LOADING / Entering Story Mode...", Screen);
        // The loading notice shows first; the scene switches only after the further 6 s wait.
        Run("wait 6");
        Assert.StartsWith("Scene: Level Selection Scene", Screen);
    }

    [Fact]
    public void LevelSelectionListsChoosesScrollsAndPlays() {
        // A highest level of 10 is expected to list 11 buttons. The level 3 record sets two of the
        // three flags that a gold clear writes as 3_0_0_1, so exactly one silver mark is expected.
        Edit("HIGHEST_STORY_LEVEL=10", "LevelInfo=3_1_1_0");
        Game.Start("Level Selection Scene");
        Run("wait 3");
        string screen = Screen;
        Assert.Contains("Level Button(Clone) x11", screen);
        Assert.Contains("Number: 11", screen);
        Assert.Single(screen.Split('\n'), l => l.StartsWith("Silver Mark"));
        Assert.Single(screen.Split('\n'), l => l == "Mark Slider: value 0.5");
        Assert.Single(screen.Split('\n'), l => l.EndsWith("scale 2"));
        Run("call LevelSelectionSceneManager Hint", "wait 1");
        Assert.Contains("HOW TO PLAY", Screen);
        Run("call NotificationScript Close", "drag 100", "wait 1");
        // A 100-unit drag moves the camera to a negative y; the huge opposite drag stops at 0
        // rather than passing it.
        float y = float.Parse(Screen.Split('\n').First(l => l.StartsWith("Main Camera")).Split(' ').Last());
        Assert.InRange(y, -500, -1);
        Run("drag -100000", "wait 1");
        Assert.Contains("Main Camera: y 0", Screen);
        // Two clicks with a drag between them: the snapshot taken at once must match the one taken
        // a second later, and only one button may report Chosen.
        Run("call LevelButtonScript#0 OnClick", "drag 100", "call LevelButtonScript#2 OnClick");
        screen = Screen;
        Run("wait 1");
        Assert.Equal(screen, Screen);
        Assert.Single(screen.Split('\n'), l => l.Contains("Chosen=True"));
        Run("call LevelSelectionSceneManager Pause", "wait 1");
        Assert.Contains("Back to the main menu?", Screen);
        // A second click on the already chosen button #2 loads its level; index 2 of
        // LevelAssets.All is level 3.
        Run("call NotificationScript Close", "wait 1", "call LevelButtonScript#2 OnClick", "wait 8");
        Assert.StartsWith("Scene: Play Scene", Screen);
        Assert.Equal(LevelAssets.All[2].numbers, Bars);
        Run("call PlaySceneManager Pause", "wait 1", "call NotificationScript BackToMenu", "wait 7");
        Assert.StartsWith("Scene: Main Menu Scene", Screen);
    }

    [Fact]
    public void StoryLevelMovesMedalsAndContinues() {
        LevelInfo level = LevelAssets.All[2];
        StartAt("Story", 3);
        // Fifty 0.2 s steps cover 10 s of intro, so texts that show only briefly are still caught.
        string seen = string.Concat(Enumerable.Range(0, 50).Select(_ => Run("wait 0.2") + Screen));
        Assert.All(new[] { "Level 3", "Gold: 2-3", "Silver: 4", "Bronze: 5" }, text => Assert.Contains(text, seen));
        // Tapping one bar twice makes no move. The second Tap(0, 1) makes none either, because the
        // first left bars 0 and 1 equal, so Moves stays 1.
        Tap(0, 0);
        Assert.Equal(0, Moves);
        Tap(0, 1);
        Tap(0, 1);
        Assert.Equal(1, Moves);
        Assert.Equal(new[] { 2, 2, 5 }, Bars);
        Run("call PlaySceneManager Replay", "wait 1.1");
        // Replay resets the board, and the 1.1 s wait lets the level start before the gold hints
        // are played.
        PlayHints(level.goldHints);
        Assert.Contains("Par: Gold Acquired", Screen);
        Assert.Contains("LevelInfo=3_0_0_1", Data);
        Assert.Contains("HIGHEST_STORY_LEVEL=3", Data);
        // Auto continue is on by default, so the next level's bars appear without a call.
        Run("wait 2.5");
        Assert.Equal(LevelAssets.All[3].numbers, Bars);

        // Editing the save before StartAt turns auto continue off, so the cleared board stays,
        // showing a Continue label, until ContinueNextLevel is called.
        Edit("AUTO_CONTINUE=0");
        StartAt("Story", 4);
        Run("wait 1.1");
        PlayHints(LevelAssets.All[3].goldHints);
        Run("wait 3");
        Assert.Contains("Label: Continue", Screen);
        Assert.Single(Bars.Distinct());
        Run("call PlaySceneManager ContinueNextLevel", "wait 1.1");
        Assert.Equal(LevelAssets.All[4].numbers, Bars);
    }

    [Fact]
    public void HintPlaysStopsAndReplayRestarts() {
        StartAt("Story", 9);
        // A hint spends one of the three default tokens, plays one move and waits in the StartHint
        // state; ContinueHint then plays a second move.
        Run("wait 1.1", "call PlaySceneManager Hint", "wait 1.1");
        Assert.Contains("Hint Tokens: 2", Screen);
        Assert.Equal(1, Moves);
        Assert.Contains("state ContinueHint_StartHint", Screen);
        Run("call PlaySceneManager ContinueHint", "wait 1");
        Assert.Equal(2, Moves);
        // Touching a bar switches the hint to StopHint, after which ContinueHint adds no move.
        Run("call NumberButtonScript#0 OnPointerDown", "call NumberButtonScript#0 OnPointerDown", "wait 0.1");
        Assert.Contains("state ContinueHint_StopHint", Screen);
        Run("call PlaySceneManager ContinueHint", "wait 1");
        Assert.Equal(2, Moves);
        Run("call PlaySceneManager Replay", "wait 1.1");
        Assert.Equal(0, Moves);
        Assert.Equal(LevelAssets.All[8].numbers, Bars);
        PlayHints(LevelAssets.All[8].goldHints);
        // The spent token stays spent in the save once the level is cleared.
        Assert.Contains("SUPPORT_TOKENS=2", Data);
    }

    [Fact]
    public void ClearingLevel50UnlocksSurvival() {
        // Both settings are checked in turn; the Edit resets the survival flag on each pass
        // because the first pass saves it as 1.
        foreach (string autoContinue in new[] { "1", "0" }) {
            Edit("HIGHEST_STORY_LEVEL=49", "UNLOCKED_SURVIVAL=0", "AUTO_CONTINUE=" + autoContinue);
            StartAt("Story", 50);
            Run("wait 1.1");
            PlayHints(LevelAssets.All[49].goldHints);
            Run("wait 3");
            if (autoContinue == "0") {
                Assert.StartsWith("Scene: Play Scene", Screen);
                // With auto continue off, the game stays on the cleared level until
                // ContinueNextLevel is called.
                Run("call PlaySceneManager ContinueNextLevel");
            }
            Run("wait 8");
            Assert.Contains("UNLOCKED_SURVIVAL=1", Data);
            Assert.StartsWith("Scene: Main Menu Scene", Screen);
            Assert.Contains("Text: CONGRATULATIONS", Screen);
            Assert.Contains("Text: REMINDER", Screen);
        }
    }

    [Fact]
    public void SurvivalIsLockedThenLoads() {
        Game.Start();
        // Survival is locked on a fresh save; the Edit and restart unlock it.
        Run("wait 0.1", "call MainMenuSceneManager ToSurvivalMode", "wait 1");
        Assert.Contains("LOCKED / Clear Story Mode to unlock Survival Mode.", Screen);
        Edit("UNLOCKED_SURVIVAL=1");
        Game.Start();
        Run("wait 0.1", "call MainMenuSceneManager ToSurvivalMode", "wait 1");
        Assert.Contains("LOADING / Entering Survival Mode...", Screen);
        Run("wait 7");
        AwaitLevel();
        Assert.StartsWith("Scene: Play Scene", Screen);
        Assert.Contains("Health: 3", Screen);
        Assert.Matches("Move Left: [1-9]", Screen);
        Assert.Equal(3, Bars.Length);
    }

    [Fact]
    public void SurvivalWinsHealsLosesAndEnds() {
        StartAt("Survival", 21);
        string[] pars = { "Combo Activated", "Birdie", "Eagle", "Albatross", "Condor" };
        // Levels are cleared with the shortest solution until health reaches 4; the level < 30
        // check stops the loop if that never happens.
        for (int level = 21; !Screen.Contains("Health: 4"); level++) {
            Assert.True(level < 30);
            AwaitLevel();
            int left = int.Parse(Screen.Split('\n').First(l => l.StartsWith("Move: Move Left")).Split(' ').Last());
            var solution = Solve(Bars);
            solution.ForEach(m => Tap(m.Item1, m.Item2));
            Run("wait 1.5");
            // Spare moves index the par names: 5 moves left with a 3-move solution leaves 2, which
            // is "Eagle". Level 23 expects the combo text instead, and spares of 0 or of 5 and
            // more are not checked.
            if (level == 23 || left - solution.Count is > 0 and < 5) {
                Assert.Contains("Par: " + pars[level == 23 ? 0 : left - solution.Count], Screen);
            }
            Run("wait 3");
        }
        Assert.Contains("Glowing Frame: animator trigger Green", Screen);
        AwaitLevel();
        // The replay is expected to cost one support token and no health.
        Run("call PlaySceneManager Replay true", "wait 1.2");
        Assert.Contains("Support Tokens: 2", Screen);
        Assert.Contains("Health: 4", Screen);
        int[] start = Bars;
        for (int health = 3; health >= 0; health--) {
            while (Screen.Contains("Move Left: ") && !Screen.Contains("Move Left: 0")) {
                int[] bars = Bars;
                // Picks the first unequal pair whose merge still leaves the bars unequal, so the
                // level runs out of moves without being cleared; when no such pair exists the test
                // replays instead.
                var move = Enumerable.Range(0, bars.Length).SelectMany(i => Enumerable.Range(i + 1, bars.Length - i - 1).Select(j => (i, j)))
                    .FirstOrDefault(m => bars[m.i] != bars[m.j] && After(bars, m.i, m.j).Distinct().Count() > 1);
                if (move == default) {
                    Run("call PlaySceneManager Replay");
                    break;
                }
                Tap(move.i, move.j);
            }
            Run("wait 1.2");
            // Each failed round costs one health and shows the red frame; while health remains,
            // the level restarts with its starting bars.
            Assert.Contains("Health: " + health, Screen);
            Assert.Contains("Glowing Frame: animator trigger Red", Screen);
            if (health > 0) {
                Assert.Equal(start, Bars);
            }
        }
        Run("wait 3");
        // The \1 back-reference requires the high score to equal this run's score, since the fresh
        // save had none before.
        Assert.Matches(@"Score: Score: (\d+) / High Score: \1", Screen);
        Assert.Contains("NEW HIGH SCORE", string.Concat(Enumerable.Range(0, 5).Select(_ => Run("wait 0.2") + Screen)));
        Run("key", "wait 7");
        Assert.StartsWith("Scene: Main Menu Scene", Screen);
        // Levels from 21 onward were reached before dying, so a value from 21 to 29 is expected.
        Assert.Matches("HIGHEST_SURVIVAL_LEVEL=2[1-9]", Data);
    }

    [Fact]
    public void CoreLevelsGlitchCrashAndQuit() {
        // Level 51 is expected to show, across 10 s of frames, the core intro, the low glitch
        // profile, spawned glitch objects and garbled labels.
        StartAt("Survival", 51);
        string seen = string.Concat(Enumerable.Range(0, 50).Select(_ => Run("wait 0.2") + Screen));
        Assert.Contains("APPROACHING CORE DATA", seen);
        Assert.Contains("Volume: profile Glitch Low", seen);
        Assert.Contains("Glitch(Clone) x", seen);
        Assert.Matches("H3al1h|M0ve Lef1|He4l1h|MoVe LEft|H3aLtH", seen);
        StartAt("Survival", 60);
        AwaitLevel();
        Assert.Contains("Volume: profile Glitch High", Screen);
        // Solving level 60 leads to the TBA text and the crash state; a key press then quits, and
        // the save marks the core as accessed.
        Solve(Bars).ForEach(m => Tap(m.Item1, m.Item2));
        Await(() => Screen.Contains("Text: TBA"));
        Assert.Contains("Raycast Blocker: animator state RaycastBlocker_Crash", Screen);
        Run("key");
        Assert.True(Game.quit);
        Assert.Contains("ACCESSED_CORE=1", Data);
    }

    [Fact]
    public void EndlessPanelSetsInfoAndSliders() {
        Game.Start();
        // Asking for a minimum length of 8 above a maximum of 6 is expected to leave the minimum
        // at 5; the height and depth changes show in the summary.
        Run("wait 0.1", "call EndlessSliderScript ChangeLengthMax 6", "call EndlessSliderScript ChangeLengthMin 8",
            "call EndlessSliderScript ChangeHeightMax 15", "call EndlessSliderScript ChangeDepthMin 2");
        Assert.Contains("Endless: length 5-6, max height 15, min depth 2", Screen);
        Assert.Contains("Min Length: value 5", Screen);
        // Turning the range off hides the minimum slider and ties both ends to the maximum, so a
        // maximum of 4 gives 4-4.
        Run("call EndlessSliderScript Range false", "call EndlessSliderScript ChangeLengthMax 4", "call NumberButtonEndlessDisplayScript ChangeDisplay 7");
        Assert.Contains("Endless: length 4-4", Screen);
        Assert.DoesNotContain("Min Length", Screen);
        Assert.Contains("Handle: sprite Background Both", Screen);
        Assert.Contains("Number: 7", Screen);
    }

    [Fact]
    public void EveryStoryLevelEndsAtItsHintCounts() {
        // Auto continue is off, so each cleared board stays for the next set of hints.
        Edit("AUTO_CONTINUE=0");
        foreach (LevelInfo level in LevelAssets.All) {
            // The breadth-first shortest solution must match the level's gold step count.
            Assert.Equal(level.goldStepMin, Solve(level.numbers).Count);
            StartAt("Story", level.level);
            Run("wait 1.1");
            // Gold, silver and bronze hints must each clear the board in exactly their step count,
            // with a replay between sets.
            foreach (var (hints, count) in new[] { (level.goldHints, level.goldStepMin), (level.silverHints, level.silverStepMin), (level.bronzeHints, level.bronzeStepMin) }) {
                PlayHints(hints);
                Assert.Equal(count, Moves);
                Assert.Single(Bars.Distinct());
                Run("wait 1", "call PlaySceneManager Replay", "wait 1.1");
            }
        }
    }
}
