/*
 * Data asset holding right/wrong outline colors and a list of correspondence questions; it extends
 * MinigameData directly, not DragDropData.
 */
using PrivaVex.Data;
using PrivaVex.Minigames;
using PrivaVex.Minigames.QuizBase;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/ProcessesData", fileName = "ProcessesData")]
public class ProcessesData : MinigameData
{
    public Color RightOutlineColor;
    public Color WrongOutlineColor;
    public List<QuestionWithCorrespondence> Questions;
}
