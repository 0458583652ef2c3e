/*
 * Serializable request pairing a session id with an integer firstTask value.
 */
namespace PrivaVex.Managers
{
    [System.Serializable]
    public struct MarkFirstTaskRequest
    {
        public string session_id;
        public int firstTask;
    }
}
