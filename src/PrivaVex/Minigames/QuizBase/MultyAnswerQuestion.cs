/*
 * Serializable question with text in a three-line field, an extra question string, and an answer
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct MultyAnswerQuestion
  {
    [Multiline(3)] public string QuestionText;
    public string ExtraQuestion;
    public List<string> Answers;
  }
}
