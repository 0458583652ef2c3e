using System;
using PrivaVex;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Opens the main scene and steps frames until the game quits or the time limit passes,
    /// printing the game's log. Arguments: [trainer] [build type] [time limit in seconds].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var trainer = args.Length > 0 ? Enum.Parse<TrainerNames>(args[0]) : TrainerNames.junior;
            var buildType = args.Length > 1 ? Enum.Parse<BuildType>(args[1]) : BuildType.AlmerenInternalBuild;
            var limit = args.Length > 2 ? float.Parse(args[2]) : 60f;

            Debug.Output = Console.Out;
            Host.Reset();
            MainScene.Build(trainer, buildType).Activate();
            while (!Application.QuitRequested && Time.time < limit) Host.Step();

            Console.WriteLine(Application.QuitRequested
                ? $"The game quit after {Time.time:F2} s."
                : $"Time limit of {limit} s reached; the game did not quit.");
            return Application.QuitRequested ? 0 : 1;
        }
    }
}
