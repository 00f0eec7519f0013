using Microsoft.Xna.Framework;

namespace Doodle.Escape.UI
{
    //A position manager is used to help position the game objects, buttons etc.
    public static class PositionManager
    {
        //All position Rectangles and Vectors are declared here.
        //Position Rectangles need to be updated because they affect how the phone detects touch screen presses, this is done here rather than in the various scripts using them.
        public static Rectangle GameBackgroundRectangle         = new Rectangle(0,0,800,480);
        public static Rectangle GameTitleRectangle              = new Rectangle(0, 0, 550, 200);
        public static Vector2 ScreenNamePosition                = new Vector2(5, 5);
        /// <summary>
        /// Sentinel (-1,-1) marks "nothing found" in Enemy.SortMovementBin; grid cells are never
        /// negative, so it cannot match a real cell.
        /// </summary>
        public static Vector2 ResetPosition                     = new Vector2(-1);
        /// <summary>
        /// The grid starts 32 pixels down. A cell maps to pixels as cell*50 + start, so cell (2,3)
        /// is drawn at (100,182).
        /// </summary>
        public static Vector2 GameGridStart                     = new Vector2(0,32);
       
        //------------------
        //Main Menu
        //-----------------
        public static Rectangle PageLeft                        = new Rectangle(5, 425, 100, 50);
        /// <summary>
        /// Touch detection reads these rectangles, so moving a drawn button also means moving its
        /// hit area here.
        /// </summary>
        public static Rectangle PageRight                       = new Rectangle(695, 425, 100, 50);
        //------------------
        //Game
        //-----------------
        public static Rectangle ResetLevelPosition              = new Rectangle(370, 420, 60, 60);
        /// <summary>
        /// This overlaps ResetLevelPosition, so which one takes a touch depends on which screen
        /// checks it.
        /// </summary>
        public static Rectangle BuyFullGamePosition             = new Rectangle(240, 420, 320, 80);
        
        //These rectangles are for the control input side of the game
        public static Rectangle[] ControlPositions              = new Rectangle[4] { 
            new Rectangle(20, 407, 100,  73 ), 
            new Rectangle(170, 407, 100, 73 ), 
            new Rectangle(530, 407, 100, 73 ),
            new Rectangle(680, 407, 100, 73 )};
        //These vectors are used in conjuction with the rectangles above, to position the character
        public static Vector2[] ControlMovements                = new Vector2[4]{ new Vector2(0,-1),new Vector2(1,0),new Vector2(0,1),new Vector2(-1,0)};
        
        //The feedback stars are images drawned onto the screen after successfully finishing a level
        public static Rectangle[] FeedbackStars3                = new Rectangle[3]{ new Rectangle(350,288,30,30),new Rectangle(385,288,30,30),new Rectangle(420,288,30,30)};
        /// <summary>
        /// The two-star row is shifted half a star step from the three-star row so it stays
        /// centred.
        /// </summary>
        public static Rectangle[] FeedbackStars2                = new Rectangle[2]{ new Rectangle(367,288,30,30),new Rectangle(402,288,30,30)};
        /// <summary>
        /// The single star uses the middle slot of the three-star row.
        /// </summary>
        public static Rectangle[] FeedbackStars1                = new Rectangle[1]{ new Rectangle(385,288,30,30)};

    }
}
