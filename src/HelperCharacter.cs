/*
 * Holds character data and, on Awake, picks up the first SkeletonGraphic in this object or its
 * children.
 */
using Spine.Unity;
using UnityEngine;

public class HelperCharacter : MonoBehaviour
{
    public PrivaVex.Data.CharacterData _data;
    public SkeletonGraphic _skeleton;
    
    private void Awake()
    {
        _skeleton = GetComponentInChildren<SkeletonGraphic>();
        
    }
}
