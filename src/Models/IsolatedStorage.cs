using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
namespace Doodle.Escape.UI.Models
{
    public static class IsolatedStorage
    {
        private const string _fileLocation = "levelInformation.txt";
        private static bool _dataLoaded = false;
        public static bool Updated { get; set; }

        /// <summary>
        /// Used to hold all level information of whether the level is unlocked or not, as well as the best(lowest) number of moves
        /// achieved in that level
        /// </summary>
        private static LevelInformation _levelInformation { get; set; }

        public static void LoadData()
        {
            // Loads once. TrialToFull clears the flag to force a reload.
            if (!_dataLoaded)
            {
                _levelInformation = new LevelInformation();
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // OpenOrCreate gives an empty file on first run, which is then read as all
                    // defaults.
                    using (var stream = store.OpenFile(_fileLocation, FileMode.OpenOrCreate))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(LevelInformation));
                            LevelInformation savedInformation;
                            // A file that cannot be read, such as one cut short by a close during a
                            // write, is read as all defaults too.
                            try
                            {
                                savedInformation = (reader.EndOfStream) ? new LevelInformation() : (LevelInformation)serializer.Deserialize(reader);
                            }
                            catch
                            {
                                savedInformation = new LevelInformation();
                            }


                            bool isTrial = Guide.IsTrialMode;
                            // There are always 30 levels. A saved file holding fewer entries is
                            // padded out by the branches below.
                            for (int i = 0; i < LevelPickerScreen.NumberOfLevels; i++)
                            {
                                // In trial mode, levels from TrialLevels onward are locked and
                                // unscored, whatever was saved.
                                if (i >= PuzzleGame.TrialLevels && isTrial)
                                {
                                    _levelInformation._bestNumberOfMoves[i] = "N/A";
                                    _levelInformation._isUnlocked[i] = false;
                                }
                                else if (i < savedInformation._bestNumberOfMoves.Length)
                                {
                                    // "N/A" means no score. An empty or null saved value becomes
                                    // "N/A".
                                    _levelInformation._bestNumberOfMoves[i] = (savedInformation._bestNumberOfMoves[i] == "" || savedInformation._bestNumberOfMoves[i] == null ) ? "N/A" : savedInformation._bestNumberOfMoves[i];
                                    // A level is unlocked if it is the first level, the previous
                                    // level has a score, or it was saved as unlocked.
                                    _levelInformation._isUnlocked[i] = (i == 0 || _levelInformation._bestNumberOfMoves[i - 1] != "N/A" || savedInformation._isUnlocked[i]);
                                }
                                else
                                {
                                    _levelInformation._bestNumberOfMoves[i] = "N/A";
                                    // Past the saved length, only the level directly after the
                                    // last saved one can inherit an unlock.
                                    _levelInformation._isUnlocked[i] = (i == savedInformation._bestNumberOfMoves.Length && savedInformation._isUnlocked[i - 1] || i == 0);
                                }
                            }
                            _dataLoaded = true;
                            Updated = true;
                        }
                    }
                }
            }
        }

        public static bool[] TrialToFull()
        {
            _dataLoaded = false;
            LoadData();
            return UnlockedLevels();
        }

        /// <summary>
        ///Used to flush all the level information. Also returns a bool to help track any errors.
        /// </summary>
        public static bool Flush()
        {
            _levelInformation = new LevelInformation();
            // Resetting leaves only the first level open.
            _levelInformation._isUnlocked[0] = true;
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = new IsolatedStorageFileStream(_fileLocation, FileMode.Create, FileAccess.Write, store))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelInformation));
                        serializer.Serialize(stream, _levelInformation);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///Parses and returns the best number of moves for the associated level number
        /// </summary>
        public static int BestMovesNumber(int levelNumber)
        {
            int ret;
            // "N/A" fails to parse, so unscored levels return 0.
            Int32.TryParse(_levelInformation._bestNumberOfMoves[levelNumber], out ret);
            return ret;
        }

        /// <summary>
        ///Returns all the bools informing which levels are unlocked
        /// </summary>
        public static bool[] UnlockedLevels()
        {
            // This is the live array, so changes made by a caller alter the stored state.
            return _levelInformation._isUnlocked;
        }

        /// <summary>
        ///Writes both the unlocked bool and the bestMoves stirng together
        /// </summary>
        public static bool Write(string bestNumberOfMoves, int levelNumber)
        {
            if (!_levelInformation._isUnlocked[levelNumber])
            {
                // Unlocking also writes the file, so a first score causes two writes.
                Write(true, levelNumber);
            }
            _levelInformation._bestNumberOfMoves[levelNumber] = bestNumberOfMoves;
            Updated = true;
            return write();
        }

        /// <summary>
        ///Writes only the new unlocked bool, if the level is not unlocked yet.
        /// </summary>
        public static bool Write(bool unlocked, int levelNumber)
        {
            if (!_levelInformation._isUnlocked[levelNumber])
            {
                _levelInformation._isUnlocked[levelNumber] = unlocked;
                return write();
            }
            return true;
        }

        /// <summary>
        ///Calls and returns the data to be serialzed
        /// </summary>
        private static bool write()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = new IsolatedStorageFileStream(_fileLocation, FileMode.Create, FileAccess.Write, store))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelInformation));
                        serializer.Serialize(stream, _levelInformation);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///Serialized to and from. Only needed public to be serialized.
        /// </summary>
        public class LevelInformation
        {
            /// <summary>
            /// Both arrays must keep length 30 to match the loop in LoadData.
            /// </summary>
            public string[] _bestNumberOfMoves = new string[LevelPickerScreen.NumberOfLevels];
            public bool[] _isUnlocked = new bool[LevelPickerScreen.NumberOfLevels];
        }
    }
}
