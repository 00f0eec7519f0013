/*
 * Hosts a level editor that hands input and drawing to a LevelCreator and saves its tiles through
 * CreatorIsolatedStorage under the current level number, where 0 marks a level not yet saved.
 * Tiles are saved on Back, before a send, and when the screen is serialized. Serialization also
 * records which level to reopen, and deserialization sets Level from it, which reloads that
 * level's tiles.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI
{
    public class CreateGameScreen : GameScreen
    {
        int _level;
        LevelCreator _creator;

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
                // Setting Level replaces the editor with a fresh LevelCreator built from that
                // level's stored tiles, dropping any edits not yet written.
                _creator = new LevelCreator(CreatorIsolatedStorage.read(_level));
            }
        }

        public CreateGameScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);
        }

        public override void Serialize(Stream stream)
        {
            base.Serialize(stream);
            CreatorIsolatedStorage.write(_creator.Tiles, Level);
            // This is read after the write: a level saved under 0 now has the last number, so on
            // restore the screen reopens it rather than starting another blank level. For example,
            // with NumberOfLevels at 5 this records 4.
            int levelToReturn = Level == 0 ? CreatorIsolatedStorage.NumberOfLevels - 1 : Level;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(int));
                serializer.Serialize(stream, levelToReturn);
            }
            catch
            {
                ExitScreen();
            }
        }

        public override void Deserialize(Stream stream)
        {
            base.Deserialize(stream);
            try
            {
                //StreamReader so we don't fetch a 0 byte stream and throw an error
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(int));

                    // An empty stream, as when nothing was saved, gives Level 0 and so a new blank
                    // level; any read or parse failure closes the screen instead.
                    Level = streamReader.EndOfStream ? 0 : (int)(serializer.Deserialize(streamReader));
                }
            }
            catch
            {
                ExitScreen();
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                CreatorIsolatedStorage.write(_creator.Tiles, Level);
                ExitScreen();
            }
            else if (_creator.SendPressed)
            {
                CreatorIsolatedStorage.write(_creator.Tiles, Level);
                // A new level now has its own number, so later saves overwrite it.
                if (_level == 0) _level = CreatorIsolatedStorage.NumberOfLevels - 1;
                _creator.Send();
            }
            else
            {
                _creator.Update();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            _creator.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }
    }
}
