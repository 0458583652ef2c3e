/*
 * Serializable question combining titled answer groups with the colored answer sets held in
 * StringCorrespondence.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct QuestionWithCorrespondence
  {
    public string QuestionText;
    public List<AnswerGroup> AnswerGroups;
    public List<StringCorrespondence> Corespondences;
  }
}
