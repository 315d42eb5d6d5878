/*
 * Writes debug text both to a debug.log file and to the console through one static writer. Init
 * opens the file once and writes a header, debug writes and flushes, and Close writes a footer and
 * allows a later Init.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace XNACommon
{
    public class XNALog
    {
        private static TextWriter debugwriter;
        private static bool inited = false;

        public static void Init()
        {
            Init("IxmeNia");
        }

        // call initially, pass in title of the run
        public static void Init(String title)
        {
            if (inited == true) return;
            // This StreamWriter constructor overwrites any existing file in the working directory.
            debugwriter = new StreamWriter("debug.log");
            inited = true;
            debug(title + "\n");
            debug( "Last run on: " + System.DateTime.Now.ToString()+"\n");
            debug();
        }


        public static void debug()
        {
            debug("\n");
        }
        // print out all letters in passed string to log file
        public static void debug(string output)
        {
            // Text written before Init or after Close is dropped.
            if (inited == false) return;
            debugwriter.Write(output);
            System.Console.Write(output);
            // Flushing after each write keeps the file current even if Close is never called.
            debugwriter.Flush();
        }

        public static void Close()
        {
            if (inited == false) return;
            debugwriter.WriteLine("****************************************\nDebug file closed.\n");
            debugwriter.Flush();
            debugwriter.Close();
            inited = false;
        }

    }
}
