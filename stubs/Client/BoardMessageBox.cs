// Stand-in for the client's message box, a WPF window not rebuilt here (see README): it writes
// the message to the console and answers what the host set as the user's answer.
using System;
using System.Windows;

namespace BoardClientLibrary
{
    public static class BoardMessageBox
    {
        public static MessageBoxResult Answer { get; set; } = MessageBoxResult.OK;

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            Console.WriteLine(image + " " + caption + ": " + text);
            return Answer;
        }
    }
}
