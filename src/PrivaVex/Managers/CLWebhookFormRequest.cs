/*
 * Serializable request body carrying session id, score, attempts, time spent, trainer name, extra
 * info and achievements.
 */
namespace PrivaVex.Managers
{
    [System.Serializable]
    public struct CLWebhookFormRequest
    {
        public string session_id;
        public int score;
        public int attempts_num;
        public string additional_info;
        public int time_spent;
        public string trainer_name;
        public string[] achievement;
    }
}
