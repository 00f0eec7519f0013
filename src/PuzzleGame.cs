using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Doodle.Escape.UI
{
    /// <summary>
    /// The game: an 800x480 screen whose ScreenManager runs the stack of screens, starting at the
    /// main menu or at the screens saved when the game last closed.
    /// </summary>
    public class PuzzleGame : Game
    {
        // The number of levels a trial may play.
        public const int TrialLevels = 5;

        private readonly GraphicsDeviceManager _graphics;
        private readonly ScreenManager _screenManager;

        public static bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        public PuzzleGame()
        {
            // Every position in the screens assumes this size.
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 800;
            _graphics.PreferredBackBufferHeight = 480;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;

            _screenManager = new ScreenManager(this);
            Components.Add(_screenManager);
        }

        protected override void Initialize()
        {
            InputManager.Initialize();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Screens read textures and fonts as they are made, so both are loaded first.
            TextureManager.LoadContent(GraphicsDevice, Content);
            FontManager.LoadContent(Content);

            // A run that ended from the main menu saved an empty stack.
            _screenManager.DeserializeState();
            if (_screenManager.GetScreens().Length == 0)
                _screenManager.AddScreen(new MainMenuScreen());
        }

        protected override void UnloadContent()
        {
            TextureManager.UnloadContent();
            FontManager.UnloadContent();
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            _screenManager.SerializeState();
            base.OnExiting(sender, args);
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Answer of the "Click OK to purchase the full game." boxes: button 0 ("OK") opens the
        /// marketplace.
        /// </summary>
        public static void PurchaseFullGame(IAsyncResult result)
        {
            if (Guide.EndShowMessageBox(result) == 0)
                Guide.ShowMarketplace(PlayerIndex.One);
        }
    }
}
