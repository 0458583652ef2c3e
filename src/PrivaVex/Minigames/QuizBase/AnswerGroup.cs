/*
 * Serializable titled group of answer variant strings, listed by QuestionWithCorrespondence.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct AnswerGroup
  {
    public string GroupTitle;
    public List<string> AnswerVariants;
  }
}
