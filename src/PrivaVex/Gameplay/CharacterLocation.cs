/*
 * Registers a character placed in a scene with the shared character controller while the object is
 * enabled, and converts its position into a pivot running from 0 to 1 across the location. Awake
 * fills in missing references from the hierarchy. OnEnable defers registration to a coroutine that
 * waits for the game to be ready. OnDisable unregisters straight away.
 */
using PrivaVex.Data;
using Spine.Unity;
using System.Collections;
using UnityEngine;
namespace PrivaVex.Gameplay
{
    public class CharacterLocation : MonoBehaviour
    {
        #region Constants
        private const float VerticalBorder = 100f;
        private const float HorizontalBorder = 600f; 
        #endregion Constants

        #region Public variables
        [SerializeField] internal CharacterData data;
        [SerializeField] internal SkeletonGraphic _graphic;
        [SerializeField] internal SceneCL scene;
        [SerializeField] internal RectTransform cameraPivot;
        #endregion Public variables
        #region Methods
        /// <summary>
        /// Only references left empty in the inspector are looked up: the graphic among children,
        /// and the scene among parents, including inactive ones because of the true argument.
        /// </summary>
        private void Awake()
        {
            if(_graphic == null)
            {
                _graphic = GetComponentInChildren<SkeletonGraphic>();
            }
            if(scene == null)
            {
                scene = GetComponentInParent<SceneCL>(true);
            }
        }
        private void OnEnable()
        {
            // Registration waits in a coroutine because the controller may still be initialising
            // when this object is enabled.
            StartCoroutine(WaitForCharacterController());
        }
        private void OnDisable()
        {
            CharactersController.Instance.GetCharacter(data).DisableLocationCharacter(this);
        }
        /// <summary>
        /// Calculate the x and y of pivot character (0,0) - (1,1) 
        /// </summary>
        internal Vector2 GetPivotPosition()
        {
            //size of whole location
            var locationSize = scene.GetComponent<RectTransform>().sizeDelta;
            //coef for 100 pixels
            float coefX = locationSize.x / VerticalBorder;
            float coefY = locationSize.y / VerticalBorder;
            // The vertical coordinate adds the camera pivot's local y, so the pivot is measured
            // with the camera offset included.
            var position = new Vector2(
                transform.localPosition.x,
                transform.localPosition.y + cameraPivot.transform.localPosition.y);
            // Local positions are measured from the location's centre, so adding half the size
            // measures from the left or bottom edge.
            float fromEdgeX;
            if(position.x > 0)
            {
                fromEdgeX = position.x + (locationSize.x / 2);
            }
            else
            {
                fromEdgeX = (locationSize.x / 2) + position.x;
            }
            float fromEdgeY;
            if(position.y > 0)
            {
                fromEdgeY = position.y + (locationSize.y / 2);
            }
            else
            {
                fromEdgeY = (locationSize.y / 2) + position.y;
            }
            // Dividing by size/100 and then by 100 normalises by the full size. For example, with
            // width 1000 and x = 250: fromEdgeX = 750, coefX = 10, calcX = 750 / 10 / 100 = 0.75.
            float calcX = fromEdgeX / coefX / VerticalBorder;
            float calcY = fromEdgeY / coefY / VerticalBorder;
            var pivot = new Vector2(calcX, calcY);
            return pivot;
        }
        internal float GetXPosition()
        {
            return transform.localPosition.x;
        }
        #endregion Methods

        private IEnumerator WaitForCharacterController()
        {
            // GameReady is checked once per frame until it turns true.
            while (!CoreCL.Instance.GameReady) { yield return null; } //wait tyll CharactersController is not finish initialization
            CharactersController.Instance.GetCharacter(data).EnableLocationCharacter(this);
        }
    }
}
