/*
 * Reads and writes particle snapshots as a fixed binary header followed by packed XYZ positions. A
 * private header class converts its fields to and from a 40-byte block. SaveA3R fills the header's
 * count and radius from the array, then writes the header bytes and the positions. LoadA3R reads
 * and parses the same block, seeks to the stored data offset and reads as many positions as the
 * header counts. Field order and widths are defined only by the header's byte properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Game
{
    public static class A3RHelper
    {
        /// <summary>
        /// Fields are laid out as file type (4 bytes), particle count (4), data start (4), version
        /// (12) and radius (8). That makes 32 bytes inside a 40-byte block whose last 8 bytes stay
        /// zero.
        /// </summary>
        private class A3RHeader
        {
            #region Fields
            string _fileType = "a3r";
            int _particlesCount = 0;
            string _version = "a";
            int _dataStart = 0;
            double _particleRadius = 1.0;
            #endregion
            #region Constructors and Destructors
            public A3RHeader()
            {
                // GetBytes always returns a 40-byte array, so every new header points its data
                // start at offset 40, directly after the header that SaveA3R writes.
                _dataStart = GetSize(); // this is close enough for our purposes
            }
            #endregion
            #region Public Properties
            public int DataStart
            {
                get
                {
                    return _dataStart;
                }
            } // end property DataStart
            /// <summary>
            /// The getter copies the text into a fixed 4-byte slot, so the stored type must encode
            /// to at most 4 ASCII bytes or the encoder throws. The setter decodes every byte it is
            /// given, so a value read back keeps any zero padding as trailing characters.
            /// </summary>
            protected byte[] FileTypeBytes
            {
                get
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    byte[] bytes = new byte[4];
                    encoding.GetBytes(_fileType,
                         0,
                         _fileType.Length,
                         bytes,
                         0);
                    return bytes;
                }
                set
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    _fileType = encoding.GetString(value);
                }
            } // end property FileTypeBytes
            public int ParticlesCount
            {
                get
                {
                    return _particlesCount;
                }
                set
                {
                    _particlesCount = value;
                }
            } // end property ParticlesCount
            /// <summary>
            /// Integers and the radius go through BitConverter and so use the host's byte order,
            /// whereas BinaryReader and BinaryWriter handle the positions as little-endian.
            /// </summary>
            protected byte[] ParticlesCountBytes
            {
                get
                {
                    return BitConverter.GetBytes(_particlesCount);
                }
                set
                {
                    _particlesCount =
                         BitConverter.ToInt32(value, 0);
                }
            } // end property ParticlesCountBytes
            /// <summary>
            /// Uses the same scheme as the file type with a 12-byte slot; the default "a" fills one
            /// byte and leaves eleven zeros.
            /// </summary>
            protected byte[] VersionBytes
            {
                get
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    byte[] bytes = new byte[12];
                    encoding.GetBytes(_version,
                         0,
                         _version.Length,
                         bytes,
                         0);
                    return bytes;
                }
                set
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    _version = encoding.GetString(value);
                }
            } // end property VersionBytes
            protected byte[] DataStartBytes
            {
                get
                {
                    return BitConverter.GetBytes(_dataStart);
                }
                set
                {
                    _dataStart = BitConverter.ToInt32(value, 0);
                }
            } // end property DataStartBytes
            public double ParticleRadius
            {
                get
                {
                    return _particleRadius;
                }
                set
                {
                    _particleRadius = value;
                }
            } // end property ParticleRadius
            protected byte[] ParticleRadiusBytes
            {
                get
                {
                    return BitConverter.GetBytes(_particleRadius);
                }
                set
                {
                    _particleRadius = BitConverter.ToDouble(value, 0);
                }
            } // end property ParticleRadiusBytes
            #endregion
            #region Public Methods 
            /// <summary>
            /// The value is 40 whatever the fields hold, because GetBytes allocates a fixed buffer.
            /// LoadA3R uses it as the number of bytes to read before parsing.
            /// </summary>
            public int GetSize()
            {
                return GetBytes().Length;
            } // end method GetSize
            /// <summary>
            /// Each width comes from a getter whose output length is fixed (4 bytes for the file
            /// type, 4 for each integer, 12 for the version), whatever bytes were just assigned.
            /// </summary>
            public static A3RHeader ReadBytes(
                 byte[] input)
            {
                A3RHeader returnValue = new A3RHeader();
                // move along the array, grabbing a type at a time
                int currentPosition = 0;
                // Offsets run 0, 4, 8, 12 and 24 and end at 32; any bytes past that are ignored.
                // Too few bytes for an integer or double slot make BitConverter throw, while a
                // short text slot only yields a shorter string.
                returnValue.FileTypeBytes = input.Skip(currentPosition).Take(returnValue.FileTypeBytes.Length).ToArray();
                currentPosition += returnValue.FileTypeBytes.Length;
                returnValue.ParticlesCountBytes = input.Skip(currentPosition).Take(returnValue.ParticlesCountBytes.Length).ToArray();
                currentPosition += returnValue.ParticlesCountBytes.Length;
                returnValue.DataStartBytes = input.Skip(currentPosition).Take(returnValue.DataStartBytes.Length).ToArray();
                currentPosition += returnValue.DataStartBytes.Length;
                returnValue.VersionBytes = input.Skip(currentPosition).Take(returnValue.VersionBytes.Length).ToArray();
                currentPosition += returnValue.VersionBytes.Length;
                returnValue.ParticleRadiusBytes = input.Skip(currentPosition).Take(returnValue.ParticleRadiusBytes.Length).ToArray();
                currentPosition += returnValue.ParticleRadiusBytes.Length;
                return returnValue;
            } // end method ReadBytes
            /// <summary>
            /// The write order must match the read order in ReadBytes; changing one without the
            /// other misaligns every field after the change.
            /// </summary>
            public byte[] GetBytes()
            {
                byte[] fileTypeBytes = FileTypeBytes;
                byte[] particlesCountBytes = ParticlesCountBytes;
                byte[] dataStartBytes = DataStartBytes;
                byte[] versionBytes = VersionBytes;
                byte[] particleRadiusBytes = ParticleRadiusBytes;
                byte[] bytes = new byte[40];
                int currentPosition = 0;
                fileTypeBytes.CopyTo(bytes, currentPosition);
                currentPosition += fileTypeBytes.Length;
                particlesCountBytes.CopyTo(bytes, currentPosition);
                currentPosition += particlesCountBytes.Length;
                dataStartBytes.CopyTo(bytes, currentPosition);
                currentPosition += dataStartBytes.Length;
                versionBytes.CopyTo(bytes, currentPosition);
                currentPosition += versionBytes.Length;
                particleRadiusBytes.CopyTo(bytes, currentPosition);
                currentPosition += particleRadiusBytes.Length;
                return bytes;
            } // end method GetBytes
            #endregion
        } // end class A3RHeader
        /// <summary>
        /// Only X, Y and Z are stored per particle, and every particle takes the header's radius
        /// as its a, so v and f keep their constructor defaults.
        /// </summary>
        public static particle[] LoadA3R(string filename)
        {
            A3RHeader header = new A3RHeader();
            List<particle> particles = new List<particle>();
            using (FileStream fs = File.OpenRead(filename))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // A default header is created only to learn how many bytes to read.
                    byte[] headerBytes = new byte[header.GetBytes().Length];
                    br.Read(headerBytes, 0, headerBytes.Length);
                    header = A3RHeader.ReadBytes(headerBytes);
                    // The loader seeks to the stored offset rather than assuming the header
                    // length; files from SaveA3R store 40.
                    fs.Seek(header.DataStart, SeekOrigin.Begin);
                    for (int i = 0; i < header.ParticlesCount; i++)
                    {
                        particle Particle = new particle();
                        // Each particle is three 4-byte floats in X, Y, Z order. A file holding
                        // fewer positions than the count claims ends in an EndOfStreamException.
                        Particle.r.X = br.ReadSingle();
                        Particle.r.Y = br.ReadSingle();
                        Particle.r.Z = br.ReadSingle();
                        Particle.a = header.ParticleRadius;
                        particles.Add(Particle);
                    }
                    br.Close();
                    fs.Close();
                }
            }
            return particles.ToArray();
        }
        public static void SaveA3R(particle[] particles, string filename)
        {
            A3RHeader header = new A3RHeader();
            // Only the first particle's a is stored as the shared radius, and an empty array keeps
            // the default 1.0.
            header.ParticlesCount = particles.Length;
            if (particles.Length > 0)
                header.ParticleRadius = particles[0].a;
            using (FileStream fs = File.Create(filename))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    // For 100 particles the file is 40 + 100 × 12 = 1240 bytes.
                    bw.Write(header.GetBytes());
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particle Particle = particles[i];
                        bw.Write(Particle.r.X);
                        bw.Write(Particle.r.Y);
                        bw.Write(Particle.r.Z);
                    }
                    bw.Close();
                    fs.Close();
                }
            }
        }
    }
}
