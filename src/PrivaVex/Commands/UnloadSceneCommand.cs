using Fungus;
using UnityEngine;

namespace PrivaVex.Commands
{
    /// <summary>
    /// Adds nothing to Command.
    /// </summary>
    [CommandInfo("CL custom commands", "Unload CL Scene", "Unload CL Scene")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class UnloadSceneCommand : Command
    {
    }
}
