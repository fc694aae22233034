using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// A localized line that also carries a voice clip.
    /// </summary>
    public class AudioLocalizedLine : LocalizedLine
    {
        /// <summary>
        /// The audio file for this line of dialogue.
        /// </summary>
        public AudioClip AudioClip;
    }

}
