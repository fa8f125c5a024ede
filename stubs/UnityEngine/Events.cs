// Stands in for UnityEngine.Events: UnityAction and UnityEvent (listeners run in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        internal List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }

        // A copy whose listeners are bound to the mapped targets (Instantiate's copy of each).
        internal UnityEvent Remapped(Func<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = listeners.ConvertAll(l => l.Target is Object t && !ReferenceEquals(map(t), t)
                ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map(t), l.Method) : l);
            return copy;
        }
    }
}
