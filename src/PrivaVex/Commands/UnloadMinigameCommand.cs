using Fungus;
using UnityEngine;

namespace PrivaVex.Commands
{
    /// <summary>
    /// Adds nothing to Command.
    /// </summary>
    [CommandInfo("CL custom commands", "Unload CL Minigame", "Unload CL Minigame")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class UnloadMinigameCommand : Command
    {
    }
}
