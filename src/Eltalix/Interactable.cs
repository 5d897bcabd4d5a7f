/*
 * Base class for objects the pointer can hover and press. Hovering recolors the child renderers,
 * shows an optional highlight object and tints an optional border image. Ending hover restores the
 * normal color, or the completed color for a finished collectible. Pressing up invokes the
 * onInteract event, and subclasses can override each of these virtual hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Eltalix
{
	public class Interactable : MonoBehaviour
    {
		#region Fields

		[SerializeField]
        protected UnityEvent onInteract;
        [Header("Interactable")]

		// This image has been added by request
		// To wrap the audio container.
		[SerializeField]
		protected Image AudioContainerImage;
		[SerializeField]
		protected FontStyles fontStyles;

		[SerializeField]
        protected GameObject highlight;
        public GameObject HighlightObj
        {
            get { return highlight; }
        }
        /// <summary>
        /// Cached once in Start, so renderers added later are not recolored.
        /// </summary>
        Renderer[] objectRenderers;
        /// <summary>
        /// Emission and rim colors for the idle, completed-collectible and highlighted states.
        /// </summary>
        static Color normalColor = new Color(0.22f, 0.416f, 0.706f);
        static Color completedColor = new Color(.267f, .267f, .267f);
        static Color highlightColor = new Color(.29f, .957f, .416f);
        bool blockChange = false;

		#endregion

		protected virtual void Start()
        {
            objectRenderers = GetComponentsInChildren<Renderer>();
            Dim();
        }

        /// <summary>
        /// Does nothing while an overlay transition runs. Otherwise it fires the inspector event
        /// and then clears the input adapter's button lock.
        /// </summary>
        public virtual void Activate()
        {
            if (NexusManager.IsTransitioningWithOverlay)
            {
                Debug.LogWarning("Early out of Interactable.Activate() since IsTransitioningWithOverlay is true.");
                return;
            }

            onInteract.Invoke();
            InputManager.Adapter.ButtonLock = false;
        }

        public virtual void Hover(Vector3 interactionPoint)
        {
            Highlight();
        }
        public virtual void EndHover()
        {
            Dim();
        }

        public virtual void PressDown() { }
        public virtual void PressUp() { Activate(); }

        public void Highlight()
        {
            HighlightUI(true);
            if (highlight)
                HighlightObject(true);
        }

        void Dim()
        {
            blockChange = true;
            if (highlight)
                HighlightObject(false);
            HighlightUI(false);
        }

        /// <summary>
        /// Only the optional border image changes here, and both of its colors come from
        /// fontStyles.
        /// </summary>
        void HighlightUI(bool highlighted)
        {
            if (AudioContainerImage != null) {
                AudioContainerImage.color = highlighted ? fontStyles.HighlightBorderColor : fontStyles.DefaultBorderColor;
            }
		}

        /// <summary>
        /// The highlighted state wins. Otherwise a completed ICollectible shows grey instead of
        /// blue. Reading material gives each renderer its own material copy, so the shared material
        /// asset is left unchanged.
        /// </summary>
        void HighlightObject(bool highlighted)
        {
            Color color;
            if (highlighted)
                color = highlightColor;
            else
            {
                color = normalColor;
                var collectible = this as ICollectible;
                if (collectible != null)
                {
                    bool complete = collectible.GetCompletionStatus();
                    if (complete)
                        color = completedColor;
                }
            }

            for (int i = 0; i < objectRenderers.Length; i++) {
                objectRenderers[i].material.SetColor("_EmissionColor", color);
                objectRenderers[i].material.SetColor("_RimColor", color);
            }
            highlight.SetActive(highlighted);
        }
    }
}
