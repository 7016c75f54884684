namespace DiggGame
{
#if WINDOWS || XBOX || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (SvMainGame game = new SvMainGame())
            {
                game.Run();
            }
        }
    }
#endif
}
