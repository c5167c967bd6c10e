// Stand-in for Fungus's Invoke Event command, as the title's language block uses it: calls what is
// wired to it, then goes on.
using UnityEngine.Events;

namespace Fungus
{
    public class InvokeEvent : Command
    {
        public UnityEvent invoke;

        public override void OnEnter()
        {
            invoke.Invoke();
            Continue();
        }
    }
}
