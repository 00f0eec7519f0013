using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Doodle.Escape.UI
{
    /// <summary>
    /// Two kinds of texture: those filled eagerly by LoadContent, and those loaded on first access
    /// by their getters. Both need LoadContent to have run first, since the lazy getters use the
    /// stored graphics device.
    /// </summary>
    public static class TextureManager
    {
        /* MAIN MENU */

        public static Texture2D ResetButton { get; private set; }
        private static Texture2D _buyButton;
        public static Texture2D BuyButton
        {
            get
            {
                // Lazy pattern used throughout: the first access loads from disk and later
                // accesses reuse the cached texture.
                if (_buyButton == null)
                    _buyButton = LoadTextureStream(_graphics, "Textures\\MainMenu\\Level Picker\\buy_full_game_button");
                return _buyButton;
            }
        }

        /* GAME */

        private static Texture2D _clearButton;
        public static Texture2D ClearButton
        {
            get
            {
                if (_clearButton == null)
                    _clearButton = LoadTextureStream(_graphics, "Textures\\Game\\clear_button");
                return _clearButton;
            }
        }

        private static Texture2D _sendButton;
        public static Texture2D SendButton
        {
            get
            {
                if (_sendButton == null)
                    _sendButton = LoadTextureStream(_graphics, "Textures\\Game\\send_button");
                return _sendButton;
            }
        }
        
        public static Texture2D GameBackground { get; private set; }
        public static Texture2D GameTitle { get; private set; }

        // picker screen
        private static Texture2D _openLevel;
        public static Texture2D OpenLevel
        {
            get
            {
                if (_openLevel == null)
                    _openLevel = LoadTextureStream(_graphics, "Textures\\MainMenu\\Level Picker\\level");
                return _openLevel;
            }
        }

        private static Texture2D _lockedLevel;
        public static Texture2D LockedLevel
        {
            get
            {
                if (_lockedLevel == null)
                    _lockedLevel = LoadTextureStream(_graphics, "Textures\\MainMenu\\Level Picker\\locked_level");
                return _lockedLevel;
            }
        }
        /// <summary>
        /// Fixed four slots, filled by LoadContent in the order up, right, down, left.
        /// </summary>
        private static Texture2D[] _gameControls = new Texture2D[4];
        public static Texture2D[] GameControls
        {
            get
            {
                return _gameControls;
            }
        }


        //options screen
        private static Texture2D _optionsText;
        public static Texture2D OptionsText
        {
            get
            {
                if (_optionsText == null)
                    _optionsText = LoadTextureStream(_graphics, "Textures\\MainMenu\\Options\\options_text");

                return _optionsText;
            }
        }

        private static Texture2D _checkBox;
        public static Texture2D CheckBox
        {
            get
            {
                if (_checkBox == null)
                    _checkBox = LoadTextureStream(_graphics, "Textures\\MainMenu\\Options\\check_box");

                return _checkBox;
            }
        }

        private static Texture2D _clearDataButton;
        public static Texture2D ClearDataButton
        {
            get
            {
                if (_clearDataButton == null)
                    _clearDataButton = LoadTextureStream(_graphics, "Textures\\MainMenu\\Options\\clear_data");

                return _clearDataButton;
            }
        }

        private static Texture2D _dataClearedButton;
        public static Texture2D DataClearedButton
        {
            get
            {
                if (_dataClearedButton == null)
                    _dataClearedButton = LoadTextureStream(_graphics, "Textures\\MainMenu\\Options\\data_cleared");

                return _dataClearedButton;
            }
        }

        private static Texture2D _radioButton;
        public static Texture2D RadioButton
        {
            get
            {
                if (_radioButton == null)
                    _radioButton = LoadTextureStream(_graphics, "Textures\\MainMenu\\Options\\radio_button");

                return _radioButton;
            }
        }

        //help screen
        private static Texture2D[] _helpPages;
        public static Texture2D[] HelpPages
        {
            get
            {
                if (_helpPages == null)
                    _helpPages = new Texture2D[] {
                        LoadTextureStream(_graphics, "Textures\\MainMenu\\Help\\help_background0"),
                        LoadTextureStream(_graphics, "Textures\\MainMenu\\Help\\help_background1"),
                    };
                return _helpPages;
            }
        }

        //about screen
        private static Texture2D _feedbackButton;
        public static Texture2D FeedbackButton
        {
            get
            {
                if (_feedbackButton == null)
                    _feedbackButton = LoadTextureStream(_graphics, "Textures\\MainMenu\\About\\feedback");

                return _feedbackButton;
            }
        }

        //game screen
        private static Texture2D _player;
        /// <summary>
        /// Eagerly loaded getters like this return null until LoadContent has run.
        /// </summary>
        public static Texture2D Player
        {
            get
            {
                return _player;
            }
        }

        private static Texture2D _star;
        public static Texture2D Star
        {
            get
            {
                return _star;
            }
        }

        private static Texture2D _box;
        public static Texture2D Box
        {
            get
            {
                if (_box == null)
                    _box = LoadTextureStream(_graphics, "Textures\\Game\\box");

                return _box;
            }
        }

        private static Texture2D _boxUnderWater;
        public static Texture2D BoxUnderWater
        {
            get
            {
                return _boxUnderWater;
            }
        }

        private static Texture2D _edge;
        public static Texture2D Edge
        {
            get
            {
                return _edge;
            }
        }

        private static Texture2D _edgeDotted;
        public static Texture2D EdgeDotted
        {
            get
            {
                if (_edgeDotted == null)
                    _edgeDotted = LoadTextureStream(_graphics, "Textures\\Game\\edge_dotted");

                return _edgeDotted;
            }
        }

        private static Texture2D _enemy0;
        public static Texture2D Enemy0
        {
            get
            {
                if (_enemy0 == null)
                    _enemy0 = LoadTextureStream(_graphics, "Textures\\Game\\enemy0");
                return _enemy0;
            }
        }

        private static Texture2D _exit;
        public static Texture2D Exit
        {
            get
            {
                return _exit;
            }
        }

        private static Texture2D _water;
        public static Texture2D Water
        {
            get
            {
                return _water;
            }
        }

        private static Texture2D _waterEdge;
        public static Texture2D WaterEdge
        {
            get
            {
                return _waterEdge;
            }
        }

        private static Texture2D _playButton;
        public static Texture2D PlayButton
        {
            get
            {
                if (_playButton == null)
                    _playButton = LoadTextureStream(_graphics, "Textures\\Game\\play_button");
                return _playButton;
            }
        }

        private static Texture2D _pauseButton;
        public static Texture2D PauseButton
        {
            get
            {
                if (_pauseButton == null)
                    _pauseButton = LoadTextureStream(_graphics, "Textures\\Game\\pause_button");
                return _pauseButton;
            }
        }

        private static GraphicsDevice _graphics;

        public static void LoadContent(GraphicsDevice graphics, ContentManager contentManager)
        {
            if (contentManager == null)
                throw new ArgumentNullException("contentManager");
            // Stored for the lazy getters, which load with this device on later access.
            _graphics = graphics;

            //MAIN MENU
            GameBackground = LoadTextureStream(graphics, @"Textures\Backgrounds\game_background");
            GameTitle = LoadTextureStream(graphics, @"Textures\MainMenu\Main Menu\title_text");

            //MISC
            _gameControls[0] = LoadTextureStream(graphics, @"Textures\Controls\control_up");
            _gameControls[1] = LoadTextureStream(graphics, @"Textures\Controls\control_right");
            _gameControls[2] = LoadTextureStream(graphics, @"Textures\Controls\control_down");
            _gameControls[3] = LoadTextureStream(graphics, @"Textures\Controls\control_left");
            _star = LoadTextureStream(graphics, @"Textures\Game\star");
            _player = LoadTextureStream(graphics, @"Textures\Game\player0");
            _boxUnderWater = LoadTextureStream(graphics, @"Textures\Game\box_underwater");

            _edge = LoadTextureStream(graphics, @"Textures\Game\edge");
            _exit = LoadTextureStream(graphics, @"Textures\Game\exit");
            _water = LoadTextureStream(graphics, @"Textures\Game\Water\water");
            _waterEdge = LoadTextureStream(graphics, @"Textures\Game\Water\water_edge");

            ResetButton = LoadTextureStream(_graphics, @"Textures\Game\reset_button");
        }

        /// <summary>
        /// Only references are dropped; no texture is disposed. Cleared lazy fields reload on next
        /// access, while eagerly loaded ones stay null until LoadContent runs again.
        /// </summary>
        public static void UnloadContent()
        {
            // MainMenu
            GameBackground = null;
            ResetButton = null;
            GameTitle = null;

            //Picker
            // Emptied, not dropped, so that LoadContent can fill it again.
            Array.Clear(_gameControls, 0, _gameControls.Length);
            _openLevel = null;
            _lockedLevel = null;

            _player = null;
            _box = null;
            _edge = null;
            _enemy0 = null;
            _exit = null;
            _water = null;

            // options
            _optionsText = null;
            _checkBox = null;
            _clearDataButton = null;
            _dataClearedButton = null;
            _radioButton = null;

            // help
            _helpPages = null;

            //about
            _feedbackButton = null;

            _pauseButton = null;
            _playButton = null;
            _edgeDotted = null;
        }

        /// <summary>
        /// Loads Content\&lt;loc&gt;.png and returns a render target holding the image with
        /// premultiplied alpha. Texture2D.FromStream does not premultiply, while SpriteBatch's
        /// default blending expects premultiplied colours.
        /// </summary>
        private static Texture2D LoadTextureStream(GraphicsDevice graphics, string loc)
        {
            Texture2D texture = null;
            RenderTarget2D renderTarget = null;
            using (Stream titleStream = TitleContainer.OpenStream("Content\\" + loc + ".png"))
                texture = Texture2D.FromStream(graphics, titleStream);
            // The render target is itself a Texture2D and is what the caller receives.
            renderTarget = new RenderTarget2D(graphics, texture.Width, texture.Height);
            graphics.SetRenderTarget(renderTarget);
            graphics.Clear(Color.Black);

            // First pass writes RGB only, scaled by source alpha, with the destination ignored.
            // Example: a pixel (200, 100, 50) at alpha 128 becomes about (100, 50, 25).
            BlendState blendState = new BlendState();
            blendState.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;
            blendState.AlphaDestinationBlend = Blend.Zero;
            blendState.ColorDestinationBlend = Blend.Zero;
            blendState.AlphaSourceBlend = Blend.SourceAlpha;
            blendState.ColorSourceBlend = Blend.SourceAlpha;

            SpriteBatch spriteBatch = new SpriteBatch(graphics);
            spriteBatch.Begin(SpriteSortMode.Immediate, blendState);

            spriteBatch.Draw(texture,
                texture.Bounds,
                Color.White);
            spriteBatch.End();

            // Second pass writes only the alpha channel, copying the source alpha unchanged, since
            // One and Zero ignore the destination.
            BlendState blendState2 = new BlendState();
            blendState2.ColorWriteChannels = ColorWriteChannels.Alpha;
            blendState2.AlphaDestinationBlend = Blend.Zero;
            blendState2.ColorDestinationBlend = Blend.Zero;
            blendState2.AlphaSourceBlend = Blend.One;
            blendState2.ColorSourceBlend = Blend.One;

            spriteBatch.Begin(SpriteSortMode.Immediate, blendState2);

            spriteBatch.Draw(texture,
                texture.Bounds,
                Color.White);
            spriteBatch.End();

            // Restores the back buffer. A lazy getter first used mid-frame runs this too, leaving
            // the back buffer bound rather than any target set before.
            graphics.SetRenderTarget(null);
            // The image now lives in the render target, so the loaded texture and the batch go.
            texture.Dispose();
            spriteBatch.Dispose();

            return renderTarget;
            
        }
    }
}
