// Stand-in for the phone's mail composer (Microsoft.Phone.Tasks), which a desktop does not have:
// Show writes the composed mail to standard output instead of opening a composer.
using System;

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("To: {0}\nSubject: {1}\n\n{2}", To, Subject, Body);
        }
    }
}
