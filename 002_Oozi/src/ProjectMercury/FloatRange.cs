using System;

namespace ProjectMercury
{
    /// <summary>
    /// A value picked uniformly between Min and Max each time a particle is released.
    /// </summary>
    public struct FloatRange
    {
        public float Min;
        public float Max;

        public float Sample(Random random)
        {
            return Min + (float)random.NextDouble() * (Max - Min);
        }
    }
}
