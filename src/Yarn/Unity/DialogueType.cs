namespace Yarn.Unity
{

    /// <summary>
    /// The type of the dialogue.
    /// </summary>
    public enum DialogueType
    {
        /// <summary>
        /// The dialogue is part of a cutscene.
        /// </summary>
        Cutscene,

        /// <summary>
        /// The dialogue is part of a quip.
        /// </summary>
        Quip,

        /// <summary>
        /// The dialogue is part of a slideshow.
        /// </summary>
        Slideshow,
    }
}
