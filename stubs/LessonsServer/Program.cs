using System;
using System.Threading;

namespace LessonsServer
{
    /// <summary>
    /// Runs the lessons server stand-in until Ctrl+C. Argument: [port], 5080 by default. It opens
    /// one lesson and prints the settings that point the game at it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new LessonsServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine($"LESSONS_SERVER_URL={server.Url}");
            Console.WriteLine($"GAME_PAGE_URL={server.OpenLesson()}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
        }
    }
}
