// Stand-in for the Unity engine's Animator (no engine here, nothing animates): it keeps the parameters set so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        public List<string> trueBools = new List<string>();
        public List<string> triggers = new List<string>();

        public void SetBool(string name, bool value)
        {
            trueBools.Remove(name);
            if (value)
                trueBools.Add(name);
        }

        public bool GetBool(string name) { return trueBools.Contains(name); }

        public void SetTrigger(string name) { triggers.Add(name); }
    }
}
