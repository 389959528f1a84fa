/*
 * Round-trips particle arrays through A3RHelper's save and load in a temporary folder. The tests
 * check that a file is a 40-byte header plus 12 bytes per particle, that an empty array loads
 * empty, and that a file shorter than its count needs throws on load. Dispose deletes the folder
 * and its files after each test.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game.Tests
{
    public class A3RHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test writes into its own folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("a3r").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        static particle At(float x, float y, float z)
        {
            particle p = new particle();
            p.r = new Vector3(x, y, z);
            return p;
        }

        [Fact]
        public void RoundTripKeepsCountEveryPositionAndTheFirstRadius()
        {
            string file = Path.Combine(folder, "three.a3r");
            particle[] saved = { At(1.5f, -2f, 3.25f), At(-30f, 0f, 29.5f), At(0.125f, 7f, -8f) };
            // Only the first particle gets a, yet the load is expected to give this value to every
            // particle.
            saved[0].a = 2.5;

            A3RHelper.SaveA3R(saved, file);
            particle[] loaded = A3RHelper.LoadA3R(file);

            // For three particles: 40 + 12 * 3 = 88 bytes.
            Assert.Equal(40 + 12 * saved.Length, new FileInfo(file).Length);
            Assert.Equal(saved.Length, loaded.Length);
            for (int i = 0; i < saved.Length; i++)
            {
                Assert.Equal(saved[i].r, loaded[i].r);
                Assert.Equal(2.5, loaded[i].a);
            }
        }

        [Fact]
        public void NoParticlesIsAHeaderOnlyFileThatLoadsEmpty()
        {
            string file = Path.Combine(folder, "empty.a3r");

            A3RHelper.SaveA3R(new particle[0], file);

            Assert.Equal(40, new FileInfo(file).Length);
            Assert.Empty(A3RHelper.LoadA3R(file));
        }

        [Fact]
        public void HeaderCountingMoreParticlesThanStoredThrows()
        {
            string file = Path.Combine(folder, "short.a3r");
            A3RHelper.SaveA3R(new[] { At(1, 2, 3), At(4, 5, 6) }, file);
            // OpenWrite does not truncate the file, so SetLength cuts it to 52 bytes: the header
            // and only one of the two records.
            using (FileStream fs = File.OpenWrite(file))
                fs.SetLength(40 + 12);

            Assert.Throws<EndOfStreamException>(() => A3RHelper.LoadA3R(file));
        }
    }
}
