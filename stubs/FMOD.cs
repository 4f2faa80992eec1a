// Stand-in for FMOD Studio's Unity integration (FMODUnity, FMOD.Studio, FMOD): plain code written
// for this project so the game's scripts run without FMOD. Nothing is heard: a sound that starts
// is written to standard output. The host fills the bank of events with AddEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        static readonly Dictionary<string, int> bank = new Dictionary<string, int>();

        /// <summary>Every sound started, in order.</summary>
        public static readonly List<string> Played = new List<string>();

        /// <summary>Host only: an event of the bank and its length in milliseconds.</summary>
        public static void AddEvent(string path, int lengthMs) => bank[path] = lengthMs;

        internal static void Sound(string path)
        {
            Console.WriteLine("[FMOD] " + path);
            Played.Add(path);
        }

        public static void PlayOneShot(string path, Vector3 position) => Sound(path);
        public static FMOD.Studio.EventDescription GetEventDescription(string path) => new FMOD.Studio.EventDescription(path);
        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance(path);
        internal static bool Length(string path, out int ms) => bank.TryGetValue(path ?? "", out ms);
    }
}

namespace FMOD
{
    public enum RESULT { OK, ERR_EVENT_NOTFOUND, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventDescription
    {
        readonly string path;
        internal EventDescription(string path) { this.path = path; }

        public RESULT getLength(out int length) =>
            FMODUnity.RuntimeManager.Length(path, out length) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
    }

    /// <summary>A default instance is an invalid handle: its calls change nothing.</summary>
    public struct EventInstance
    {
        class Handle { public string path; public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED; }
        readonly Handle handle;
        internal EventInstance(string path) { handle = new Handle { path = path }; }

        public RESULT start()
        {
            if (handle == null) return RESULT.ERR_INVALID_HANDLE;
            handle.state = PLAYBACK_STATE.PLAYING;
            FMODUnity.RuntimeManager.Sound(handle.path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (handle == null) return RESULT.ERR_INVALID_HANDLE;
            handle.state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(ref PLAYBACK_STATE state)
        {
            if (handle == null) return RESULT.ERR_INVALID_HANDLE;
            state = handle.state;
            return RESULT.OK;
        }
    }
}
