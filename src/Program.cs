/*
 * Creates the game, runs it until it exits, then disposes it.
 */
namespace Doodle.Escape.UI
{
    public static class Program
    {
        public static void Main()
        {
            using (var game = new PuzzleGame())
                game.Run();
        }
    }
}
