/*
 * Starts the game after loading its default config and controls text, and on any failure prints an
 * error report to the console before rethrowing.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Solar2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
		{
			try
			{
			    // Both defaults are read from the program's folder before Main is created.
			    Solar2.Main.DefaultConfigString = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.txt"));
			    // Both files are read inside the try, so a missing or unreadable file also ends up
			    // in the error report below.
			    Solar2.Main.DefaultControlsString = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "controls.txt"));
			    using (var game = new Main())
					game.Run();
			}
            catch (Exception e)
			{

                string message = e.Message;
                string stackTrace = e.StackTrace;

                // An outer message starting with "inner" carries the stack text itself: "innerat
                // X.Y()" gives stackTrace "at X.Y()", and the inner exception's message is
                // reported instead.
                if ((e.Message.StartsWith("inner")) && (e.InnerException != null))
                {
                    message = e.InnerException.Message;
                    stackTrace = e.Message.Replace("inner", string.Empty);

                }

                string s = "**** An Error has been found in Solar 2 v1.13 ANDROID ****\n" +
                           "Please take a screenshot of this log and send it to support@studio.example\n";

                    s += "\n";
                    s += "--- Error Message ---\n";
                    s += message + "\n";
                    s += "\n";
                    s += "--- Stack Trace ---\n";
                    s += stackTrace + "\n";

                    System.Console.WriteLine(s);

                    // Rethrown after printing so the failure still ends the program.
                    throw e;

			}

        }


    }
}
