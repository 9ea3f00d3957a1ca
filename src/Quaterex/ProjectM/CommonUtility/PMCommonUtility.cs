/*
 * Forwards sound-effect and background-music requests, by id, to the shared AudioManager instance.
 */
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.CommonUtility
{
    public static partial class PMCommonUtility
    {
        public static void PlaySoundWithID(string id)
        {
            AudioManager.Instance.PlaySound(id);
        }

        public static void PlayBackgroundMusicWithID(string id)
        {
            AudioManager.Instance.PlayBackGroundMusic(id);
        }
    }
}
