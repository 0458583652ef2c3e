/*
 * Character asset holding the in-game name, colour, Spine skeleton and fallback idle and lipsync
 * animation names. Skeleton returns the skeleton data. When a prefab is set and has a
 * SkeletonGraphic in its children, it reads the skeleton data from there and stores it back into
 * the asset's field. Otherwise it returns the stored field.
 */
using Spine.Unity;
using UnityEngine;

namespace PrivaVex.Data
{
    [CreateAssetMenu(fileName = "CharacterData")]
    public class CharacterData : BaseData
    {
        [SerializeField] private string inGameName;
        [SerializeField] private Color characterColor;
        [SerializeField] private SkeletonDataAsset _skeletonDataAsset;

        /// <summary>
        /// The SpineAnimation attribute fills the inspector's choices from the clips of the
        /// skeleton in _skeletonDataAsset.
        /// </summary>
        [SerializeField]
        [SpineAnimation(dataField: nameof(_skeletonDataAsset))]
        private string fallbackIdleAnimation;

        [SerializeField]
        [SpineAnimation(dataField: nameof(_skeletonDataAsset))]
        private string fallbackLipsyncAnimation;

        public string InGameName => inGameName;
        public Color CharacterColor => characterColor;
        public string FallBackIdleAnimation => fallbackIdleAnimation;
        public string FallbackLipsyncAnimation => fallbackLipsyncAnimation;

        /// <summary>
        /// With no prefab, or a prefab without a SkeletonGraphic, the field set in the inspector is
        /// returned unchanged.
        /// </summary>
        public SkeletonDataAsset Skeleton()
        {
            if (!objectPrefab)
                return _skeletonDataAsset;

            // The prefab's skeleton overwrites the stored field, so later calls return it even if
            // the prefab is removed.
            if (objectPrefab.GetComponentInChildren<SkeletonGraphic>())
                _skeletonDataAsset = objectPrefab.GetComponentInChildren<SkeletonGraphic>().skeletonDataAsset;

            return _skeletonDataAsset;
        }
    }
}
