/*
 * Finds a Camera on this object or its children during Init and keeps it in MainCamera before
 * running the base initialization.
 */
using System.Collections;
using UnityEngine;

namespace PrivaVex.Managers
{
    public class CameraManager : ManagerCL
    {
        internal Camera MainCamera;
        public override IEnumerator Init(CoreCL core)
        {
            MainCamera = GetComponentInChildren<Camera>();
            return base.Init(core);
        }
    }
}
