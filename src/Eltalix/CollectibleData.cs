/*
 * A ScriptableObject asset holding one collectible's panorama texture paths, title, speaker, text,
 * site, number in site and narration clip, exposed through read-only properties.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// Data to be displayed in the Panorama view.
    /// </summary>
    [CreateAssetMenu(menuName = "EltaLix/Collectible Data")]
    public class CollectibleData : ScriptableObject
    {
        /// <summary>
        /// ReadOnly shows these paths in the inspector without letting them be edited.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        private string _panoTextureTopPath;

        [ReadOnly]
        [SerializeField]
        private string _panoTextureBottomPath;

        [SerializeField]
        private string _title;

        [SerializeField]
        private Speaker _speaker;

        [TextArea]
        [SerializeField]
        private string _infoText;

        [SerializeField]
        private string _site;

        [SerializeField]
        private int _numberInSite;

        [SerializeField]
        private AudioClip _narration;

        /// <summary>
        /// The left path reads the top field and the right path reads the bottom one.
        /// </summary>
        public string LeftPanoTexturePath => _panoTextureTopPath;
        public string RightPanoTexturePath => _panoTextureBottomPath;
        public string Title => _title;
        public Speaker Speaker => _speaker;
        public string InfoText => _infoText;
        /// <summary>
        /// Site and NumberInSite together key the gallery's collected record.
        /// </summary>
        public string Site => _site;
        public int NumberInSite => _numberInSite;

        public AudioClip Narration => _narration;
    }

}
