// Stand-in for Fungus, written from the game's calls: a Flowchart holds Blocks (components on its
// object) that run their Commands in order; a command ends with Continue or StopParentBlock, and
// JumpToCommandIndex moves the block to another command at once. ExecuteBlock by name, or by
// block with a start index and a callback when the block ends (a stopped block does not call
// back; StartExecution restarts it with the same callback). Messages start the blocks that listen
// for them; variables are assigned with Apply. Say writes its text through its SayDialog's Writer
// and waits for a click (DialogInput); the writer's WriterEndAllDialogsEvent is raised when a run
// of lines is over. BlockSignals.OnCommandExecute is raised for each command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText) { }
    }

    public static class BlockSignals
    {
        public delegate void CommandExecuteHandler(Block block, Command command, int commandIndex, int maxCommandIndex);

        public static event CommandExecuteHandler OnCommandExecute;

        static BlockSignals() => Host.ResetHooks += () => OnCommandExecute = null;

        public static void DoCommandExecute(Block block, Command command, int commandIndex, int maxCommandIndex) =>
            OnCommandExecute?.Invoke(block, command, commandIndex, maxCommandIndex);
    }

    public enum SetOperator
    {
        Assign,
        Negate,
        Add,
        Subtract,
        Multiply,
        Divide
    }

    public class Variable : MonoBehaviour
    {
        [SerializeField] protected string key = "";
        public object Value { get; private set; }

        public string Key => key;

        // The scripts only assign.
        public void Apply(SetOperator setOperator, object value)
        {
            if (setOperator != SetOperator.Assign) throw new NotSupportedException(setOperator.ToString());
            Value = value;
        }
    }

    public class Flowchart : MonoBehaviour
    {
        public Block FindBlock(string blockName) => GetComponents<Block>().FirstOrDefault(b => b.BlockName == blockName);

        public bool ExecuteBlock(string blockName)
        {
            var block = FindBlock(blockName);
            if (block == null)
            {
                Debug.LogError($"Block {blockName} does not exist");
                return false;
            }

            return ExecuteBlock(block);
        }

        // A block that is already running refuses (Execute says so) and false is returned.
        public bool ExecuteBlock(Block block, int commandIndex = 0, Action onComplete = null)
        {
            bool idle = !block.IsExecuting();
            StartCoroutine(block.Execute(commandIndex, onComplete));
            return idle;
        }

        public List<Block> GetExecutingBlocks() => GetComponents<Block>().Where(b => b.IsExecuting()).ToList();

        public void SendFungusMessage(string message)
        {
            foreach (var block in GetComponents<Block>().Where(b => b.ExecuteOnMessage == message)) ExecuteBlock(block);
        }

        public Variable GetVariable(string key) => GetComponents<Variable>().FirstOrDefault(v => v.Key == key);
    }

    public class Block : MonoBehaviour
    {
        private static int _runs;
        [SerializeField] protected string blockName = "New Block";
        [SerializeField] protected string executeOnMessage = "";
        [SerializeField] protected List<Command> commandList = new List<Command>();
        private int _currentRun;
        private Action _lastOnComplete;

        public string BlockName => blockName;
        public string ExecuteOnMessage => executeOnMessage;
        public List<Command> CommandList => commandList;
        public Command ActiveCommand { get; private set; }
        public int JumpToCommandIndex { get; set; } = -1;

        public bool IsExecuting() => _currentRun != 0;

        public IEnumerator Execute(int commandIndex = 0, Action onComplete = null)
        {
            if (IsExecuting())
            {
                Debug.LogWarning($"{blockName} cannot be called/executed, it is already running.");
                yield break;
            }

            int run = _currentRun = ++_runs;
            _lastOnComplete = onComplete;
            JumpToCommandIndex = -1;
            for (int i = commandIndex; i >= 0 && i < commandList.Count;)
            {
                var command = commandList[i];
                command.ParentBlock = this;
                command.CommandIndex = i;
                command.IsExecuting = true;
                ActiveCommand = command;
                BlockSignals.DoCommandExecute(this, command, i, commandList.Count);
                command.OnEnter();
                while (_currentRun == run && command.IsExecuting && JumpToCommandIndex < 0) yield return null;
                if (_currentRun != run) yield break;
                command.IsExecuting = false;
                i = JumpToCommandIndex >= 0 ? JumpToCommandIndex : i + 1;
                JumpToCommandIndex = -1;
            }

            _currentRun = 0;
            ActiveCommand = null;
            onComplete?.Invoke();
        }

        public void Stop()
        {
            if (ActiveCommand != null) ActiveCommand.IsExecuting = false;
            ActiveCommand = null;
            _currentRun = 0;
        }

        /// <summary>Runs the block again from a command, with the callback of its last run.</summary>
        public void StartExecution(int commandIndex) => GetComponent<Flowchart>().ExecuteBlock(this, commandIndex, _lastOnComplete);
    }

    public class Command : MonoBehaviour
    {
        public Block ParentBlock { get; set; }
        public int CommandIndex { get; set; }
        public bool IsExecuting { get; set; }

        // A command that does not override this never continues.
        public virtual void OnEnter() { }

        public virtual void Continue()
        {
            if (ParentBlock != null && ParentBlock.ActiveCommand == this) IsExecuting = false;
        }

        public virtual void StopParentBlock()
        {
            if (ParentBlock != null && ParentBlock.ActiveCommand == this) ParentBlock.Stop();
        }

        public virtual Color GetButtonColor() => Color.white;

        public virtual string GetSummary() => "";
    }

    public class Say : Command
    {
        [SerializeField] protected string storyText = "";
        [SerializeField] protected AudioClip voiceOverClip;
        [SerializeField] protected SayDialog setSayDialog;

        public override void OnEnter()
        {
            var sayDialog = setSayDialog != null ? setSayDialog : SayDialog.GetSayDialog();
            sayDialog.Say(storyText, voiceOverClip, () =>
            {
                // The run of lines ends when the next command is not a line, or there is none.
                if (ParentBlock.ActiveCommand == this &&
                    (CommandIndex + 1 >= ParentBlock.CommandList.Count || !(ParentBlock.CommandList[CommandIndex + 1] is Say)))
                    sayDialog.Writer.WriterEndAllDialogsEvent.Invoke();
                Continue();
            });
        }
    }

    public class SayDialog : MonoBehaviour
    {
        [SerializeField] protected GameObject nameTextGO;
        [SerializeField] protected SuperTextMesh storyText;
        protected Writer writer;

        protected SuperTextMesh NameText => nameTextGO.GetComponent<SuperTextMesh>();
        public Writer Writer => writer != null ? writer : writer = GetComponent<Writer>();

        public static SayDialog GetSayDialog() => FindObjectOfType<SayDialog>();

        protected virtual void Awake() => writer = GetComponent<Writer>();

        protected virtual void Start() { }

        public virtual void Say(string text, AudioClip voiceOverClip, Action onComplete)
        {
            if (voiceOverClip != null && WriterAudio.TargetAudioSource != null) WriterAudio.TargetAudioSource.PlayOneShot(voiceOverClip);
            Writer.Write(storyText, text, onComplete);
        }
    }

    public class Writer : MonoBehaviour
    {
        public float writingSpeed = 60;
        public UnityEvent WriterEndAllDialogsEvent = new UnityEvent();
        private SuperTextMesh _target;
        private string _text = "";
        private float _shown;
        private bool _typing;
        private Action _onComplete;

        public bool IsWaitingForInput { get; private set; }

        // A new line replaces the one being written or waited on.
        public void Write(SuperTextMesh target, string text, Action onComplete)
        {
            _target = target;
            _text = text;
            _shown = 0;
            _typing = true;
            IsWaitingForInput = false;
            _onComplete = onComplete;
            Show();
        }

        private void Update()
        {
            if (!_typing) return;
            _shown += writingSpeed * Time.deltaTime;
            if (_shown >= _text.Length) FinishTyping();
            Show();
        }

        private void FinishTyping()
        {
            _shown = _text.Length;
            _typing = false;
            IsWaitingForInput = true;
        }

        private void Show()
        {
            if (_target != null) _target.text = _text.Substring(0, Math.Min(_text.Length, (int)_shown));
        }

        /// <summary>A click: completes the line being written, or ends the line waiting for it.</summary>
        public void OnNextLineEvent()
        {
            if (_typing)
            {
                FinishTyping();
                Show();
            }
            else if (IsWaitingForInput)
            {
                IsWaitingForInput = false;
                var onComplete = _onComplete;
                _onComplete = null;
                onComplete?.Invoke();
            }
        }
    }

    public class WriterAudio : MonoBehaviour
    {
        [SerializeField] protected AudioSource targetAudioSource;

        /// <summary>The source the voice-over of the line being said plays on.</summary>
        public static AudioSource TargetAudioSource { get; private set; }

        private void OnEnable() => TargetAudioSource = targetAudioSource;
    }

    /// <summary>Passes a click of the left mouse button to the say dialog's writer.</summary>
    public class DialogInput : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetMouseButtonDown(0)) GetComponent<SayDialog>().Writer.OnNextLineEvent();
        }
    }
}
