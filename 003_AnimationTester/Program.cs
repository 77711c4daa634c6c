namespace Oozi
{
    /// <summary>
    /// Starts the animation tester, the game's second program.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (AnimationTester tester = new AnimationTester())
            {
                tester.Run();
            }
        }
    }
}
