namespace IndieEngine.Components.D2
{
    /// <summary>Ready-made half-second alpha fades; the caller sets Target and adds them to a set.</summary>
    public static class D2AnimationFactory
    {
        const float FadeTime = 0.5f;

        public static D2Animation CreateFadeInAnimation()
        {
            return CreateLateFadeInAnimation(0);
        }

        public static D2Animation CreateFadeOutAnimation()
        {
            D2Animation animation = new D2Animation();
            animation.AddKey(new D2Key(0, 1, D2Key.KeyType.ALPHA));
            animation.AddKey(new D2Key(FadeTime, 0, D2Key.KeyType.ALPHA));
            return animation;
        }

        /// <summary>Stays transparent for delay seconds, then fades in.</summary>
        public static D2Animation CreateLateFadeInAnimation(float delay)
        {
            D2Animation animation = new D2Animation();
            animation.AddKey(new D2Key(0, 0, D2Key.KeyType.ALPHA));
            if (delay > 0)
                animation.AddKey(new D2Key(delay, 0, D2Key.KeyType.ALPHA));
            animation.AddKey(new D2Key(delay + FadeTime, 1, D2Key.KeyType.ALPHA));
            return animation;
        }
    }
}
