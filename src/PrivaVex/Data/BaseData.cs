/*
 * Base ScriptableObject for data assets that pair a display name with a prefab.
 */
using UnityEngine;

namespace PrivaVex.Data
{
    public class BaseData : ScriptableObject
    {
        [SerializeField] protected string objectName;
        [SerializeField] protected GameObject objectPrefab;
            
        public string ObjectName => objectName;
        public GameObject ObjectPrefab => objectPrefab;
    }
}
