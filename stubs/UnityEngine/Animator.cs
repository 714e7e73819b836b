// Stand-in for Unity's Animator: Play(state) starts the state's clip; a clip's length and its animation
// events (method names, called like SendMessage on the object's scripts) come from the view that holds the
// Animator (see Views.cs). A state that no view describes ends at once with no event. The entry state is
// played each time the Animator is enabled. As in Unity, Play(state) without a time leaves a state that the
// Animator is already in (playing or ended) going on, and any other is started from its beginning.
// SetInteger is stored. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Clip
        {
            public float length;
            public bool loop;
            public string next;
            public List<KeyValuePair<float, KeyValuePair<string, object>>> events = new List<KeyValuePair<float, KeyValuePair<string, object>>>();
        }

        internal string entry;
        internal readonly Dictionary<string, Clip> states = new Dictionary<string, Clip>();

        internal static RuntimeAnimatorController Parse(JsonElement v)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "controller" };
            if (v.TryGetProperty("entry", out JsonElement e)) c.entry = e.GetString();
            if (v.TryGetProperty("states", out JsonElement states))
                foreach (JsonProperty s in states.EnumerateObject())
                {
                    Clip clip = new Clip();
                    if (s.Value.TryGetProperty("length", out JsonElement len)) clip.length = (float)len.GetDouble();
                    if (s.Value.TryGetProperty("loop", out JsonElement loop)) clip.loop = loop.GetBoolean();
                    if (s.Value.TryGetProperty("next", out JsonElement next)) clip.next = next.GetString();
                    if (s.Value.TryGetProperty("events", out JsonElement evs))
                        foreach (JsonElement ev in evs.EnumerateArray())
                        {
                            object arg = null;
                            if (ev.TryGetProperty("arg", out JsonElement a))
                                arg = a.ValueKind == JsonValueKind.String ? a.GetString() : a.ValueKind == JsonValueKind.Number ? (object)a.GetDouble() : null;
                            float time = ev.TryGetProperty("time", out JsonElement t) ? (float)t.GetDouble() : clip.length;
                            clip.events.Add(new KeyValuePair<float, KeyValuePair<string, object>>(time,
                                new KeyValuePair<string, object>(ev.GetProperty("method").GetString(), arg)));
                        }
                    clip.events = clip.events.OrderBy(x => x.Key).ToList();
                    c.states[s.Name] = clip;
                }
            return c;
        }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        [NonSerialized] private string current;
        [NonSerialized] private string state;
        [NonSerialized] private float clipTime;
        [NonSerialized] private int nextEvent;
        [NonSerialized] private Dictionary<string, int> integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                current = state = null;
                if (go != null && go.activeInHierarchy && enabled && controller != null && controller.entry != null) Play(controller.entry);
            }
        }

        /// <summary>The state now playing, or null once it has ended (for the player and tests).</summary>
        public string CurrentState { get { return current; } }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        /// <summary>
        /// The layer argument is ignored, unlike Unity, where it chooses the layer to play on (-1
        /// meaning the first layer that has the state).
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == state) return;
                normalizedTime = 0f;
            }
            state = stateName;
            // An unknown state, or no controller, silently ends the current state, unlike Unity,
            // which logs a warning and keeps its current state.
            if (controller == null || !controller.states.TryGetValue(stateName, out RuntimeAnimatorController.Clip clip))
            {
                current = null;
                return;
            }
            current = stateName;
            clipTime = normalizedTime * clip.length;
            nextEvent = clip.events.FindIndex(e => e.Key >= clipTime);
            if (nextEvent < 0) nextEvent = clip.events.Count;
        }

        /// <summary>
        /// The value is only kept: no transition reads it, unlike Unity, where integer parameters
        /// can drive transitions between states.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            if (integers == null) integers = new Dictionary<string, int>();
            integers[name] = value;
        }

        internal override void OnEngineDisable() { state = current = null; }

        internal override void OnEngineEnable()
        {
            if (controller != null && controller.entry != null) Play(controller.entry);
        }

        internal void Advance(float dt)
        {
            if (current == null || controller == null) return;
            RuntimeAnimatorController.Clip clip = controller.states[current];
            string playing = current;
            clipTime += dt * speed;
            while (current == playing && nextEvent < clip.events.Count && clip.events[nextEvent].Key <= clipTime)
            {
                var ev = clip.events[nextEvent++];
                Fire(ev.Value.Key, ev.Value.Value);
            }
            if (current != playing || clipTime < clip.length || destroyed) return;
            if (clip.loop)
            {
                clipTime -= clip.length;
                nextEvent = 0;
            }
            else if (clip.next != null) Play(clip.next);
            else current = null;
        }

        private void Fire(string method, object arg)
        {
            bool handled = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                if (arg != null && PlayerLoop.HasMethod(c, method, 1)) { PlayerLoop.Send(c, method, arg); handled = true; }
                else if (PlayerLoop.HasMethod(c, method, 0)) { PlayerLoop.Send(c, method); handled = true; }
            }
            // A missing receiver is only written as a log message, where Unity reports it as an
            // error.
            if (!handled) Debug.Log("Animation event " + method + " has no receiver on " + go.name);
        }
    }
}
