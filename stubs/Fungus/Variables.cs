// Stand-in for Fungus's flowchart variables (Variable, VariableBase<T>, IntegerVariable, BooleanVariable,
// VariableScope): components on the flowchart's GameObject holding a key, a scope and a value.
using UnityEngine;

namespace Fungus
{
    public enum VariableScope
    {
        Private,
        Public,
        Global
    }

    public class Variable : MonoBehaviour
    {
        [SerializeField] protected string key = "";
        [SerializeField] protected VariableScope scope;

        public virtual string Key { get { return key; } }

        public virtual VariableScope Scope { get { return scope; } }
    }

    public class VariableBase<T> : Variable
    {
        [SerializeField] protected T value;

        public virtual T Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    public class IntegerVariable : VariableBase<int>
    {
    }

    public class BooleanVariable : VariableBase<bool>
    {
    }
}
