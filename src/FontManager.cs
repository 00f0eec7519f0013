/*
 * Holds the game's sprite fonts and two text colours as static state that every screen reads.
 * LoadContent has to run before any getter returns a font; until then the getters give null, and
 * UnloadContent sends most of them back to null. MenuFonts hands out the live array itself, so a
 * caller that writes into it changes what every other caller sees.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using System;
namespace Doodle.Escape.UI
{
    public static class FontManager
    {
        private static SpriteFont _gameFont;
        private static SpriteFont _gameSmallFont;
        private static SpriteFont _feedbackFont;
        private static SpriteFont _feedbackSmallFont;
        /// <summary>
        /// Fixed at four slots that LoadContent fills by position, so any code that indexes the
        /// menu fonts depends on that order.
        /// </summary>
        private static SpriteFont[] _menuFonts = new SpriteFont[4];

        public static SpriteFont GameFont
        {
            get { return _gameFont; }
        }
        public static SpriteFont GameSmallFont
        {
            get { return _gameSmallFont; }
        }

        public static SpriteFont FeedbackFont
        {
            get { return _feedbackFont; }
        }

        public static SpriteFont FeedbackSmallFont
        {
            get { return _feedbackSmallFont; }
        }

        public static SpriteFont[] MenuFonts
        {
            get { return _menuFonts; }
        }

        private static SpriteFont _aboutText;
        public static SpriteFont AboutText { get { return _aboutText; } }

        /// <summary>
        /// Black; the level picker draws its screen title in this colour.
        /// </summary>
        public static readonly Color GameColor = new Color(0, 0, 0);
        public static readonly Color FeedBackSmallColor = new Color(255, 106, 0);



        /// <summary>
        /// The argument is checked before any load, so a null manager changes no field. The loads
        /// run one after another, so if one throws, the fields loaded before it stay set.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            if (contentManager == null)
            {
                throw new System.ArgumentNullException("contentManager");
            }

            _gameFont = contentManager.Load<SpriteFont>("Fonts/Game");
            _gameSmallFont = contentManager.Load<SpriteFont>("Fonts/GameSmall");
            _feedbackFont = contentManager.Load<SpriteFont>("Fonts/FeedBack");
            _feedbackSmallFont = contentManager.Load<SpriteFont>("Fonts/FeedBackSmall");

            _menuFonts[0] = contentManager.Load<SpriteFont>("Fonts/Play");
            _menuFonts[1] = contentManager.Load<SpriteFont>("Fonts/Help");
            _menuFonts[2] = contentManager.Load<SpriteFont>("Fonts/Options");
            _menuFonts[3] = contentManager.Load<SpriteFont>("Fonts/Help");
            _aboutText = contentManager.Load<SpriteFont>("Fonts/AboutText");

        }
        /// <summary>
        /// After this, MenuFonts holds four empty slots until LoadContent fills them again. The
        /// small feedback and about fonts are not cleared here.
        /// </summary>
        public static void UnloadContent()
        {
            _gameFont = null;
            _gameSmallFont = null;
            _feedbackFont = null;
            Array.Clear(_menuFonts, 0, _menuFonts.Length);
        }
    }
}
