/*
 * Bootstraps the game. Awake sets up input and DOTween, then a coroutine registers every ManagerCL
 * on this object or its children under its concrete type and initializes them one after another.
 * After that, GameReady turns true and a start event is sent. Other code reaches managers through
 * the static Instance and GetManager. The class also maps a raw result to a band from 1 to 3,
 * which GetScore returns.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrivaVex.Managers;
using Spine.Unity;
using UnityEngine;
using YG;
using Object = UnityEngine.Object;

namespace PrivaVex
{
    public class CoreCL : MonoBehaviour
    {
        [Header("Trainer settings")] 
        public TrainerNames selectedClass;

        [Header("Main build settings")] 
        public BuildType buildType;

        public bool fakeSessionId;
        public bool metricaEnabled;

        internal bool GameReady = false;
        internal static CoreCL Instance { get; set; }

        [Header("Core Settings")]
        Dictionary<System.Type, ManagerCL> _managers = new Dictionary<System.Type, ManagerCL>();
        public static bool GamePaused;

        int _score;

        public bool cheatMenuOpened = false;
        public bool offline = false;

        public void Awake()
        {
            // Only the first CoreCL becomes Instance; a later one still runs its own Awake and
            // Init but cannot be reached through Instance.
            if (Instance == null) Instance = this;

            Input.multiTouchEnabled = false;
            DOTween.Init();

            _screenOrientationChangeObserver = new ScreenOrientationChangeObserver(Screen.orientation);
            StartCoroutine(Init());
        }

        private ScreenOrientationChangeObserver _screenOrientationChangeObserver;

        private void Update()
        {
            _screenOrientationChangeObserver.Check();
        }


        IEnumerator Init()
        {
            GameReady = false;
            // StartCoroutine runs this method up to its first yield at once, so the dictionary is
            // filled during Awake. Add throws if two managers share a concrete type.
            foreach (ManagerCL manager in GetComponentsInChildren<ManagerCL>())
                _managers.Add(manager.GetType(), manager);

            foreach (ManagerCL manager in _managers.Values)
            {
                // Each manager's Init receives this instance, and its result is yielded before the
                // next manager starts.
                yield return manager.Init(this);
            }

            InitCompleted();
        }

        public void Quit()
        {
            Application.Quit();
        }


        void InitCompleted()
        {
            GameReady = true;
            YandexMetrica.Send("game_started");
        }

        internal ManagerCL GetManager(System.Type type)
        {
            // Lookup is by exact type and throws KeyNotFoundException for a type that was never
            // registered.
            return _managers[type];
        }

        internal void ChangeScore(int currentScore)
        {
            // Cases are tried top to bottom, so the "at most 8" arm only sees 1 to 8. Example:
            // junior with 11 gives 3, and with 9, 13 or 0 gives 2. The other class with 11 gives 1
            // and with 14 gives 3.
            if (selectedClass == TrainerNames.junior)
            {
                switch (currentScore)
                {
                    case <= 0:
                        _score = 2;
                        break;
                    case <= 8:
                        _score = 1;
                        break;
                    case > 8 and <= 10:
                        _score = 2;
                        break;
                    case > 10 and <= 12:
                        _score = 3;
                        break;
                    default:
                        _score = 2;
                        break;
                }
            }
            else
            {
                switch (currentScore)
                {
                    case <= 0:
                        _score = 2;
                        break;
                    case <= 11:
                        _score = 1;
                        break;
                    case > 11 and <= 13:
                        _score = 2;
                        break;
                    case > 13 and <= 15:
                        _score = 3;
                        break;
                    default:
                        _score = 2;
                        break;
                }
            }

            Debug.Log(_score);
        }

        internal int GetScore()
        {
            return _score;
        }
    }
}
