/*
 * Scene asset type that uses only BaseData's name and prefab.
 */
using UnityEngine;

namespace PrivaVex.Data
{
    [CreateAssetMenu(fileName = "SceneData")]
    public class SceneData : BaseData
    {
    }
}
