/*
 * Tells whether this is the first running instance through a named mutex; the static field keeps
 * that mutex referenced while the process runs.
 */
using System.Threading;

namespace Obberen.Util
{
    public static class InstanceControl
    {
        private static Mutex mutex;

        public static bool Lock()
        {
            try
            {
                mutex = Mutex.OpenExisting("IC_Obberen");
                return false;
            }
            catch
            {
                bool createdNew;
                mutex = new Mutex(false, "IC_Obberen", out createdNew);
                return createdNew;
            }
        }
    }
}
