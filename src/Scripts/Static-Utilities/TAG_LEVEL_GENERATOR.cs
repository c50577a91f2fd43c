/*
 * Builds random rows of integer heights and solves each by breadth-first search, where one move
 * sets two unequal heights to the ceiling of their average. GENERATE_LEVEL redraws any row that is
 * already level, already seen while tracking is on, or solvable in fewer than minDepth moves. It
 * then walks the recorded search back from the first level row it finds to recover the shortest
 * path. EXTRACT_HINT turns that path into height pairs, and SurvivalLevelInfo returns them with
 * the row. INIT_GENERATED_LIST(true) must run before duplicate tracking takes effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

public static class TAG_LEVEL_GENERATOR
{
    private static ConcurrentBag<int[]> generatedList;
    /// <summary>
    /// One generator per thread, created lazily, because System.Random is not safe for concurrent
    /// use.
    /// </summary>
    [ThreadStatic] private static System.Random rng;
    private static bool generatedListInitiated;

    public static SurvivalLevelInfo GENERATE_LEVEL(int length, int minDepth = 0, int maxHeight = 10)
    {
        int[] trueNumbers = new int[length];
        rng ??= new System.Random();
        // Next's upper bound is exclusive, so heights run from 0 to maxHeight inclusive.
        for (int i = 0; i < length; i++) { trueNumbers[i] = rng.Next(maxHeight + 1); }

        // Each rejection restarts by recursion with a freshly drawn row.
        if (ALL_NUMBERS_EQUAL(trueNumbers)) { return GENERATE_LEVEL(length, minDepth, maxHeight); }
        if (generatedListInitiated)
        {
            // A clone is stored so the in-place sort below leaves the record intact; SequenceEqual
            // is order-sensitive, so the same values in another order count as new.
            if (!generatedList.Any(p => p.SequenceEqual(trueNumbers))) { generatedList.Add((int[])trueNumbers.Clone()); }
            else { return GENERATE_LEVEL(length, minDepth, maxHeight); }
        }
        int[] unsortedTrueNumbers = (int[])trueNumbers.Clone();
        Array.Sort(trueNumbers);

        List<int[]> searchingList = new List<int[]>();
        List<int[]> nextSearchingList = new List<int[]>();
        List<int[]> reachedList = new List<int[]>();
        List<(int, int[], List<int[]>)> allLevels = new List<(int, int[], List<int[]>)>();
        List<(int, int)> hints = new List<(int, int)>();
        int depth = 0;

        // Rounded-up mean, e.g. [1,2,4] gives ceil(7/3)=3.
        int avg = (int)Math.Ceiling((float)trueNumbers.Sum() / trueNumbers.Length);

        bool isAvgCeiled = false;
        int sumFraction = 0;
        foreach (var number in trueNumbers) { sumFraction += number - avg; }
        // Zero only when the sum divides evenly by the length, e.g. [1,3,5] with avg 3 gives
        // -2+0+2=0, so isAvgCeiled marks an exact mean.
        if (sumFraction == 0) { isAvgCeiled = true; }
        else { isAvgCeiled = false; }

        searchingList.Add((int[])trueNumbers.Clone());
        while (!ALL_NUMBERS_EQUAL(trueNumbers))
        {
            depth++;
            foreach (var searching in searchingList)
            {
                for (int i = 0; i < trueNumbers.Length; i++)
                {
                    for (int j = trueNumbers.Length - 1; j > i; j--)
                    {
                        int[] testingNumbers = (int[])searching.Clone();
                        if (testingNumbers[i] != testingNumbers[j])
                        {
                            // Ceiling of the pair's mean, e.g. 2 and 5 give 4, so a move can raise
                            // the row's total.
                            int sameHeight = (int)Math.Ceiling((float)(testingNumbers[i] + testingNumbers[j]) / 2);
                            testingNumbers[i] = sameHeight;
                            testingNumbers[j] = sameHeight;
                            // Sorting lets states that differ only in order match in the
                            // SequenceEqual checks.
                            Array.Sort(testingNumbers);

                            int testAvg = (int)Math.Ceiling((float)testingNumbers.Sum() / testingNumbers.Length);
                            // For rows longer than 3, a move is kept only if the new rounded mean
                            // stays at most avg, or at most avg+1 when the starting mean was
                            // exact; shorter rows are not filtered.
                            if (trueNumbers.Length <= 3 || isAvgCeiled || testAvg <= avg)
                            {
                                if (trueNumbers.Length <= 3 || !isAvgCeiled || testAvg <= avg + 1)
                                {
                                    if (ALL_NUMBERS_EQUAL(testingNumbers))
                                    {
                                        // Breadth-first order makes this the shortest solution, so
                                        // if it is still below minDepth the whole row is redrawn.
                                        if (depth < minDepth) { return GENERATE_LEVEL(length, minDepth, maxHeight); }

                                        int searchFromDepth = depth - 1;
                                        int[] nextSearchingPosition = searching;

                                        List<int[]> finalList = new List<int[]>();
                                        finalList.Add(testingNumbers);
                                        finalList.Add(searching);

                                        // Steps back one depth at a time, taking the first
                                        // recorded parent whose children contain the current
                                        // state, until the start row is added.
                                        for (; searchFromDepth > 0; searchFromDepth--)
                                        {
                                            foreach (var level in allLevels)
                                            {
                                                if (level.Item1 == searchFromDepth)
                                                {
                                                    if (level.Item3.Any(p => p.SequenceEqual(nextSearchingPosition)))
                                                    {
                                                        nextSearchingPosition = level.Item2;
                                                        finalList.Add(level.Item2);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        finalList.Reverse();
                                        hints = EXTRACT_HINT(finalList);

                                        return new SurvivalLevelInfo(unsortedTrueNumbers, depth, maxHeight, hints);
                                    }
                                    else { if (!reachedList.Any(p => p.SequenceEqual(testingNumbers))) { reachedList.Add(testingNumbers); } continue; }
                                }
                            }
                        }
                    }
                }

                // Stores a copy of the children because reachedList is cleared for the next
                // parent; the walk-back above reads these entries.
                allLevels.Add((depth, searching, new List<int[]>(reachedList)));
                foreach (var reached in reachedList) { if (!nextSearchingList.Any(p => p.SequenceEqual(reached))) { nextSearchingList.Add(reached); } }
                reachedList.Clear();
            }

            searchingList = new List<int[]>(nextSearchingList);
            nextSearchingList.Clear();
        }

        return null;
    }

    private static bool ALL_NUMBERS_EQUAL(int[] array)
    {
        var start = array[0];
        return array.Skip(1).All(s => Equals(start, s));
    }

    /// <summary>
    /// Compares consecutive states as multisets, treating the later state's values left unmatched
    /// as the move's new heights, and records a pair once two are found. For example,
    /// [2,2,4]→[2,3,3] gives (3,3), while [3,4,5]→[3,4,4] leaves one unmatched value and records
    /// nothing.
    /// </summary>
    private static List<(int, int)> EXTRACT_HINT(List<int[]> outputList)
    {
        int arrayLength = outputList[0].Length;
        List<(int, int)> tuples = new List<(int, int)>();

        for (int i = 1; i < outputList.Count; i++)
        {
            List<int> removedList = outputList[i - 1].ToList();
            List<int> hintsList = new List<int>();

            for (int j = 0; j < arrayLength; j++)
            {
                if (removedList.Contains(outputList[i][j]))
                {
                    removedList.Remove(outputList[i][j]);
                }
                else
                {
                    hintsList.Add(outputList[i][j]);
                    if (hintsList.Count == 2) { tuples.Add((hintsList[0], hintsList[1])); }
                }
            }
        }

        return tuples;
    }

    public static void INIT_GENERATED_LIST(bool status)
    {
        // true starts an empty record of seen rows; false only turns checking off and leaves the
        // old bag in place.
        if (status) { generatedList = new ConcurrentBag<int[]>(); }
        generatedListInitiated = status;
    }
}

/// <summary>
/// Holds the start row in draw order, the minimum move count, the height limit, and the solution
/// moves as height pairs.
/// </summary>
public class SurvivalLevelInfo
{
    public int[] array;
    public int depth;
    public int maxHeight;
    public List<(int, int)> hints;

    public SurvivalLevelInfo(int[] array, int depth, int maxHeight, List<(int, int)> hints)
    {
        this.array = array;
        this.depth = depth;
        this.maxHeight = maxHeight;
        this.hints = hints;
    }
}
