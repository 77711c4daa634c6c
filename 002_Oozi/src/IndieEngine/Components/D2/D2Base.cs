namespace IndieEngine.Components.D2
{
    /// <summary>
    /// Common base of D2Element and Component, so the alignment enums can be written unqualified
    /// both in elements and in menu components. Synonyms share a value.
    /// </summary>
    public abstract class D2Base
    {
        public enum HorizontalAlignmentType { Left, CENTER, RIGHT, Center = CENTER, MIDDLE = CENTER }

        public enum VerticalAlignmentType { TOP, CENTER, Top = TOP, Center = CENTER, MIDDLE = CENTER }
    }
}
