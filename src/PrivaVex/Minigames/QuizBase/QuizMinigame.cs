/*
 * Defines the round flow for quiz minigames built on MinigameCl. Subclasses override
 * NextRoundPresence and StartRound and set ThereIsWrongAnswers. While that flag is set,
 * EndMinigame counts an attempt and replays the round instead of ending. StartRound ends the game
 * once the attempt counter passes the configured limit.
 */
using DG.Tweening;
using PrivaVex.Gameplay;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.QuizBase
{
    public class QuizMinigame : MinigameCl
    {
        [SerializeField] protected Button _checkAnswerButton;

        protected bool ThereIsWrongAnswers = false;

        #region acts
        protected virtual bool NextRoundPresence()
        {
            // The base reports no further rounds, so StartNextRound ends the minigame unless a
            // subclass overrides this.
            return false;
        }
        protected virtual bool StartRound()
        {
            // Strictly greater: with a limit of 2, a counter of 2 still starts the round and 3
            // ends the minigame.
            if (_currentAttempt > _data.AttemptsToShowRightAnswersAndEndMG)
            {
                EndMinigame();
                return false;
            }

            return true;
        }
        protected void StartNextRound()
        {
            IncreaseStage();

            if (NextRoundPresence() == true)
            {
                StartRound();
            }
            else
                EndMinigame();
        }

        protected override IEnumerator ShowRightAnswers()
        {
            Debug.Log("Отображение правильных ответов");
            IncreaseAttempt();

            yield return null;
            StartNextRound();
        }
        protected override void EndMinigame()
        {
            if (ThereIsWrongAnswers)
            {
                IncreaseAttempt();
                InformError();

                // Cleared before StartRound, so if StartRound ends the game, this override falls
                // through to base.EndMinigame instead of retrying again.
                ThereIsWrongAnswers = false;
                StartRound();
            }
            else
                base.EndMinigame();
        }
        #endregion

        protected void Randomize<T>(List<T> list)
        {
            // Fisher–Yates shuffle. The integer Random.Range excludes its upper bound, so i + 1
            // lets an element stay in place. Lists with zero or one item are unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int randomIndex = UnityEngine.Random.Range(0, i + 1);
                T value = list[randomIndex];
                list[randomIndex] = list[i];
                list[i] = value;
            }
        }
    }
}
