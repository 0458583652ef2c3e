/*
 * Holds settings for an internet-security quiz as a ScriptableObject asset: a color for selected
 * buttons and a list of MultyAnswerQuestionWithWrong questions.
 */
using PrivaVex.Data;
using PrivaVex.Minigames.QuizBase;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FroggyHop.Scripts.Minigames
{
    [CreateAssetMenu(menuName = "Minigames/InternetSecurityData", fileName = "InternetSecurityData")]
    public class InternetSecurityData : MinigameData
    {
        public Color SelectedButtonColor;
        public List<MultyAnswerQuestionWithWrong> Questions;
    }
}
