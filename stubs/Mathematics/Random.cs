// Stand-in for Unity.Mathematics' Random: a small seeded xorshift generator; the same index always
// gives the same sequence.
namespace Unity.Mathematics
{
    public partial struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            state = seed == 0 ? 1u : seed;
        }

        /// <summary>Scrambles the index so that neighbouring indices start far apart.</summary>
        public static Random CreateFromIndex(uint index)
        {
            uint h = index + 0x9E3779B9u;
            h = (h ^ (h >> 16)) * 0x85EBCA6Bu;
            h = (h ^ (h >> 13)) * 0xC2B2AE35u;
            return new Random(h ^ (h >> 16));
        }

        public float NextFloat(float min, float max) => min + (max - min) * ((NextState() >> 8) / 16777216f);

        uint NextState()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }
    }
}
