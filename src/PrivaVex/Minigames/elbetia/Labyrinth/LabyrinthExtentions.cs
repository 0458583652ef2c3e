/*
 * Converts labyrinth directions to Russian words and expands step-counted moves into flat lists of
 * single-step directions. Both list overloads repeat each direction by its stepsAmount, so Right
 * with 3 steps yields three Right entries, and zero or negative steps add nothing.
 */
using System;
using System.Collections.Generic;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    using Direction = global::Direction;

    public static class LabyrinthExtentions
    {
        /// <summary>
        /// Any value outside the five listed directions throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToText(this Direction direction)
        {
            return direction switch
            {
                Direction.Up => "вверх",
                Direction.Right => "вправо",
                Direction.Down => "вниз",
                Direction.Left => "влево",
                Direction.Do => "действие",
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public static List<Direction> ToDirectionList(this List<LabyrinthCodeElement.MoveData> directions)
        {
            List<Direction> result = new List<Direction>();
            foreach (LabyrinthCodeElement.MoveData directionData in directions)
            {
                for (int i = 0; i < directionData.stepsAmount; i++) result.Add(directionData.dir);
            }
            return result;
        }

        public static List<Direction> ToDirectionList(this List<LabyrinthCodeElement> commands)
        {
            List<Direction> result = new List<Direction>();
            foreach (LabyrinthCodeElement command in commands)
            {
                // GetCurrentData is read again on every step, both for the loop bound and for the
                // added direction.
                for (int i = 0; i < command.GetCurrentData().stepsAmount; i++) result.Add(command.GetCurrentData().dir);
            }
            return result;
        }
    }
}
