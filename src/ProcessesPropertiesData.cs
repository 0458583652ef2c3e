/*
 * Data asset holding right/wrong outline colors, a list of multi-answer questions and a list of
 * answer groups; it extends MinigameData directly.
 */
using PrivaVex.Data;
using PrivaVex.Minigames;
using PrivaVex.Minigames.QuizBase;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/ProcessesPropertiesData", fileName = "ProcessesPropertiesData")]
public class ProcessesPropertiesData : MinigameData
{
    public Color RightOutlineColor;
    public Color WrongOutlineColor;
    public List<MultyAnswerQuestion> Questions;
    public List<AnswerGroup> AnswerGroups;
}
