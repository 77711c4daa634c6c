namespace IndieEngine.Components.D2
{
    /// <summary>A keyframe: the value (0..1 for ALPHA) the target reaches at Time seconds.</summary>
    public class D2Key
    {
        public enum KeyType { ALPHA }

        public float Time { get; private set; }
        public float Value { get; private set; }
        public KeyType Type { get; private set; }

        public D2Key(float time, float value, KeyType type)
        {
            Time = time;
            Value = value;
            Type = type;
        }
    }
}
