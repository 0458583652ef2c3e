/*
 * Serializable set of answer strings sharing one color, listed by QuestionWithCorrespondence.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct StringCorrespondence
  {
    public Color CorrespondenceColor;
    public List<string> CorrespondenceAnswers;
  }
}
