/*
 * Keeps three user settings in parallel arrays, where a name, its default and its current value
 * share an index, and stores each one as XML in its own isolated-storage file named after the
 * setting. LoadSettings has to run before the getters, which cast the stored object and otherwise
 * meet empty slots. SetSetting updates one value and rewrites only that setting's file.
 */
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;

namespace Doodle.Escape.UI.Models
{
    public static class Settings
    {
        static object[] _defaultValues = new object[]
            {
                true,
                false,
                new int[]
				{
					3, 1, 2, 0
				}
            };

        static string[] _settingNames = new string[] 
        {
            "sound", 
            "gesture", 
            "controls" 
        };
        /// <summary>
        /// Empty until LoadSettings runs; the index order must match the names and defaults.
        /// </summary>
        static object[] _values = new object[3];

        public static bool IsSoundOn
        {
            get { return (bool)_values[0]; }
        }

        public static bool IsGesturesOn
        {
            get { return (bool)_values[1]; }
        }
        public static int[] Controls
        {
            get { return (int[])_values[2]; }
        }

        /// <summary>
        /// An unknown name changes nothing. The value is stored as given and the getters cast it,
        /// so it has to be a bool for sound and gestures and an int array for controls. Setting i
        /// past the end stops the search after the first match.
        /// </summary>
        public static void SetSetting(string settingName, object value)
        {
            for (int i = 0; i < _settingNames.Length; i++)
            {
                if (_settingNames[i] == settingName)
                {
                    _values[i] = value;
                    write(i);
                    i = _settingNames.Length;
                }
            }
        }

        public static void LoadSettings()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                for (int i = 0; i < _settingNames.Length; i++)
                {
                    // OpenOrCreate makes an empty file when none exists, and the end-of-stream
                    // check turns that into the default.
                    using (IsolatedStorageFileStream fileStream = storage.OpenFile(
                        string.Format("{0}.txt", _settingNames[i]), FileMode.OpenOrCreate))
                    {
                        using (StreamReader fileReader = new StreamReader(fileStream))
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(_defaultValues[i].GetType());

                            // A missing or empty file gives the default, and so does one that
                            // cannot be read, such as one cut short by a close during a write.
                            object result;
                            try
                            {
                                result = (fileReader.EndOfStream ? _defaultValues[i] : xmlSerializer.Deserialize(fileReader));
                            }
                            catch
                            {
                                result = _defaultValues[i];
                            }
                            _values[i] = result;
                        }
                    }
                }
            }
        }

        private static void write(int i)
        {
            // FileMode.Create replaces the old file. Errors are swallowed, so after a failed write
            // the new value lasts in memory for this run only, and LoadSettings later returns
            // whatever the file holds.
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(
                        string.Format("{0}.txt", _settingNames[i]), FileMode.Create, FileAccess.Write, storage))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(_defaultValues[i].GetType());

                        xmlSerializer.Serialize(fileStream, _values[i]);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
