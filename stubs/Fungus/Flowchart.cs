// Stand-in for Fungus's flowchart engine (Flowchart, Block, Command, CommandInfoAttribute, CallMode):
// a flowchart's blocks and variables are components on its GameObject; a block runs its commands in
// order as a coroutine on the flowchart, each command going on when it calls Continue().
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public enum CallMode
    {
        Stop,
        Continue,
        WaitUntilFinished
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        // Editor menu information only.
        public CommandInfoAttribute(string category, string commandName, string helpText, int priority = 0)
        {
        }
    }

    public class Flowchart : MonoBehaviour
    {
        [SerializeField] protected string localizationId = "";

        protected List<string> hideCommands = new List<string>();

        static readonly List<Flowchart> cachedFlowcharts = new List<Flowchart>();

        public static List<Flowchart> CachedFlowcharts { get { return cachedFlowcharts; } }

        internal string LocalizationId { get { return localizationId; } }

        // Gives every block and command on this GameObject without an id the next free one.
        protected virtual void Awake()
        {
            int next = 0;
            foreach (Block block in GetComponents<Block>()) next = Math.Max(next, block.ItemId + 1);
            foreach (Command command in GetComponents<Command>()) next = Math.Max(next, command.ItemId + 1);
            foreach (Component c in GetComponents<Component>())
            {
                if (c is Block block && block.ItemId == -1) block.ItemId = next++;
                else if (c is Command command && command.ItemId == -1) command.ItemId = next++;
            }
        }

        protected virtual void OnEnable()
        {
            if (!cachedFlowcharts.Contains(this)) cachedFlowcharts.Add(this);
        }

        protected virtual void OnDisable()
        {
            cachedFlowcharts.Remove(this);
        }

        public virtual bool ExecuteBlock(Block block, int commandIndex = 0, Action onComplete = null)
        {
            if (block == null)
            {
                Debug.LogError("Block must not be null");
                return false;
            }
            // Unlike Fungus, which refuses a block from another GameObject with an error and warns
            // when the block is already running, this stub accepts a block from any flowchart and
            // turns a running block away without a message.
            if (block.IsExecuting()) return false;
            StartCoroutine(block.Execute(commandIndex, onComplete));
            return true;
        }

        public virtual Block FindBlock(string blockName)
        {
            foreach (Block block in GetComponents<Block>())
                if (block.BlockName == blockName) return block;
            return null;
        }

        public Variable GetVariable(string key)
        {
            foreach (Variable variable in GetComponents<Variable>())
                if (variable.Key == key) return variable;
            return null;
        }

        public virtual string[] GetVariableNames()
        {
            var names = new List<string>();
            foreach (Variable variable in GetComponents<Variable>()) names.Add(variable.Key);
            return names.ToArray();
        }

        public virtual void SetIntegerVariable(string key, int value)
        {
            if (GetVariable(key) is IntegerVariable variable) variable.Value = value;
            else Debug.LogWarning("Integer variable " + key + " not found.");
        }

        public virtual void SetBooleanVariable(string key, bool value)
        {
            if (GetVariable(key) is BooleanVariable variable) variable.Value = value;
            else Debug.LogWarning("Boolean variable " + key + " not found.");
        }
    }

    public class Block : MonoBehaviour
    {
        [SerializeField] protected string blockName = "New Block";
        [SerializeField] protected List<Command> commandList = new List<Command>();
        [SerializeField] protected int itemId = -1;

        bool executing;
        bool stopRequested;

        public virtual string BlockName
        {
            get { return blockName; }
            set { blockName = value; }
        }

        public virtual List<Command> CommandList { get { return commandList; } }

        public virtual int ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        internal Command ActiveCommand { get; private set; }

        public bool IsExecuting() { return executing; }

        // As in Fungus, a block gives its commands their parent and index when it wakes.
        void Awake()
        {
            for (int i = 0; i < commandList.Count; i++)
                if (commandList[i] != null)
                {
                    commandList[i].ParentBlock = this;
                    commandList[i].CommandIndex = i;
                }
        }

        public virtual Flowchart GetFlowchart()
        {
            return GetComponent<Flowchart>();
        }

        public virtual IEnumerator Execute(int commandIndex = 0, Action onComplete = null)
        {
            if (executing)
            {
                Debug.LogWarning(BlockName + " is already executing.");
                yield break;
            }
            executing = true;
            stopRequested = false;

            for (int index = commandIndex; !stopRequested && index >= 0 && index < commandList.Count; index++)
            {
                Command command = commandList[index];
                if (command == null || !command.enabled) continue;
                command.ParentBlock = this;
                command.CommandIndex = index;
                command.IsExecuting = true;
                ActiveCommand = command;
                command.OnEnter();
                // A Continue() inside OnEnter has already cleared IsExecuting: go on in this frame.
                while (command.IsExecuting && !stopRequested) yield return null;
                command.IsExecuting = false;
                ActiveCommand = null;
            }

            ActiveCommand = null;
            executing = false;
            stopRequested = false;
            onComplete?.Invoke();
        }

        public virtual void StartExecution()
        {
            GetFlowchart().StartCoroutine(Execute());
        }

        public virtual void Stop()
        {
            if (!executing) return;
            if (ActiveCommand != null) ActiveCommand.IsExecuting = false;
            stopRequested = true;
        }
    }

    public class Command : MonoBehaviour
    {
        [SerializeField] protected int itemId = -1;

        public virtual Block ParentBlock { get; set; }

        public virtual int ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public int CommandIndex { get; internal set; }

        public bool IsExecuting { get; internal set; }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void Continue()
        {
            if (!IsExecuting || ParentBlock == null || ParentBlock.ActiveCommand != this) return;
            IsExecuting = false;
            OnExit();
        }

        public virtual void StopParentBlock()
        {
            OnExit();
            if (ParentBlock != null) ParentBlock.Stop();
        }

        public virtual Flowchart GetFlowchart()
        {
            Flowchart flowchart = GetComponent<Flowchart>();
            if (flowchart == null && ParentBlock != null) flowchart = ParentBlock.GetFlowchart();
            return flowchart;
        }

        public virtual string GetFlowchartLocalizationId()
        {
            Flowchart flowchart = GetFlowchart();
            if (flowchart == null) return "";
            return string.IsNullOrEmpty(flowchart.LocalizationId) ? flowchart.gameObject.name : flowchart.LocalizationId;
        }

        public virtual string GetSummary()
        {
            return "";
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }

        public virtual void GetConnectedBlocks(ref List<Block> connectedBlocks)
        {
        }
    }
}
