using Microsoft.Xna.Framework.Audio;

namespace Meerkat.Engine.Views
{
    internal class Sound
    {
        private Cue m_music;

        public bool Initialize() {
            m_music = Application.Instance.ResourceManager.SoundBank.GetCue("in_game_music");
            return true;
        }

        /// <summary>
        /// Throws if called before Initialize, since m_music is still null then.
        /// </summary>
        public bool IsMusicPlaying { get { return m_music.IsPlaying; } }

        public void PlayMusic(string name) {
            // A new cue is taken when the old one has stopped or the name differs, because a
            // stopped cue cannot be played again; a playing old one is stopped first.
            if (m_music.IsStopped || name != m_music.Name) {
                StopMusic();
                m_music = Application.Instance.ResourceManager.SoundBank.GetCue(name);
            }

            if (m_music.IsPaused) {
                m_music.Resume();
            } else if (!m_music.IsPlaying) {
                m_music.Play();
            }
        }

        public void PauseMusic() {
            if (m_music.IsPlaying) {
                m_music.Pause();
            }
        }

        public void ResumeMusic() {
            if (m_music.IsPaused) {
                m_music.Resume();
            }
        }

        /// <summary>
        /// The cue is disposed only if it was playing. Calling PlayMusic afterwards works because a
        /// disposed cue reads as stopped, which triggers a new cue.
        /// </summary>
        public void StopMusic() {
            if (m_music.IsPlaying) {
                m_music.Stop(AudioStopOptions.Immediate);
                m_music.Dispose();
            }
        }

        /// <summary>
        /// Each sound gets a new cue, so sounds can overlap.
        /// </summary>
        public void PlaySound(string name) {
            Application.Instance.ResourceManager.SoundBank.PlayCue(name);
        }
    }
}
