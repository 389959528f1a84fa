using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

        /// <summary>
        /// Holds Up for more frames than the 150 units to the centre take at 2 a frame, and checks
        /// after each frame that the camera is still on the side it started from.
        /// </summary>
        [Fact]
        public void HoldingUpStopsTheCameraShortOfTheCentre()
        {
            using (global::Game.Game game = new global::Game.Game())
            {
                game.RunOneFrame();
                // Keyboard.GetState reports the keys in this list, which the platform fills.
                List<Keys> held = (List<Keys>)typeof(Keyboard)
                    .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                FieldInfo position = typeof(global::Game.Game)
                    .GetField("cameraPosition", BindingFlags.NonPublic | BindingFlags.Instance);
                Vector3 target = (Vector3)typeof(global::Game.Game)
                    .GetField("cameraTarget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
                Vector3 start = (Vector3)position.GetValue(game) - target;
                held.Add(Keys.Up);
                for (int frame = 0; frame < 100; frame++)
                {
                    game.RunOneFrame();
                    Assert.True(Vector3.Dot((Vector3)position.GetValue(game) - target, start) > 0);
                }
            }
        }
    }
}
