/*
 * Serializable question holding right answers, wrong variants and separate comments for right or
 * wrong replies, with text fields edited in 2–20 line areas.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct MultyAnswerQuestionWithWrong
  {
    [TextArea(2, 20)] public string QuestionText;
    public List<string> Answers;
    public List<string> WrongVariants;
    [TextArea(2, 20)] public string WhenRightComment;
    [TextArea(2, 20)] public string WhenWrongComment;
  }
}
