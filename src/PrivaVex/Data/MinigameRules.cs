/*
 * Serializable list of stage rule entries, each a title plus rules text edited in a 2–20 line text
 * area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaVex.Data
{
    [System.Serializable]
    public struct MinigameRules
    {
        public List<LevelStruct> stageRules;
        
        [System.Serializable]
        public struct LevelStruct
        {
            public string title;
            [TextArea(2, 20)]
            public string rulesText;
        }
    }
}
