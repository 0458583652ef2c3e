/*
 * Serializable pairing of question text with a single correct answer string.
 */
namespace PrivaVex.Minigames.QuizBase
{
  [System.Serializable]
  public struct Question
  {
    public string QuestionText;
    public string CorrectAnswer;
  }
}
