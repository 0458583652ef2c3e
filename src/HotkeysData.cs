/*
 * Data asset for the hotkeys quiz, holding starting health, an inactivity penalty, per-health
 * colours and the questions.
 */
using System.Collections.Generic;
using PrivaVex.Data;
using PrivaVex.Minigames.QuizBase;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/HotkeysData", fileName = "HotkeysData")]
public class HotkeysData : MinigameData
{
    public int PenaltyPointsWhenNotActive = 3;
    
    public HealthColor[] HealthCountColors;
    
    public List<Question> Questions;
    public int StartHp = 18;

    /// <summary>
    /// Builds a new list of each question's correct answer in question order; duplicates are kept.
    /// </summary>
    public List<string> GetAllAvailableAnswers()
    {
        List<string> results = new List<string>();
        foreach (var question in Questions)
        {
            results.Add(question.CorrectAnswer);
        }

        return results;
    }
}
