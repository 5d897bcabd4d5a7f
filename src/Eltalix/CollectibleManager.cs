/*
 * Tracks a site's collectible panoramas and interview recordings and runs what happens when the
 * player collects one. Other scripts reach it through the static instance set in Awake. Collect
 * hands the collectible's data to the player's skybox viewer, starts narration and subtitles,
 * records the crouch state and sets inPodiumZone. ReturnToWorld undoes this by restoring crouching
 * and, when a return pose is held, the player's position. Saved progress arrives from
 * GalleryManager and becomes discovered flags and material changes, either in Start as 0-based
 * indices or through the CheckOff methods as 1-based ids. OnEnable records the current skybox
 * exposure so that OnDisable can write it back.
 */
using Eltalix;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

namespace Eltalix
{
    public class CollectibleManager : MonoBehaviour
    {
        /// <summary>
        /// True from the start of CollectRoutine until ReturnToWorldRoutine finishes.
        /// </summary>
        public bool inPodiumZone = false;
        /// <summary>
        /// Indexed by collectible id minus one. Stored id 3 maps to element 2, and an id past the
        /// array length throws IndexOutOfRangeException.
        /// </summary>
        [SerializeField] Collectible[] collectiblesInSite;
        /// <summary>
        /// Indexed the same way as collectiblesInSite, by 1-based interview id minus one.
        /// </summary>
        [SerializeField] AudioContainer[] interviewsInSite;
        [SerializeField] Material defaultCollectibleMaterial;
        public AudioContainer[] InterviewsInSite { get { return interviewsInSite; } }

        MovementController movementController;
        /// <summary>
        /// A value equal to default(Vector3), the zero vector, counts as unset, and
        /// ReturnToWorldRoutine teleports the player only when it differs from that.
        /// </summary>
        Vector3 returnPosition;
        Quaternion returnRotation;

        List<Material> SkyboxList;
        List<float> SkyboxExposures;


        /// <summary>
        /// Crouch state captured when a collectible opens, then compared against the current state
        /// on return.
        /// </summary>
        bool wasCrouching = false;


        [SerializeField] FontStyles glowBeamColors;

        public static CollectibleManager instance;

        Transform playerPositionBeforePano;

        private void Awake()
        {
            // The most recently awakened instance replaces any earlier one; GalleryManager reaches
            // this component through it.
            instance = this;
        }

        void Start()
        {
            // Requires PlayerManager.instance and its movementController to exist by the time
            // Start runs.
            movementController = PlayerManager.instance.movementController;

            // Saved progress is not applied in the NEX scene.
            if(PlayerManager.CurrentSceneIndex != SceneIndices.NEX)
            {
                // GetCollectedArtifacts already subtracts one from each stored id, so the results
                // index collectiblesInSite directly. Stored [1, 3] marks elements 0 and 2 as
                // discovered.
                int[] collectedartifacts = GalleryManager.instance.GetCollectedArtifacts(SiteManager.instance.siteKey);
                for (int i = 0; i < collectedartifacts.Length; i++)
                {
                    collectiblesInSite[collectedartifacts[i]].hasBeenDiscovered = true;
                    collectiblesInSite[collectedartifacts[i]].MaterialChange();
                }
            }
        }

        void Update()
        {

        }

        public void OnEnable()
        {
            // Only the current RenderSettings skybox is captured. Its _Exposure value is stored at
            // the same index so that OnDisable can restore it, and a skybox without that property
            // adds nothing to SkyboxExposures.
            SkyboxList = new List<Material>();
            SkyboxList.Add(RenderSettings.skybox);

            SkyboxExposures = new List<float>();
            for (int i = 0; i < SkyboxList.Count; i++)
            {
                if (SkyboxList[i] && SkyboxList[i].HasProperty("_Exposure"))
                {
                    SkyboxExposures.Add(SkyboxList[i].GetFloat("_Exposure"));
                }
            }
        }

        public void OnDisable()
        {
            //Reset Exposures
            SkyboxList = new List<Material>();
            // The list is rebuilt from whichever skybox is current at disable time, and that
            // skybox's exposure is set back to the value saved in OnEnable.
            SkyboxList.Add(RenderSettings.skybox);
            for (int i = 0; i < SkyboxList.Count; i++)
            {
                if (SkyboxList[i] && SkyboxList[i].HasProperty("_Exposure"))
                {
                    SkyboxList[i].SetFloat("_Exposure", SkyboxExposures[i]);
                }
            }
        }

        public void Collect(Collectible collectible)
        {
            // Everything in CollectRoutine before its final yield runs synchronously within this
            // call.
            StartCoroutine(CollectRoutine(collectible));
        }

        IEnumerator CollectRoutine(Collectible collectible)
        {
            AudioManager.instance.DiscoveredObject();
            CollectibleData data = collectible.Data;
            // A collectible without data only plays the discovery sound and logs an error; no
            // viewer, narration or subtitle starts.
            if (!data)
            {
                Debug.LogError("Collectible is missing a reference to CollectibleData", collectible);
                yield break;
            }

            // The skybox viewer invokes this callback once the panorama image has loaded. It
            // replays the narration and replaces the title subtitle with the info text.
            System.Action panoLoadedCallback = () =>
            {
                // play the narration once the image has been downloaded
                AudioManager.instance.PlayNarration(data.Narration, collectible.transform, false, true, true);
                SubtitleManager.instance.ShowSubtitle(data.InfoText);
            };
            PlayerManager.instance.SkyboxViewer.ViewCollectible(collectible.Data, panoLoadedCallback);
            // start playing the narration
            AudioManager.instance.PlayNarration(data.Narration, collectible.transform, false, true, true);

            // TextMeshPro rich-text tags show the title in bold, then the speaker's bold name and
            // title at size 12, each on its own line.
            SubtitleManager.instance.ShowSubtitle("<b>" + collectible.Data.Title + "</b><size=12>" + "\n" + "<b>" + collectible.Data.Speaker.Name + "</b>" + "\n" + collectible.Data.Speaker.Title);

            // enable the speaker portrait panel
            MenuManager.instance.SetSpeakerPortrait(collectible.Data.Speaker.Photo);

            //Crouching
            wasCrouching = movementController.m_Crouching;

            //Ambience
            inPodiumZone = true;

            //Font Styles
            SiteManager.instance.ResetAllFontStyles();
            // The single yield only delays the coroutine's end by one frame; all setup has already
            // been done.
            yield return null;
        }

        public void ReturnToWorld()
        {
            StartCoroutine(ReturnToWorldRoutine());
        }

        IEnumerator ReturnToWorldRoutine()
        {
            //Update Progress
            MenuManager.instance.GetCollectibleProgress();

            //Crouching
            bool revertCrouchingForMove = wasCrouching != movementController.m_Crouching;
            // If the player changed crouch state while viewing, crouch is toggled back before the
            // move and toggled again afterward. The teleport therefore happens in the original
            // stance, and the player keeps the current stance.
            if (revertCrouchingForMove)
            {
                movementController.ToggleCrouch();
            }

            // exiting a panorama always needs to reset the player's position/rotation
            if (returnPosition != default(Vector3))
            {
                // The blink hides the 0.1 s wait before the player is moved back to the stored
                // pose.
                CameraFader.BlinkBasic();
                yield return new WaitForSeconds(0.1f);

                //go map back to playspace
                PlayerManager.instance.transform.position = returnPosition;
                PlayerManager.instance.transform.rotation = returnRotation;

                // Clearing both values makes the next return skip the teleport unless
                // returnPosition is set again.
                returnPosition = default(Vector3);
                returnRotation = default(Quaternion);
            }
            else
            {
                CameraFader.BlinkBasic();
            }

            AudioManager.instance.InfoClosed();
            if (revertCrouchingForMove)
            {
                movementController.ToggleCrouch();
            }

            inPodiumZone = false;
        }

        IEnumerator AmbientRotation(Transform rotatedTransform, Vector3 rotationAxis)
        {
            while (true)
            {
                yield return null;
                if (inPodiumZone)
                {
                    rotatedTransform.Rotate(rotationAxis, 25 * Time.deltaTime);
                }
                else
                {
                    yield break;
                }
            }
        }

        public void ResetCollectibleMaterials()
        {
            // Marks every collectible undiscovered and puts the default material on all of its
            // renderers. It also sets the second material of each glow column to the active beam
            // colour from FontStyles.Instance, so a glow column with fewer than two materials
            // throws.
            for (int i = 0; i < collectiblesInSite.Length; i++)
            {
                collectiblesInSite[i].hasBeenDiscovered = false;
                for (int j = 0; j < collectiblesInSite[i].myInfo.Renderers.Length; j++)
                {
                    collectiblesInSite[i].myInfo.Renderers[j].material = defaultCollectibleMaterial;
                }
                for (int j = 0; j < collectiblesInSite[i].glowColumns.Length; j++)
                {
                    collectiblesInSite[i].glowColumns[j].materials[1].SetColor("_FColor", FontStyles.Instance.GlowBeamActiveColor);
                }
            }
        }

        public void CheckOffCollectedAudio(int[] listened)
        {
            for (int i = 0; i < listened.Length; i++)
            {
                // Ids are 1-based: listened [1, 4] checks off interviewsInSite[0] and [3], and an
                // id of 0 gives index -1 and throws.
                interviewsInSite[listened[i] - 1].CheckOffAudio();
            }
        }

        public void CheckOffCollectedPanos(int[] collected)
        {
            for (int i = 0; i < collected.Length; i++)
            {
                // Uses the same 1-based mapping as CheckOffCollectedAudio, then marks the
                // collectible discovered and updates its material.
                collectiblesInSite[collected[i] - 1].hasBeenDiscovered = true;
                collectiblesInSite[collected[i] - 1].MaterialChange();
            }
        }

        /// <summary>
        /// Clears the checkboxes of every interview and panorama but leaves discovered flags and
        /// materials alone; ResetCollectibleMaterials handles those.
        /// </summary>
        public void ResetAudioCheckboxes()
        {
            for (int i = 0; i < interviewsInSite.Length; i++)
            {
                interviewsInSite[i].UncheckOffAudio();
            }

            for (int i = 0; i < collectiblesInSite.Length; i++)
            {
                collectiblesInSite[i].UncheckPano();
            }
        }

        /// <summary>
        /// Counts the configured collectibles, not the collected ones.
        /// </summary>
        public int NumberOfArtifacts()
        {
            return collectiblesInSite.Length;
        }

        public int NumberOfInterviews()
        {
            return interviewsInSite.Length;
        }
    }
}
