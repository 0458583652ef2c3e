/*
 * Base class for managers. Init yields one frame by default, StartManager waits for the core's
 * GameReady flag, and derived managers reuse WaitForGameReady to hold work until then.
 */
using UnityEngine;

namespace PrivaVex.Managers
{
    public class ManagerCL: MonoBehaviour
    {
        public virtual System.Collections.IEnumerator Init(CoreCL core)
        {
            yield return null;
        }

        internal virtual System.Collections.IEnumerator StartManager()
        {
            yield return WaitForGameReady();
        }

        protected System.Collections.IEnumerator WaitForGameReady()
        {
            
            // Checks once at the end of every frame; if the game is already ready, it finishes
            // without waiting.
            while (!CoreCL.Instance.GameReady)
                yield return new WaitForEndOfFrame();
        }
    }
}
