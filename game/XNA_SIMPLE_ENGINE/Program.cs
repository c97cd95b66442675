namespace XNA_SIMPLE_ENGINE
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Run blocks until the game exits, and the using block then disposes it.
            using (engineMain game = new engineMain())
            {
                game.Run();
            }
        }
    }
}
