using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Eltalix {

    /// The <c>MenuManager</c> class manages the System Menu.
    /// This allows the player to use Audio Player and Menu Options, 
    /// as well as return to the Nexus.
    /// 
    public class MenuManager : MonoBehaviour {

        /// <summary>
        /// Returns whether the module is active or not.
        /// If <c>true</c>, the System Menu is currently open.
        /// </summary>
        public static bool IsActive { get; private set; }

        /// <summary>
        /// Returns MenuPoint component of the MenuManager.
        /// This instance marks a specific point within the Rig,
        /// which can be used to align other objects within the Game Scene.
        /// </summary>
        public Transform MenuPoint {
            get { return menuPosRelativeToHead; }
        }

        /// <summary>
        /// Gets or sets the AlwaysOnMenu component of the MenuManager.
        /// </summary>
        public GameObject AlwaysOnMenu { get; set; }

        /// <summary>
        /// Returns the current clip progress.
        /// </summary>
        public float CurrentClipProgress {
            get { return currentClipProgress; }
        }


        /// The main view of the menu
        /// </summary>
        [SerializeField] GameObject mainView;

        /// <summary>
        /// Returns the AlignedMenuPoint component of the MenuManager.
        /// This instance marks a specific point within the Rig,
        /// which can be used to align other objects within the Game Scene.
        /// </summary>
        public Transform AlignedMenuPoint {
            get { return menuPosAligned; }
        }


        /// Instance of the MenuManager class.
        public static MenuManager instance;

        /// Transform containing position data to spawn the menu in front of the player while in a Game Scene.
        [SerializeField] Transform menuPosRelativeToHead;

        /// Transform containing position data to spawn the menu to the left of the player.
        [SerializeField] Transform menuPosAligned;

        /// Text representing the current clip length.
        [SerializeField] TextMeshProUGUI timeText;

        /// Button parent relating to a "Play" icon.
        [SerializeField] GameObject playButton;

        /// Button parent relating to a "Pause" icon.
        [SerializeField] GameObject pauseButton;


        /// Group containing all the parent options in the AudioPlayer that the player can only use while the system is playing.
        [SerializeField] GameObject activeGroup;

        /// Group containing all the parent options in the AudioPlayer that the player can only use while the system is paused or stopped.
        [SerializeField] GameObject inactiveGroup;

        /// Text representing the narration subtitle for the current narration clip, if there is one.
        [SerializeField] TextMeshProUGUI subtitle;


        /// <summary>
        /// Text containing the progress on:
        /// amount of collectibles, amount of voice recordings, site completion.
        /// </summary>
        [SerializeField] TextMeshProUGUI collectibleProgress;

        /// Text that confirms whether the player wants to clear all gallery collectibles.
        [SerializeField] TextMeshProUGUI confirmClearText;

        /// Button on the Control Scheme of the System Menu that toggles the Sightseeing Mode.
        [SerializeField] GameObject standingButton;
        /// Button on the Control Scheme of the System Menu.
        [SerializeField] GameObject seatedButton;

        [SerializeField] Image helpImage;
        [SerializeField] TutorialImages tutorialImages;


        /// <summary>
        /// The portrait of the person currently narrating the site.
        /// </summary>
        [SerializeField] Image speakerPortrait;

        /// <summary>
        /// The Speaker class containing attributes of the narrator reading information throughout the Site.
        /// </summary>
        [SerializeField] Speaker narrator;

        /// <summary>
        /// Button parent relating to returning the user to the Nexus.
        /// When the player is in a Site, they will have this available to return the player to 
        /// the Nexus from whence they came, as opposed to returning them back to the Entrance of the Museum.
        /// </summary>
        [SerializeField] GameObject returnToMuseumButton;

        /// <summary>
        /// The TextAsset containing the extra bits of information about the project for the credits.
        /// </summary>
        [SerializeField] TextAsset creditsTextAsset;

        /// <summary>
        /// The TextMeshProUGUI that credit information is printed onto.
        /// </summary>
        [SerializeField] TextMeshProUGUI creditsTextMesh;

        /// <summary>
        /// The speed that the credits roll up the screen.
        /// </summary>
        [SerializeField] int creditsSpeed;

        /// <summary>
        /// Offset for the credits's anchored position when the rollcredits routine is called
        /// </summary>
        [SerializeField] float creditsEndScrollOffset = -40;

        /// <summary>
        /// Board (Tab) containing different buttons related to the Audio/Gallery.
        /// </summary>
        [Header("Tabs")]
        [SerializeField] GameObject progressBoard;

        /// <summary>
        /// Board (Tab) containing different buttons related to the Settings, such as 'Reset Orientation'.
        /// </summary>
        [SerializeField] GameObject optionsBoard;

        /// <summary>
        /// Board (Tab) containing different buttons related to the controls.
        /// </summary>
        [SerializeField] GameObject helpBoard;

        /// <summary>
        /// Divider placed between the tabs.
        /// </summary>
        [SerializeField] GameObject divider;

        /// <summary>
        /// Board relating to the whole System Menu that can be turned off or on and act as a parent for
        /// all 'Subsidiary Boards'.
        /// </summary>
        [Header("SubMenus")]
        [SerializeField] GameObject mainBoard;

        /// <summary>
        /// Group containing all items relating to the Tab (board) containing the 'Progress And Collectibles' text.
        /// </summary>
        [SerializeField] GameObject progressContent;

        /// <summary>
        /// Group containing all items relating to the Tab (board) containing the controls.
        /// </summary>
        [SerializeField] GameObject controlsContent;

        /// <summary>
        /// Group containing all items relating to the Tab (board) containing the 'Reset Orientation' button.
        /// </summary>
        [SerializeField] GameObject optionsContent;

        [SerializeField] GameObject learnMoreBoard;
        [SerializeField] GameObject creditsBoard;

        // Private Members

        private NarrationTrigger _activeSite;
        float currentClipProgress = 0;
        Coroutine audioCoroutine;
        Coroutine creditsCoroutine;
        Interactable billVideo;
        Interactable francescoVideo;
        bool confirmClear = false;
        bool menuOverride;

        /// <summary>
        /// Opens or closes the menu through the current instance, if there is one.
        /// </summary>
        public static void SetActive (bool active) {
            // Static callers can run before Awake has set the instance or after it is destroyed,
            // so this is a silent no-op in that case.
            if (!instance)
                return;

            if (active)
                instance.Activate();
            else
                instance.Deactivate();
        }

        /// <summary>
        /// Function called from editor.
        /// sets values accordingly to be ready for access
        /// </summary>
        public void __OpenMenu () {
            Activate();
        }

        public void __OpenMenuAligned () {
            ActivateAligned();
        }

        /// <summary>
        /// Function called from editor.
        /// sets values accordingly to be ready for access
        /// </summary>
        public void __CloseMenu () {
            Deactivate();
        }

        /// <summary>
        /// Wrapper function for AudioManager's PauseNarration() function.
        /// This is associated with the Pause button in the Audio Player.
        /// </summary>
        public void __PauseAudio () {

            // Order matters: the collectible audio is paused and the stop cue is played at the
            // pause button before the scroll coroutine is stopped and the buttons swap.
            AudioManager.instance.PauseCollectible();
            AudioManager.instance.AudioPlaybackStop(pauseButton.transform.position);
            if (audioCoroutine != null) {
                StopCoroutine(audioCoroutine);
            }
            this.pauseButton.SetActive(false);
            this.playButton.SetActive(true);

            // The font-style reset goes through SiteManager.instance, which this code only uses
            // outside the Nexus, so it is skipped there.
            if (PlayerManager.CurrentSceneIndex != SceneIndices.NEX)
                SiteManager.instance.ResetAllFontStyles();
        }

        /// <summary>
        /// Wrapper function for AudioManager's PlayNarration() function.
        /// This is associated with the Play button in the Audio Player.
        /// </summary>
        public void __PlayAudio () {
            // With no narration clip loaded there is nothing to resume; the play and pause buttons
            // keep their state and only the cancel cue plays.
            if (AudioManager.instance.GetNarrationClip() != null) {

                AudioManager.instance.PlayNarration(AudioManager.instance.GetNarrationClip(), null, true);
                AudioManager.instance.AudioPlaybackPlay(playButton.transform.position);
                this.playButton.SetActive(false);
                this.pauseButton.SetActive(true);

                // The active site is optional; it stays null until SetActiveSite is called, and
                // then no animation starts.
                if (_activeSite)
                    _activeSite.StartActiveAnimation();

            } else {
                AudioManager.instance.MoveCancelled();
            }
        }

        public void __Play360Video (string video) {
            // Only these two keys are recognised; any other string does nothing. Both videos must
            // be assigned through AssignVideos first, or Activate is called on null.
            if (video == "harold") {
                billVideo.Activate();
            } else if (video == "matteo") {
                francescoVideo.Activate();
            }
        }

        /// <summary>
        /// Calls upon the Gallery Manager to delete all data relating to Gallery Collectibles.
        /// This also calls upon the CollectibleManager to reset the Artifact/Interview tick boxes,
        /// followed by revealing the BeamController's first object to collect.
        /// </summary>
        public void __ResetCollectibles () {
            // Two-step confirmation: the first press only arms the flag and changes the prompt.
            if (!confirmClear) {
                confirmClearText.text = "Are you sure?";
                confirmClear = true;
            } else {
                // Replacing the data object discards all saved progress. Refresh and the
                // completion event must follow so that views and listeners read the empty data.
                GalleryManager.instance.CollectionData = new GalleryCollectibles();
                GalleryManager.instance.RefreshCollectibles();
                GalleryManager.instance.OnSiteCompletionChanged.Invoke();
                CollectibleManager.instance.ResetAudioCheckboxes();
                CollectibleManager.instance.ResetCollectibleMaterials();
                // SiteManager is only present in site scenes, so the speaker colour reset is
                // skipped when it is missing, for example in the Nexus.
                if (SiteManager.instance != null) {
                    SiteManager.instance.ResetSpeakerColor();
                }
                BeamController.GetNextCollectibles();
                confirmClear = false;

                // Closing the menu also restores the always-on menu, unless an override is in
                // effect.
                this.Deactivate();
            }
        }

        public void __ResetOrientation () {
            if (PlayerManager.instance && PlayerManager.instance.movementController)
                PlayerManager.instance.movementController.ResetOrientation(false);
        }

        public void __ReturnToNexus () {
            NexusManager.instance.LoadNexus();
        }

        public void ShowMainBoard () {
            learnMoreBoard.SetActive(false);
            creditsBoard.SetActive(false);

            // The Nexus opens on the controls tab and hides the return button. Sites open on
            // progress. Init scenes change neither the button nor the tab.
            if (SceneIndices.IsNexus(PlayerManager.CurrentSceneIndex)) {
                returnToMuseumButton.SetActive(false);
                __ShowHelpBoard();
            } else if (!SceneIndices.IsInit (PlayerManager.CurrentSceneIndex)) {
                returnToMuseumButton.SetActive(true);
                __ShowProgressBoard();
            }

            this.mainBoard.SetActive(true);
        }

        public void __ShowProgressBoard () {
            HideAllContent();

            // The tab order is rebuilt each time: the two other tabs come first, then the divider,
            // and the selected tab is always last at index 3.
            helpBoard.transform.SetSiblingIndex(0);
            optionsBoard.transform.SetSiblingIndex(1);
            // Divider
            divider.transform.SetSiblingIndex(2);
            // Least Recently Accessed Content
            progressBoard.transform.SetSiblingIndex(3);

            this.progressContent.SetActive(true);
        }


        public void __ShowOptionsBoard () {
            HideAllContent();

            progressBoard.transform.SetSiblingIndex(0);
            helpBoard.transform.SetSiblingIndex(1);
            // Divider
            divider.transform.SetSiblingIndex(2);
            // Least Recently Accessed Content
            optionsBoard.transform.SetSiblingIndex(3);

            this.optionsContent.SetActive(true);
            // The text is reloaded from the asset before the roll starts, so the text height that
            // RollCredits reads matches the full credits.
            creditsTextMesh.text = creditsTextAsset.text;
            RestartCredits();
        }

        public void __ShowHelpBoard () {
            HideAllContent();

            progressBoard.transform.SetSiblingIndex(0);
            optionsBoard.transform.SetSiblingIndex(1);
            // Divider
            divider.transform.SetSiblingIndex(2);
            // Least Recently Accessed Content
            helpBoard.transform.SetSiblingIndex(3);

            this.controlsContent.SetActive(true);
        }

        /// <summary>
        /// Button click that displays the help/controls screen
        /// </summary>
        public void __ShowLearnMoreBoard () {
            mainBoard.SetActive(false);
            creditsBoard.SetActive(false);
            learnMoreBoard.SetActive(true);
        }

        /// <summary>
        /// Button click that displays the credits screen
        /// </summary>
        public void __ShowCreditsBoard () {
            mainBoard.SetActive(false);
            learnMoreBoard.SetActive(false);
            creditsTextMesh.text = creditsTextAsset.text;
            creditsBoard.SetActive(true);
            RestartCredits();
        }

        /// <summary>
        /// Toggles the bool defining whether the player should fly in standing mode.
        /// </summary>
        public void __ToggleSightseeingMode () {
            // This is a static flag, so its value carries across scenes and menu instances.
            // SiteManager is only told outside the Nexus.
            SightseeingModeActive = !SightseeingModeActive;
            standingButton.GetComponentInChildren<TextMeshProUGUI>().text = SightseeingModeActive ? "<b>Disable Sightseeing</b>" : "<b>Enable Sightseeing</b>";

            if (!SceneIndices.IsNexus(PlayerManager.CurrentSceneIndex))
                SiteManager.instance.UpdateSightseeingMode(SightseeingModeActive);
        }

        public void ResetAudioUI () {
            GetNarrationInfo();
        }

        public void SetActiveSite (NarrationTrigger activeSite) {
            _activeSite = activeSite;
        }

        /// <summary>
        /// Sets Subtitle and Clip Length values if there is an AudioClip currently being played,
        /// otherwise deactivates values accordingly.
        /// </summary>
        public void GetNarrationInfo () {
            if (AudioManager.instance.NarrationPlaying) {
                this.inactiveGroup.SetActive(false);
                this.activeGroup.SetActive(true);
                subtitle.text = SubtitleManager.instance.GetAudioSubtitle();
                // The narration length is shown as m:ss; for example, 125.7 s is cast to 125 and
                // shown as "2:05".
                timeText.text = ((int)AudioManager.instance.GetNarrationLength() / 60).ToString("0") +
                    ":" + ((int)AudioManager.instance.GetNarrationLength() % 60).ToString("00");
                playButton.SetActive(false);
                // Level enter and exit narration cannot be paused, so both buttons stay hidden
                // while they play.
                if (AudioManager.instance.GetNarrationClip() == LevelManager.instance.levelEnter ||
                    AudioManager.instance.GetNarrationClip() == LevelManager.instance.levelExit) {
                    pauseButton.SetActive(false);
                } else {
                    pauseButton.SetActive(true);
                }
            } else if (!AudioManager.instance.NarrationPlaying && AudioManager.instance.isPaused) {
                this.playButton.SetActive(true);
                this.pauseButton.SetActive(false);
            } else {
                this.inactiveGroup.SetActive(true);
                this.activeGroup.SetActive(false);
                this.pauseButton.SetActive(false);
                this.playButton.SetActive(false);
            }
        }

        public void SetSpeakerPortrait (Sprite portrait) {

            // A null portrait falls back to the default narrator's photo.
            if (portrait == null) {
                speakerPortrait.sprite = narrator.Photo;
                return;
            }

            speakerPortrait.sprite = portrait;
        }

        public bool IsCreditsMenuActive () {
            if (creditsBoard.activeSelf)
                return true;
            else
                return false;
        }

        public bool IsLearnMoreMenuActive () {
            if (learnMoreBoard.activeSelf)
                return true;
            else
                return false;
        }

        public void ShowOculusHomePromptBoard () {
        }

        /// <summary>
        /// While the override is on, Activate and Deactivate do nothing. That is why the menu is
        /// closed before the flag is set.
        /// </summary>
        public void BeginMenuOverride () {
            if (IsActive)
                Deactivate();

            if (AlwaysOnMenu)
                AlwaysOnMenu.SetActive(false);

            menuOverride = true;
        }

        public void EndMenuOverride () {
            if (AlwaysOnMenu)
                AlwaysOnMenu.SetActive(true);

            menuOverride = false;
        }

        /// <summary>
        /// Turn on MenuManager's mainView
        /// Set MenuManager position.
        /// Calls ShowMainBoard() to initialise other boards.
        /// </summary>
        void Activate () {
            ActivateInternal(menuPosRelativeToHead.position);
        }

        void ActivateAligned () {
            ActivateInternal(AlignedMenuPoint.position);
        }

        /// <summary>
        /// This is reached through `this`, but the body writes through the static instance. Both
        /// refer to the same object only while this component is the one that Awake registered
        /// last.
        /// </summary>
        void ActivateInternal (Vector3 position) {
            if (menuOverride) {
                Debug.Log("MenuManager.ActivateInternal: MenuOverride on, bypassing activation");
                return;
            }
                

            IsActive = true;
            if (instance.AlwaysOnMenu != null)
                instance.AlwaysOnMenu.SetActive(false);

            instance.mainView.SetActive(true);

            // The view is enabled before the animation is called, so the animation runs on an
            // active object.
            instance.mainView.GetComponent<SimpleAnimations>().ActivateMenu(position);

            // Progress is computed after the boards are shown; GetCollectibleProgress may set the
            // site completed and start SiteComplete.
            ShowMainBoard();
            GetCollectibleProgress();
            GetNarrationInfo();
        }

        /// <summary>
        /// Turn off MenuManager's mainView.
        /// </summary>
        void Deactivate () {
            if (menuOverride)
                return;

            IsActive = false;
            instance.mainView.SetActive(false);

            if (instance.AlwaysOnMenu != null)
                instance.AlwaysOnMenu.SetActive(true);
        }


        /// <summary>
        /// Restarting the roll resets the text to its start position. Only a running roll is
        /// stopped, so two rolls never fight over the same position and a pending SiteComplete
        /// goes on.
        /// </summary>
        void RestartCredits () {
            if (creditsCoroutine != null)
                StopCoroutine(creditsCoroutine);
            creditsCoroutine = StartCoroutine(RollCredits());
        }

        /// <summary>
        ///  Animates the credits movement.
        /// </summary>
        IEnumerator RollCredits () {
            // The text starts 50 units below its anchor. After 2 s it scrolls from local y 0 up to
            // its rect height plus creditsEndScrollOffset. For example, height 400 with offset -40
            // ends at 360.
            creditsTextMesh.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -50, 0);
            yield return new WaitForSeconds(2f);
            float i = 0;
            float end = creditsTextMesh.rectTransform.rect.height + creditsEndScrollOffset;
            while (i < end) {
                i = Mathf.MoveTowards(i, end, creditsSpeed * Time.deltaTime);
                // Because i starts at 0 and only grows, this check is always true in this loop.
                if (i > -40f)
                {
                  creditsTextMesh.transform.localPosition = new Vector3(0, i, 0);
                }
                yield return null;
            }
        }

        public void AssignVideos (Interactable bill, Interactable francesco) {
            billVideo = bill;
            francescoVideo = francesco;
        }



        /// <summary>
        /// Deactivates all boards that would hide extra content.
        /// When turning on a board, this is called initially.
        /// </summary>
        void HideAllContent () {
            this.progressContent.SetActive(false);
            this.controlsContent.SetActive(false);
            this.optionsContent.SetActive(false);
        }

        public static bool SightseeingModeActive = false;

        public void GetCollectibleProgress () {
            // The Nexus and init scenes show fixed per-site totals for the two sites. Other scenes
            // count against the current site's collectible manager.
            if (PlayerManager.CurrentSceneIndex == SceneIndices.NEX || SceneIndices.IsInit(PlayerManager.CurrentSceneIndex)) {
                this.collectibleProgress.text =
                    "<b>Noravank Monastery: </b>" +
                    GalleryManager.instance.GetCollectedHotspots("Noravank").Length + "/5" +
                    "\n<b>Areni Cave: </b>" +
                    GalleryManager.instance.GetCollectedHotspots("Areni").Length + "/4" + "\n";

            } else {
                string key = SiteManager.instance.siteKey;
                this.collectibleProgress.text =
                    "<b>" + SiteManager.instance.siteName + ":</b>" +
                    "\n\n"
                    + "Artifacts Found: " + GalleryManager.instance.GetCollectedArtifacts(key).Length.ToString() + "/"
                    + CollectibleManager.instance.NumberOfArtifacts().ToString() + "\n"
                    + "Interviews Heard: " + GalleryManager.instance.GetListenedInterviews(key).Length.ToString() + "/"
                    + CollectibleManager.instance.NumberOfInterviews().ToString();

                // The completion state is read before it is set, so the celebration only starts on
                // the first transition to completed, not on every later opening.
                bool siteCompleted = GalleryManager.instance.GetSiteCompleted (key);
                if (GalleryManager.instance.GetCollectedArtifacts(key).Length == CollectibleManager.instance.NumberOfArtifacts()
                    && GalleryManager.instance.GetListenedInterviews(key).Length == CollectibleManager.instance.NumberOfInterviews()) {
                    GalleryManager.instance.SetSiteCompleted (key, true);
                    if (!siteCompleted) {
                        BeginCompletionCR ();
                    }
                }
            }
        }


        public void BeginCompletionCR () {
            StartCoroutine (SiteComplete());
        }
        IEnumerator SiteComplete() {
            //Wait for narration to finish playing
            while (AudioManager.instance.NarrationPlaying || IsActive || InputManager.OverrideControls || SiteManager.instance.AnyUIOpen() || NexusManager.IsTransitioningWithOverlay) {
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            SiteManager.instance.CloseAllAudioUI();
            SubtitleManager.instance.ShowSubtitle("<b>Narrator</b><size=12>\n<b>You Have Completed " + SiteManager.instance.siteName + "</b>", true, true);
            SetSpeakerPortrait(null);
            AudioManager.instance.PlayNarration(LevelManager.instance.levelExit);
            // The menu is reopened on the progress tab so the visitor sees the full counts while
            // the exit narration plays.
            SetActive(true);
            ShowMainBoard();
            __ShowProgressBoard();
            GetNarrationInfo();
        }

        void Awake () {
            MenuManager.instance = this;
        }

        void Start() {
            Deactivate();
        }

        void Update () {

            // The menu button only opens the menu; closing it is handled elsewhere. Marking cancel
            // as down on the same frame presumably keeps other handlers from acting on the press.
            if (InputManager.MenuButton.Status == ButtonStatus.Down) {

                if (InputManager.OverrideControls)
                    return;

                if (!IsActive) {
                    InputManager.CancelActionButton.Status = ButtonStatus.Down;
                    Activate();
                }
            }
        }

    }
}
