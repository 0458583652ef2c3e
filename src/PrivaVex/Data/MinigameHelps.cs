/*
 * Serializable wrapper around a list of help strings named stageHelps.
 */
using System.Collections.Generic;

namespace PrivaVex.Data
{
    [System.Serializable]
    public struct MinigameHelps
    {
        public List<string> stageHelps;
    }
}
