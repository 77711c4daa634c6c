namespace ProjectMercury
{
    /// <summary>
    /// Walks Count particles of Buffer starting at Start. First is read before the first
    /// MoveNext, so a do/while over a non-empty range visits each particle once.
    /// </summary>
    public struct ParticleIterator
    {
        private readonly Particle[] buffer;
        private readonly int end;
        private int index;

        public ParticleIterator(Particle[] buffer, int activeCount, int start, int count)
        {
            this.buffer = buffer;
            this.index = start;
            this.end = System.Math.Min(start + count, activeCount);
        }

        public Particle[] Buffer
        {
            get { return buffer; }
        }

        public Particle First
        {
            get { return buffer[index]; }
        }

        public bool MoveNext(ref Particle particle)
        {
            if (++index >= end)
                return false;
            particle = buffer[index];
            return true;
        }
    }
}
