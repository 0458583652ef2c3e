/*
 * Data asset holding the right and wrong feedback colours and the list of correspondence questions
 * for this minigame.
 */
using System.Collections.Generic;
using PrivaVex.Data;
using PrivaVex.Minigames.QuizBase;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/GroupProcessesData", fileName = "GroupProcessesData")]
public class GroupProcessesData : MinigameData
{
    public Color RightColor;
    public Color WrongColor;
    public List<QuestionWithCorrespondence> Questions;
}
