using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Doodle.Escape.UI.Models
{
    /// <summary>
    /// Level 0 means "new level". Saved levels use numbers 1 to NumberOfLevels - 1, and a count of
    /// 1 means none are saved.
    /// </summary>
    public static class CreatorIsolatedStorage
    {
        private const string _numberOfLevelsLocation = "numberoflevels.txt";

        private static int _level;

        /// <summary>
        /// Built from the shared _level, so read and write set _level first. Example: level 3 gives
        /// "userLevel3.txt".
        /// </summary>
        private static string _fileLocation { get { return String.Format("userLevel{0}.txt", _level); } }

        private static int _numberOfLevels;
        public static int NumberOfLevels { get { return _numberOfLevels; } }

        private static bool _dataLoaded = false;

        public static void LoadData()
        {
            // The count file is read only while the count is 0 and no earlier read has succeeded.
            if (_numberOfLevels == 0 && _dataLoaded == false)
                _numberOfLevels = readInt(_numberOfLevelsLocation);
        }

        // throws if the level was not found
        public static LevelCreator.CreatorTile[,] read(int levelNumber)
        {
            _level = levelNumber;
            // Level 0 is a freshly built blank map, never read from storage.
            if (levelNumber == 0)
                return creatorTiles(createStartCreateMap());
            else if (levelNumber < _numberOfLevels)
                return creatorTiles(ExtensionMethods.Read<LevelCreator.CreatorTile[][]>(_fileLocation));
            else
                throw new Exception("no level exists");
        }

        public static void write(LevelCreator.CreatorTile[,] tiles, int levelNumber)
        {
            _level = levelNumber;
            if (levelNumber == 0)
            {
                // The count is raised and saved first, then the new level takes index count - 1.
                // Example: a count of 1 becomes 2, and the level is saved as userLevel1.txt.
                _numberOfLevels++;
                ExtensionMethods.Write<int>(_numberOfLevels, _numberOfLevelsLocation);
                _level = _numberOfLevels - 1;
                ExtensionMethods.Write<LevelCreator.CreatorTile[][]>(creatorTilesToJaggedArray(tiles), _fileLocation);

            }
            else
            {
                ExtensionMethods.Write<LevelCreator.CreatorTile[][]>(creatorTilesToJaggedArray(tiles), _fileLocation);
            }
        }

        public static bool Flush()
        {
            _numberOfLevels = 1;

            // Persists 1, meaning no levels, as the count in memory is. Existing userLevel files
            // are left on disk and get overwritten by later saves.
            return ExtensionMethods.Write<int>(1, _numberOfLevelsLocation);
        }

        private static int readInt(string fileName)
        {
            try
            {
                IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForApplication();
                // Closed after the read, or the next save of the count could not open the file.
                using (IsolatedStorageFileStream reader = storageFile.OpenFile(fileName, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(int));
                    // Set once the file opens, before its contents are parsed.
                    _dataLoaded = true;
                    return (int)serializer.Deserialize(reader);
                }
            }
            catch
            {
                // A missing or unreadable count file yields 1, meaning no saved levels, and leaves
                // _dataLoaded false.
                return 1;
            }
        }

        // creates an empty starting map for a new level
        private static LevelCreator.CreatorTile[][] createStartCreateMap()
        {
            // A 16 by 8 grid of tiles starting 32 px down.
            Vector2 _topLeftPoint = new Vector2(0f, 32f);
            int _width = 16;
            int _height = 8;

            LevelCreator.CreatorTile[,] _tiles = new LevelCreator.CreatorTile[_width, _height];

            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    _tiles[x, y] = new LevelCreator.CreatorTile()
                    {
                        TextureValue = 0,
                        TilePosition = new Rectangle(
                            (int)(x * Tile.Size.X + _topLeftPoint.X),
                            (int)(y * Tile.Size.Y + _topLeftPoint.Y),
                            Tile.Width,
                            Tile.Height)
                    };
                }
            }
            return creatorTilesToJaggedArray(_tiles);
        }

        // converts a 2d array to a jagged array
        private static LevelCreator.CreatorTile[][] creatorTilesToJaggedArray(LevelCreator.CreatorTile[,] _tiles)
        {
            // XmlSerializer cannot handle multidimensional arrays, so tiles are stored as rows
            // indexed [y][x].
            LevelCreator.CreatorTile[][] _arrayTiles = new LevelCreator.CreatorTile[_tiles.GetLength(1)][];

            for (int y = 0; y < _tiles.GetLength(1); y++)
            {
                LevelCreator.CreatorTile[] _tilesinRow = new LevelCreator.CreatorTile[_tiles.GetLength(0)];

                for (int x = 0; x < _tiles.GetLength(0); x++)
                {
                    _tilesinRow[x] = _tiles[x, y];
                }

                _arrayTiles[y] = _tilesinRow;
            }

            return _arrayTiles;
        }

        // converts a jagged array to a 2d array
        private static LevelCreator.CreatorTile[,] creatorTiles(LevelCreator.CreatorTile[][] _arrayTiles)
        {
            // Width comes from the first row, so an empty outer array throws, and all rows must be
            // at least that long.
            LevelCreator.CreatorTile[,] _tiles = new LevelCreator.CreatorTile[_arrayTiles[0].Length, _arrayTiles.Length];

            for (int y = 0; y < _tiles.GetLength(1); y++)
            {
                for (int x = 0; x < _tiles.GetLength(0); x++)
                {
                    _tiles[x, y] = _arrayTiles[y][x];
                }
            }

            return _tiles;
        }
    }
}
