/*
 * Stores a labyrinth minigame's expected solution as an inspector-editable asset: an ordered list
 * of direction and step-count moves.
 */
using PrivaVex.Data;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    [CreateAssetMenu(menuName = "Minigames/LabyrinthData", fileName = "LabyrinthData")]
    public class LabyrinthData : MinigameData
    {
        public List<LabyrinthCodeElement.MoveData> RightCommands = new List<LabyrinthCodeElement.MoveData>();
    }

}
