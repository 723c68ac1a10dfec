namespace TheDeepCave2
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (TheDeepCave2 game = new TheDeepCave2())
            {
                game.Run();
            }
        }
    }
#endif
}
