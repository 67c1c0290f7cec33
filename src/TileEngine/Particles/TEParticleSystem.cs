using System;

namespace TileEngine.Particles
{
    public static class TEParticleSystem
    {
        /// <summary>
        /// Whether the game runs on Android, where maps are smaller.
        /// </summary>
        public static bool IsAndroid;
    }

    [Flags]
    public enum TEParticleFlag
    {
        None = 0
    }
}
