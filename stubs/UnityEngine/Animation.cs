// Stand-in for the Unity engine (animators, state machine behaviours, directors and timelines):
// plain code written for this project so the game's scripts run without Unity. A controller's
// transitions are not modelled: the host moves between states with Play.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<string, StateMachineBehaviour[]> states = new Dictionary<string, StateMachineBehaviour[]>();
        AnimatorStateInfo current;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// A parameter never set gives 0 or false without a message; Unity also logs a warning that
        /// it does not exist.
        /// </summary>
        T Get<T>(string name) => parameters.TryGetValue(name, out object v) ? (T)v : default;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetTrigger(string name) => parameters[name] = true;

        /// <summary>Host only: a state of the controller and the behaviours attached to it.</summary>
        public void AddState(string name, params StateMachineBehaviour[] behaviours) => states[name] = behaviours;

        StateMachineBehaviour[] Behaviours(string state) => state != null && states.TryGetValue(state, out var b) ? b : new StateMachineBehaviour[0];

        /// <summary>
        /// Exit and enter callbacks run at once inside Play; Unity runs them during the animator's
        /// next update.
        /// </summary>
        public void Play(string stateName)
        {
            foreach (var b in Behaviours(current.state)) b.OnStateExit(this, current, 0);
            current = new AnimatorStateInfo { state = stateName };
            foreach (var b in Behaviours(stateName)) b.OnStateEnter(this, current, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current;

        internal void Tick()
        {
            foreach (var b in Behaviours(current.state)) b.OnStateUpdate(this, current, 0);
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : Object
    {
        public virtual double duration => 0;
    }

    public class PlayableDirector : Behaviour
    {
        bool playing;
        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public double initialTime { get; set; }
        public double duration => playableAsset == null ? 0 : playableAsset.duration;

        public void Play()
        {
            if (!playing) time = initialTime;
            playing = true;
        }

        internal void Tick(float deltaTime)
        {
            if (!playing) return;
            time = System.Math.Min(time + deltaTime, duration);
            playing = time < duration;
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TrackAsset : Playables.PlayableAsset { }

    public class AnimationTrack : TrackAsset
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
    }

    public class TimelineAsset : Playables.PlayableAsset
    {
        readonly List<TrackAsset> roots = new List<TrackAsset>();
        public double fixedDuration { get; set; }
        public override double duration => fixedDuration;

        /// <summary>
        /// parent is ignored, so every track is a root track; Unity nests a track under a non-null
        /// parent.
        /// </summary>
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = new T { name = name };
            roots.Add(track);
            return track;
        }

        public TrackAsset GetRootTrack(int index) => roots.ElementAtOrDefault(index);
    }
}
