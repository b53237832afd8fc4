using System;
using PhotoSearch.util;

namespace PhotoSearch.subsystem.log
{
    /// <summary>
    /// Logs how long a named step took. Each thread times its own step.
    /// </summary>
    class PerfUtil
    {
        [ThreadStatic]
        private static string stepName;
        [ThreadStatic]
        private static long startTime;

        public static void Start(string name)
        {
            stepName = name;
            startTime = ProfileUtil.currentTimeMillis();
        }

        public static void Stop()
        {
            LogUtil.D(string.Format("{0}耗时：{1}ms", stepName, ProfileUtil.currentTimeMillis() - startTime));
        }
    }
}
