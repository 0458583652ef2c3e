/*
 * Fungus command that, when entered, calls Webhook on the WebManager looked up through CoreCL; it
 * does nothing else.
 */
using Fungus;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Open Certificate Command", "Open Certificate Command")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class OpenCertificateCommand : Command
    {
        #region Overrides of Command

        public override void OnEnter()
        {
            ((WebManager)CoreCL.Instance.GetManager(typeof(WebManager))).Webhook();
        }

        #endregion
    }
}
