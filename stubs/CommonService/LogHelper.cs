// Stand-in for the host's CommonService framework, which can't be had here: its interface log, on standard error.
using System;

namespace CommonService
{
    public static class LogHelper
    {
        public static void InfoInterface(string title, string content)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + title + " " + content);
        }
    }
}
