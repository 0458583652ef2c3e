/*
 * Holds the segments of one chain, each joining two answer buttons. It answers three questions:
 * whether a button is on the chain, which button is leftmost, and whether an ordered pair is
 * already linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames.elbetia.ProcessesMinigame;
using PrivaVex.Minigames.QuizBase;
using UnityEngine;

namespace PrivaVex.Minigames.elbetia.GroupProcessesMinigame
{
    [Serializable]
    public class LongChainData
    {
        /// <summary>
        /// The reference is readonly but the list is not, so callers clear it directly.
        /// </summary>
        public readonly List<ChainNodeData> Chains = new List<ChainNodeData>();

        /// <summary>
        /// Returns this chain through the out parameter when either end of any node equals the
        /// button, and null otherwise.
        /// </summary>
        public bool ChainHasElement(AnswerButton btn, out LongChainData resultChain)
        {
            foreach (ChainNodeData node in Chains)
            {
                if (node.FirstPoint.Equals(btn) || node.SecondPoint.Equals(btn))
                {
                    resultChain = this;
                    return true;
                }
            }

            resultChain = null;
            return false;
        }

        /// <summary>
        /// Scans only each node's FirstPoint; because the drawer stores the left button first, the
        /// leftmost FirstPoint is the chain's leftmost button. On an empty chain, Chains[0] throws.
        /// </summary>
        public AnswerButton GetStartPoint()
        {
            AnswerButton result = Chains[0].FirstPoint;
            foreach (ChainNodeData node in Chains)
            {
                if (node.FirstPoint.transform.position.x < result.transform.position.x)
                {
                    result = node.FirstPoint;
                }
            }
            Debug.Log($"Start point in chain with answer {result.AnswerText}");
            return result;
        }
        /// <summary>
        /// Order matters: a pair matches only when btn1 is the node's FirstPoint and btn2 its
        /// SecondPoint.
        /// </summary>
        public bool HasChainBetween(AnswerButton btn1, AnswerButton btn2)
        {
            return Chains.Any(x => x.FirstPoint.Equals(btn1) && x.SecondPoint.Equals(btn2));
        }
        
        public void AddChainElement(ChainNodeData elem)
        {
            Chains.Add(elem);
        }

        public void RemoveChainElement(ChainNodeData elem)
        {
            Chains.Remove(elem);
        }
    }
}
