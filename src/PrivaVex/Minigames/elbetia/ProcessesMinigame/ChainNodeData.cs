/*
 * Holds one drawn link between two answer buttons: the drawer instance that shows its line, and
 * the two buttons it joins, all fixed at construction.
 */
using PrivaVex.Minigames.QuizBase;
using PrivaVex.Minigames.elbetia.ProcessesProperties;

namespace PrivaVex.Minigames.elbetia.ProcessesMinigame
{
    public class ChainNodeData
    {
        public readonly LineChainDrawer ChainDrawer;
        public readonly AnswerButton FirstPoint, SecondPoint;
        
        public ChainNodeData(LineChainDrawer chainDrawer, AnswerButton firstPoint, AnswerButton secondPoint)
        {
            ChainDrawer = chainDrawer;
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
        }
    }
}
