/*
 * Serializable wrapper holding a single string field named link.
 */
namespace PrivaVex.Managers
{
    [System.Serializable]
    public struct Link
    {
        public string link;
    }
}
