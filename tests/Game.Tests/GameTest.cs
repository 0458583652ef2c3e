using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The engine is static: every test starts from an empty world.
    /// </summary>
    public abstract class GameTest
    {
        protected GameTest() => Host.Reset();

        protected static string[] Errors() =>
            Debug.Messages.Where(m => m.type == LogType.Error || m.type == LogType.Exception).Select(m => m.message).ToArray();
    }
}
