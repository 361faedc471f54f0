// Stand-in for Microsoft XNA Framework 3.1: XACT audio that plays no sound and reads no file.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        Immediate
    }

    public class AudioEngine
    {
        public AudioEngine(string settings_file)
        {
        }

        public void Update()
        {
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine engine, string file)
        {
        }

        public WaveBank(AudioEngine engine, string file, int offset, short packet_size)
        {
        }
    }

    /// <summary>
    /// Keeps the names of the cues started, in order.
    /// </summary>
    public class SoundBank
    {
        internal static readonly List<string> Started = new List<string>();

        public SoundBank(AudioEngine engine, string file)
        {
        }

        public Cue GetCue(string name)
        {
            // Any name yields a cue here, since no bank is read. XNA throws for a cue name the
            // sound bank does not hold.
            return new Cue(name);
        }

        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }
    }

    /// <summary>
    /// Keeps its state through Play, Pause, Resume, Stop and Dispose; like an XACT cue, it plays
    /// once.
    /// </summary>
    public class Cue : IDisposable
    {
        private enum CueState
        {
            Prepared,
            Playing,
            Paused,
            Stopped
        }

        private string m_name;
        private CueState m_state;

        internal Cue(string name)
        {
            m_name = name;
        }

        public string Name { get { return m_name; } }
        public bool IsPlaying { get { return m_state == CueState.Playing; } }
        public bool IsPaused { get { return m_state == CueState.Paused; } }
        public bool IsStopped { get { return m_state == CueState.Stopped; } }

        public void Play()
        {
            if (m_state != CueState.Prepared)
                throw new InvalidOperationException("Cue " + m_name + " has already been played.");
            m_state = CueState.Playing;
            SoundBank.Started.Add(m_name);
        }

        public void Pause()
        {
            if (m_state == CueState.Playing)
                m_state = CueState.Paused;
        }

        public void Resume()
        {
            if (m_state == CueState.Paused)
                m_state = CueState.Playing;
        }

        public void Stop(AudioStopOptions options)
        {
            m_state = CueState.Stopped;
        }

        public void Dispose()
        {
            m_state = CueState.Stopped;
        }
    }
}
