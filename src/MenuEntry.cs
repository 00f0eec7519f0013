/*
 * Holds one menu item's text, font, color and screen position, and raises Selected with itself as
 * sender when OnSelectEntry is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI
{
    public class MenuEntry
    {
        Color _fontColor;
        SpriteFont _font;
        Vector2 _position;
        string _stringValue;

        public Color FontColor { get { return _fontColor; }
            set {_fontColor = value;}
        }

        public SpriteFont Font { get { return _font; }
            set {_font = value;}
        }

        public Vector2 Position { get { return _position; }
            set {_position = value;}
        }

        public string StringValue { get { return _stringValue; }
            set {_stringValue = value;}
        }

        public event EventHandler<EventArgs> Selected;

        /// <summary>
        /// Callable from the menu in the same assembly or from a subclass; with no subscribers the
        /// call does nothing.
        /// </summary>
        protected internal virtual void OnSelectEntry()
        { 
            // when selected is invoked, publish if a click is registered
            if(Selected != null) {Selected(this, EventArgs.Empty);}
        }



    }
}
