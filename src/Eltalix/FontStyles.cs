using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// Shared colours of the glow beams and the highlight borders.
    /// </summary>
    [CreateAssetMenu(menuName = "EltaLix/Font Styles")]
    public class FontStyles : ScriptableObject
    {
        public static FontStyles Instance { get; private set; }

        public Color GlowBeamCompletedColor = Color.green;
        public Color GlowBeamActiveColor = Color.white;
        public Color HighlightBorderColor = Color.white;
        public Color DefaultBorderColor = Color.grey;

        private void OnEnable()
        {
            Instance = this;
        }
    }
}
