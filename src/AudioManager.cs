using Microsoft.Xna.Framework.Media;

namespace Doodle.Escape.UI
{
    public static class AudioManager
    {
        /// <summary>
        /// Stops the music the game plays through the media player.
        /// </summary>
        public static void PopMusic()
        {
            MediaPlayer.Stop();
        }
    }
}
