namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Plays the sounds and the background music; with no audio device here it logs what it plays.
    /// </summary>
    public class AudioManager
    {
        public static readonly AudioManager Instance = new AudioManager();

        private string _backgroundMusic;

        public void PlaySound(string id)
        {
            Debug.Log("AudioManager::PlaySound " + id);
        }

        public void StopSound()
        {
        }

        public void PlayBackGroundMusic(string id)
        {
            if (_backgroundMusic != id)
            {
                _backgroundMusic = id;
                Debug.Log("AudioManager::PlayBackGroundMusic " + id);
            }
        }

        public void StopBackGroundMusic()
        {
            _backgroundMusic = null;
        }
    }
}
