/*
 * Checks the score the core derives from a result, once with the junior table and once with a
 * senior trainer's table, on one core reused across every call.
 */
using PrivaVex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests : GameTest
    {
        [Fact]
        public void ScoreTableDiffersForJuniorAndTheOtherTrainers()
        {
            var core = new GameObject("Core").AddComponent<CoreCL>();
            int[] results = { -1, 0, 1, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            // The tables differ only for results 9 to 13, e.g. 9 gives 2 for junior and 1 for the
            // others; the rest match.
            int[] junior = { 2, 2, 1, 1, 2, 2, 3, 3, 2, 2, 2, 2 };
            int[] others = { 2, 2, 1, 1, 1, 1, 1, 2, 2, 3, 3, 2 };
            foreach (var (trainer, table) in new[] { (TrainerNames.junior, junior), (TrainerNames.senior, others) })
            {
                core.selectedClass = trainer;
                for (int i = 0; i < results.Length; i++)
                {
                    core.ChangeScore(results[i]);
                    // The message names the trainer and result so a failure shows which row broke.
                    Assert.True(table[i] == core.GetScore(), $"{trainer}, result {results[i]}: {core.GetScore()}");
                }
            }
        }
    }
}
