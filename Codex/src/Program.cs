namespace Codex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, which happens when the game loop
            // ends.
            using (CodexGame game = new CodexGame())
            {
                game.Run();
            }
        }
    }
}
