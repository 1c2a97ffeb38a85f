/*
 * Pairs an operation's pass/fail result with a score value, both settable after construction.
 */
using UnityEngine;
public class GameOperationScoreData
{
    public GameOperationScoreData(bool pResult, int pScore)
    {
        targetOperationResult = pResult;
        targetScoreValue = pScore;
    }

    public bool targetOperationResult { get; set; }

    public int targetScoreValue { get; set; }
}
