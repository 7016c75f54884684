// Stand-in for the Xbox 360 Thread.SetProcessorAffinity of XNA: a PC schedules threads on any
// core, so it does nothing.
namespace System.Threading
{
    public static class ThreadAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
