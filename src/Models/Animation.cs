using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI.Models
{
    //A class that holds the in game Animations, used to help manage them so they are played at the correct time.
    public class Animation
    {
        private Texture2D texture;
        private float frameTime;
        private bool isLooping;

        public Texture2D Texture { get { return texture; } }
        public float FrameTime { get { return frameTime; } }
        public bool IsLooping { get { return isLooping; } }
        /// <summary>
        /// Frames are square and laid side by side, so a 400x50 strip gives 8 frames.
        /// </summary>
        public int FrameCount { get { return Texture.Width / FrameWidth; } }
        /// <summary>
        /// Frame width is taken from the height because each frame is assumed to be square.
        /// </summary>
        public int FrameWidth { get { return Texture.Height; } }
        public int FrameHeight { get { return Texture.Height; } }

        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
        }
    }
}
