// Stand-in for UnityEngine's AudioClip, AudioSource, AudioListener, Animation, AnimationClip,
// AnimationCurve and Keyframe (Unity is not on this machine). No sound plays: sources record what
// they were asked to play, so the host and tests can see it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A placeholder clip.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool playOnAwake = true;
        /// <summary>Every clip asked to play (Play and PlayOneShot), in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void Play()
        {
            if (clip != null) played.Add(clip);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) played.Add(clip); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause;
        static AudioListener() { Engine.OnReset += () => pause = false; }
    }

    /// <summary>A placeholder animation clip.</summary>
    public sealed class AnimationClip : Object
    {
    }

    /// <summary>Plays named clips (nothing moves here).</summary>
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip != null) clips[newName] = clip;
        }

        public bool Play() => clip != null;
        /// <summary>Plays the clip added under that name; false when there is none.</summary>
        public bool Play(string animation)
        {
            if (clips.ContainsKey(animation)) return true;
            Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
            return false;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through keyframes: straight lines between neighbouring keys, the end values held outside them.</summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
        }
    }
}
