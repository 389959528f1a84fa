using Xunit;

namespace Game.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Starts Game as Program does, from the test output where the build copies test100.a3r
        /// and Content/Models, and runs one frame: initialize, load the sphere, update and draw.
        /// </summary>
        [Fact]
        public void GameLoadsTheShippedParticlesAndSphereAndRunsAFrame()
        {
            using (global::Game.Game game = new global::Game.Game())
            {
                game.RunOneFrame();
            }
        }
    }
}
