/*
 * Keeps global input state in statics: a fixed set of named buttons, the active InputAdapter and a
 * control-override mode. BeginControlOverride registers a callback and sets OverrideControls. The
 * override ends when EndControlOverride is called, or when Update sees BackButton in the Down
 * state. Ending it runs every registered callback once and then clears them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Eltalix
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance;

        /// <summary>
        /// These Button objects are static, so the same instances outlive scene changes and any one
        /// InputManager.
        /// </summary>
        public static Button ActionButton = new Button("actionButton");
        public static Button SkipIntroButton = new Button("skipIntroButton");
        public static Button TeleportButton = new Button("teleportButton");
        public static Button BackButton = new Button("backButton");
        public static Button MenuButton = new Button("menuButton");
        public static Button CancelActionButton = new Button("cancelActionButton");
        public static Button TurnLeftButton = new Button("turnLeftButton");
        public static Button TurnRightButton = new Button("turnRightButton");

        public static ControlNames ControlNames { get; private set; }

        public static bool OverrideControls { get; private set; }

        [SerializeField]
        private InputAdapter _adapter;

        /// <summary>
        /// Null until an InputManager has run Awake.
        /// </summary>
        public static InputAdapter Adapter { get { return Instance ? Instance._adapter : null; } }

        public static void BeginControlOverride( UnityAction action ) {
            OverrideControls = true;
            // Repeated calls add more listeners, and all of them run when the override ends.
            s_overrideControlsAction.AddListener( action );
        }

        public static void EndControlOverride() {
            if ( OverrideControls ) {
                OverrideControls = false;
                // Listeners are invoked before RemoveAllListeners, so each runs exactly once.
                // ActionButton is then cleared so no leftover action state carries past the
                // override.
                s_overrideControlsAction.Invoke();
                s_overrideControlsAction.RemoveAllListeners();
                ActionButton.Status = ButtonStatus.None;
            }
        }

        private static UnityEvent s_overrideControlsAction = new UnityEvent();

        private void Awake()
        {
            Instance = this;
            ControlNames = new ControlNames();
        }

        private void Start()
        {
            if ( !_adapter ) {
                Debug.LogError( "InputManager requires and instance of InputAdapter!" );
                // Disabling the component also stops Update, so BackButton can no longer end an
                // override.
                enabled = false;
            }
        }

        private void Update()
        {
            if ( OverrideControls && BackButton.Status == ButtonStatus.Down ) {
                EndControlOverride();
            }
        }

        private void OnValidate()
        {
            if ( !_adapter ) {
                // When the field is empty in the editor, it is filled from an InputAdapter on the
                // same GameObject.
                _adapter = GetComponent<InputAdapter>();
            }
        }
    }
}
