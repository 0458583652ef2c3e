/*
 * Each frame, once the core reports the game ready, records whether the primary mouse button is
 * held and converts a screen position into world space through the main camera. Update relies on
 * Init having cached the CameraManager.
 */
using UnityEngine;

namespace PrivaVex.Managers
{
    public class ControlsManager : ManagerCL
    {
        private CameraManager _cameraManager;
        
        internal bool mouseButtonDown;
        internal Vector3 mousePosition;

        public override System.Collections.IEnumerator Init(CoreCL core)
        {
            yield return base.Init(core);
            _cameraManager = (CameraManager)CoreCL.Instance.GetManager(typeof(CameraManager));
        }

        private void Update()
        {
            if (CoreCL.Instance == null ||
                !CoreCL.Instance.GameReady)
            {
                return;
            }

            mouseButtonDown = Input.GetMouseButton(0);
            // Touch takes priority: with any finger down, the first touch sets the position,
            // otherwise the mouse does. For example, a touch at screen (100, 200) is mapped
            // through the main camera's ScreenToWorldPoint.
            mousePosition = Input.touchCount > 0 ?
                _cameraManager.MainCamera.ScreenToWorldPoint(Input.touches[0].position) :
                _cameraManager.MainCamera.ScreenToWorldPoint(Input.mousePosition);
        }
    }
}
