// Stands in for Unity's Animator: named states per layer set up by the host, each with a length,
// an optional follow-up state and StateMachineBehaviours, advanced once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime, length;
        public bool IsName(string stateName) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        class State { public string name, next; public float length; public int layer; public StateMachineBehaviour[] behaviours; }
        class Layer { public State state; public float time; public bool entered; }

        List<State> states = new List<State>();
        List<Layer> layers = new List<Layer>();
        bool stopped;

        // Host hook: defines a state; the first state of a layer is its default. When next is set, the
        // state goes there once its normalizedTime reaches 1, otherwise it holds.
        public void AddState(string name, float length = 1f, int layer = 0, string next = null, params StateMachineBehaviour[] behaviours)
        {
            Add(new State { name = name, length = length, layer = layer, next = next, behaviours = behaviours });
        }
        void Add(State s)
        {
            states.Add(s);
            while (layers.Count <= s.layer) layers.Add(new Layer());
            if (layers[s.layer].state == null) layers[s.layer].state = s;
        }

        // A clone starts in its default states with its own copies of the behaviours.
        internal override Component CloneComponent()
        {
            Animator copy = (Animator)base.CloneComponent();
            copy.states = new List<State>();
            copy.layers = new List<Layer>();
            foreach (State s in states)
                copy.Add(new State { name = s.name, length = s.length, layer = s.layer, next = s.next, behaviours = s.behaviours.Select(b => (StateMachineBehaviour)b.CloneAsset()).ToArray() });
            return copy;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State s = states.FirstOrDefault(x => x.name == stateName && (layer < 0 || x.layer == layer));
            if (s == null) { Debug.LogWarning("Animator on '" + gameObject.name + "': state '" + stateName + "' could not be found"); return; }
            stopped = false;
            // Switches at once and calls OnStateExit and OnStateEnter inside Play, so
            // GetCurrentAnimatorStateInfo shows the new state right away. In Unity, the change and
            // these calls come with the next animator update.
            Switch(s.layer, s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }
        /// <summary>
        /// Both cross-fades ignore the duration and jump straight to the state with no blending,
        /// unlike Unity.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) { Play(stateName, layer); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) { Play(stateName, layer); }
        public void Stop() { stopped = true; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return layerIndex < layers.Count && layers[layerIndex].state != null ? Info(layers[layerIndex]) : default(AnimatorStateInfo);
        }
        static AnimatorStateInfo Info(Layer l) { return new AnimatorStateInfo { name = l.state.name, normalizedTime = l.time, length = l.state.length }; }

        void Switch(int i, State s, float time)
        {
            Layer l = layers[i];
            if (l.entered)
            {
                l.entered = false;
                Notify(i, (b, info) => b.OnStateExit(this, info, i));
                if (l.entered) return; // an OnStateExit played another state, which wins
            }
            l.state = s;
            l.time = time;
            l.entered = true;
            Notify(i, (b, info) => b.OnStateEnter(this, info, i));
        }

        void Notify(int i, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            AnimatorStateInfo info = Info(layers[i]);
            foreach (StateMachineBehaviour b in layers[i].state.behaviours)
            {
                try { call(b, info); }
                catch (Exception e) { Engine.Report(e); }
            }
        }

        internal static void UpdateAll(float dt)
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
                for (int i = 0; i < a.layers.Count; i++)
                {
                    if (a.stopped || !a.isActiveAndEnabled) break;
                    Layer l = a.layers[i];
                    if (l.state == null) continue;
                    if (!l.entered) a.Switch(i, l.state, 0f);
                    State s = l.state;
                    l.time += dt / s.length;
                    a.Notify(i, (b, info) => b.OnStateUpdate(a, info, i));
                    // The follow-up state starts at time 0 in the same frame that the old one
                    // reaches 1, with no blend, no exit time and no conditions, unlike Unity's
                    // transitions.
                    if (l.state == s && l.time >= 1f && s.next != null) a.Play(s.next, i);
                }
        }
    }
}
