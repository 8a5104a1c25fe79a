using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// Writes messages to standard error when they are at least as severe as level.
    /// </summary>
    [ComVisible(true)]
    public class Logger
    {
        /// <summary>
        /// Levels from the most severe to the least.
        /// </summary>
        public enum Loglevel { LL_ERROR, LL_WARNING, LL_GOODNEWS, LL_INFO, LL_DEBUG }

        /// <summary>
        /// The logger of the motorcycle graph and the straight skeleton.
        /// </summary>
        public static Logger Mcg = new Logger();

        /// <summary>
        /// The least severe level written; warnings and errors by default.
        /// </summary>
        public Loglevel level = Loglevel.LL_WARNING;

        public void log(Loglevel l, string message)
        {
            if (l <= level)
                Console.Error.Write(message);
        }
    }

    /// <summary>
    /// A stopwatch per name; stopping one logs its total time at the info level.
    /// </summary>
    [ComVisible(true)]
    public class Timings
    {
        public static Timings timings = new Timings();

        private Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();

        public void startTiming(string name)
        {
            Stopwatch w;
            lock (watches)
            {
                if (!watches.TryGetValue(name, out w))
                    watches[name] = w = new Stopwatch();
            }
            w.Start();
        }

        public void stopTiming(string name)
        {
            Stopwatch w;
            lock (watches)
            {
                if (!watches.TryGetValue(name, out w))
                    return;
            }
            w.Stop();
            Logger.Mcg.log(Logger.Loglevel.LL_INFO, string.Format("Timing {0}: {1} s\n", name, w.Elapsed.TotalSeconds));
        }
    }
}
