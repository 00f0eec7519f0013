// Stand-in for the phone's marketplace (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. It always answers unpaid: IsTrialMode is true unless a test's own call sets
// SimulateTrialMode to false, and ShowMarketplace buys nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None
    }

    public static class Guide
    {
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: the purchase page would open here; nothing is bought.");
        }

        /// <summary>
        /// Writes the box to standard output and answers at once with the focus button.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Message box: {0}: {1} [{2}]", title, text, string.Join(", ", buttons));
            var answer = new TaskCompletionSource<int?>(state);
            answer.SetResult(focusButton);
            if (callback != null)
                callback(answer.Task);
            return answer.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
