namespace Oozi
{
    public static class InGameUI
    {
        /// <summary>
        /// Atlas item numbers (1-based, as SetTextureCoords takes them): INFO_PANEL and LOADING_BASE index the loading screen's idle
        /// animation atlas, VOLUME_BACKGROUND and VOLUME_BAR index UIMenu.InterfaceTextureInfo.
        /// </summary>
        public enum Silhouettes
        {
            INFO_PANEL = 1,
            LOADING_BASE,
            VOLUME_BACKGROUND,
            VOLUME_BAR
        }
    }
}
