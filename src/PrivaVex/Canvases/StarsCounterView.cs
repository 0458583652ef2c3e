/*
 * Shows GameManager's total star count once, on Awake, with the Russian noun for points in the
 * form that agrees with the number.
 */
using PrivaVex.Managers;
using TMPro;
using UnityEngine;

namespace PrivaVex.Canvases
{
    public class StarsCounterView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _counterText;
        [SerializeField]
        private TMP_Text _counterComment;
        
        void Awake()
        {
            var gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            _counterText.text = gameManager.totalStars.ToString();
            _counterComment.text = GetCorrectCommentByCount(gameManager.totalStars);
        }

        /// <summary>
        /// Checks the last two digits first and only then the last digit.
        /// </summary>
        private string GetCorrectCommentByCount(int gmTotalStars)
        {
            // Numbers ending in 10 to 20, e.g. 12 or 112, always take "баллов", whatever their last
            // digit.
            if (gmTotalStars % 100 >= 10 && gmTotalStars % 100 <= 20)
            {
                return "баллов";
            }

            // For example, 21 gives remainder 1 and "балл", 23 gives "балла", and 25 or 0 give
            // "баллов"; 112 was already caught above.
            int remainder = gmTotalStars % 10;
            Debug.Log($"All: {gmTotalStars}; Remainder: {remainder}");

            string result = string.Empty;
            
            switch (remainder)
            {
                case 1: result = "балл"; break;
                case 2: result = "балла"; break;
                case 3: result = "балла"; break;
                case 4: result = "балла"; break;
                default: result = "баллов"; break;
            }
            
            return result;
        }
    }
}
