namespace Eltalix
{
    /// <summary>
    /// Build indices of the scenes. Build index 0 is the boot scene the engine loads first, and
    /// the Nexus chunk scenes sit at 5 and 6 (ChunkLoader).
    /// </summary>
    public static class SceneIndices
    {
        public const int INTRO = 1;
        public const int MEV = 2;
        public const int NEX = 3;
        public const int CHV = 4;
        public const int AYT = 7;
        public const int RUS = 8;

        public enum Scene
        {
            INTRO = SceneIndices.INTRO,
            MEV = SceneIndices.MEV,
            NEX = SceneIndices.NEX,
            CHV = SceneIndices.CHV,
            AYT = SceneIndices.AYT,
            RUS = SceneIndices.RUS
        }

        /// <summary>
        /// The boot scene and the intro come before the museum itself.
        /// </summary>
        public static bool IsInit(int index)
        {
            return index == 0 || index == INTRO;
        }

        public static bool IsNexus(int index)
        {
            return index == NEX;
        }
    }
}
