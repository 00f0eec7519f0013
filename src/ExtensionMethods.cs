/*
 * Turns a touch gesture's delta into a single direction, and saves or loads any XML-serializable
 * object as a file in the application's isolated storage. Write reports failure through its return
 * value, while Read lets exceptions reach the caller.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input.Touch;

namespace Doodle.Escape.UI
{
    //This is a object used as an extension to other objects within the visual studio enviroment.
    public static class ExtensionMethods
    {
        public static GestureDirection GetDirection(this GestureSample gesture) 
        {
            GestureDirection direction = GestureDirection.None;
            // Vertical movement takes priority, so a delta of (30, -5) gives Up, not Right, and a
            // zero delta on both axes leaves None. Positive Y means Down because screen Y grows
            // downward.
            if (gesture.Delta.Y != 0 ) 
            {
                if (gesture.Delta.Y > 0 ) 
                {
                    direction = GestureDirection.Down;
                } 
                else 
                {
                    direction = GestureDirection.Up;
                }
            } 
            else if (gesture.Delta.X != 0) 
            {
                if (gesture.Delta.X > 0) 
                {
                    direction = GestureDirection.Right;
                } 
                else 
                {
                    direction = GestureDirection.Left;
                }
            }
            return direction;
        }

        /// <summary>
        /// used for writing the obj to a file
        /// </summary>
        public static bool Write<T>(T obj, string fileName)
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            try
            {
                var store = IsolatedStorageFile.GetUserStoreForApplication();
                // FileMode.Create replaces any existing file of that name, so the file holds only
                // this object.
                using var stream = store.OpenFile(fileName, FileMode.Create);
                var ser = new XmlSerializer(typeof(T));
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    ser.Serialize(writer, obj);
                }
                stream.Close();
                return true;
            }
            catch
            {
                // Any failure, including trying to serialize an unsupported type, is swallowed and
                // reported as false.
                return false;
            }
        }

        /// <summary>
        /// used for reading a object from a file
        /// </summary>
        public static T Read<T>(string fileName)
        {
            try
            {
                var store = IsolatedStorageFile.GetUserStoreForApplication();
                // FileMode.Open throws if the file does not exist, and the catch rethrows, so the
                // caller must handle a missing or malformed file.
                using var stream = store.OpenFile(fileName, FileMode.Open);
                var ser = new XmlSerializer(typeof(T));
                T tmp = (T)ser.Deserialize(stream);
                stream.Close();
                return tmp;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
