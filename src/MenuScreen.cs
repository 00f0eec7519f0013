/*
 * Keeps the entries a derived menu fills through MenuEntries and tests each input pass against
 * them: an entry's area is its text measured in its own font, with its top left at the entry's
 * position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Doodle.Escape.UI
{
    /// <summary>
    /// A screen of text entries; tapping an entry's drawn text selects it.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        private readonly List<MenuEntry> _menuEntries = new List<MenuEntry>();

        protected List<MenuEntry> MenuEntries
        {
            get { return _menuEntries; }
        }

        public override void HandleInput()
        {
            foreach (MenuEntry entry in _menuEntries)
            {
                Vector2 size = entry.Font.MeasureString(entry.StringValue);
                if (InputManager.IsButtonClicked(new Rectangle((int)entry.Position.X, (int)entry.Position.Y, (int)size.X, (int)size.Y)))
                {
                    entry.OnSelectEntry();
                    // Only the first entry hit in list order is selected in a pass.
                    return;
                }
            }
        }
    }
}
