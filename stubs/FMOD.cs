// Stand-in for the FMOD audio device (FMOD.Studio, FMODUnity): writes one line for each sound that
// it would start, stop, release, play or change, so a run shows what the player would hear.
using System;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>
    /// A default instance, never created, has no path and does nothing.
    /// </summary>
    public struct EventInstance
    {
        internal string path;

        public void start() => Write("start " + path);
        public void stop(STOP_MODE mode) => Write("stop " + path);
        public void release() => Write("release " + path);
        public void setParameterByName(string name, float value) => Write($"set {path} {name} = {value}");

        void Write(string line)
        {
            if (path != null)
                Console.WriteLine("audio: " + line);
        }
    }
}

namespace FMODUnity
{
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance { path = path };

        public static void PlayOneShot(string path, Vector3 position) => Console.WriteLine("audio: play " + path);
    }
}
