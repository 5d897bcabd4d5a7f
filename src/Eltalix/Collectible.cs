/*
 * A collectible interactable whose interaction toggles a panorama panel with narration playback,
 * and whose collection is recorded in GalleryManager's per-site lists. Collect notifies
 * CollectibleManager and BeamController, switches to collected visuals and adds the site and
 * number to the gallery data. CheckForCompletion, ResetUI and GetCompletionStatus read that data
 * to set hasBeenDiscovered and the check box. While undiscovered, Update pulses the glow columns;
 * ActiveAnimation pulses the first child's scale while this collectible's narration plays.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Eltalix
{
    [SelectionBase]
    public class Collectible : SnapMovementInteractable, ICollectible
    {
        //Variables
        [Header("Collectible")]

        public CollectibleData Data;
        public CollectibleInfo myInfo;

        [SerializeField] private GameObject panoUI;
        [SerializeField] private GameObject audioProgress;
        [SerializeField] private GameObject checkBox;

        public Renderer[] glowColumns;
        [SerializeField] private FontStyles glowBeamColors;

        [HideInInspector] public bool hasBeenDiscovered;

        public bool skipPanoJumpToPoint;
        public Transform jumpToPoint;

        /// <summary>
        /// Pulse phase for the glow columns, cycling from 0 to just over 1 about every two seconds.
        /// </summary>
        private float t = 0;
        private Coroutine activeAnimation;

        public override void Interact()
        {
            TogglePanoUI();
        }

        private void Update()
        {
            if (!hasBeenDiscovered)
            {
                if (t > 1)
                {
                    t = 0;
                }
                t += Time.deltaTime / 2;

                for (int i = 0; i < glowColumns.Length; i++)
                {
                    // Each glow column renderer needs at least two materials, as index 1 carries
                    // the beam shader properties.
                    glowColumns[i].materials[1].SetFloat("_Alpha", BeamController.BeamAlphaCurve.Evaluate(t));
                }
            }
        }

        public void Collect()
        {
            CollectibleManager.instance.Collect(this);
            hasBeenDiscovered = true;
            BeamController.GetNextCollectibles();
            MaterialChange();
            
            RestartActiveAnimation();

            AddToCollection();
        }

        public void AddToCollection()
        {
            // The site's list is created on first use and a number is added only if absent, so
            // repeated calls leave one entry.
            if (!GalleryManager.instance.CollectionData.siteCollectibles.ContainsKey(Data.Site))
            {
                GalleryManager.instance.CollectionData.siteCollectibles.Add(Data.Site, new List<int>());
            }

            if (!GalleryManager.instance.CollectionData.siteCollectibles[Data.Site].Contains(Data.NumberInSite))
            {
                GalleryManager.instance.CollectionData.siteCollectibles[Data.Site].Add(Data.NumberInSite);
            }
        }

        public void TogglePanoUI()
        {
            CheckForCompletion();

            // Closing stops playback at this position; opening starts it, resyncs the check box,
            // and restarts the pulse animation.
            if(panoUI.activeSelf == true)
            {
                AudioManager.instance.AudioPlaybackStop(transform.position);
                panoUI.SetActive(false);
            }

            else
            {
                AudioManager.instance.AudioPlaybackPlay(transform.position);
                ResetUI();
                panoUI.SetActive(true);
                RestartActiveAnimation();
            }
        }

        public bool GetCompletionStatus()
        {
            // The dictionary indexer requires an entry for Data.Site, which AddToCollection
            // creates.
            return GalleryManager.instance.CollectionData.siteCollectibles[Data.Site].Contains(Data.NumberInSite);
        }

        public void ClosePanoUI()
        {
            panoUI.SetActive(false);
        }

        public bool IsUIActive()
        {
            return panoUI.activeSelf;
        }

        public void ResetUI()
        {
            audioProgress.SetActive(false);

            // The gallery record, not the current flag, decides hasBeenDiscovered here.
            if (GalleryManager.instance.CollectionData.siteCollectibles[Data.Site].Contains(Data.NumberInSite))
            {
                hasBeenDiscovered = true;
                checkBox.SetActive(true);
            }
            else
            {
                hasBeenDiscovered = false;
                checkBox.SetActive(false);
            }
        }

        public void UncheckPano()
        {
            checkBox.SetActive(false);
        }

        /// <summary>
        /// The running animation is stopped first, so two never overlap.
        /// </summary>
        private void RestartActiveAnimation()
        {
            if (activeAnimation != null)
                StopCoroutine(activeAnimation);
            activeAnimation = StartCoroutine(ActiveAnimation());
        }

        private IEnumerator ActiveAnimation()
        {
            if (Data.Narration != null)
            {
                // If this narration is already playing, progress shows at once; otherwise the
                // routine waits two seconds and one frame before testing the loop condition.
                if (AudioManager.instance.GetNarrationClip() == Data.Narration && !AudioManager.instance.isPaused)
                {
                    audioProgress.SetActive(true);
                }
                else
                {
                    yield return new WaitForSeconds(2f);

                    yield return null;
                }
            }

            while (Data.Narration == AudioManager.instance.GetNarrationClip() && (AudioManager.instance.isPaused == false && AudioManager.instance.NarrationPlaying == true))
            {
                if (!audioProgress.activeSelf)
                {
                    audioProgress.SetActive(true);
                }

                // This loop's t is local and leaves the glow pulse field alone; steps of 0.0125
                // make each half of the pulse about 80 frames.
                for (float t = 0; t <= 1; t += 0.0125f)
                {
                    transform.GetChild(0).localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(1.33f, 1.33f, 1.33f), t);

                    yield return null;
                }

                for (float t = 0; t <= 1; t += 0.0125f)
                {
                    transform.GetChild(0).localScale = Vector3.Lerp(new Vector3(1.33f, 1.33f, 1.33f), new Vector3(1, 1, 1), t);

                    yield return null;
                }

                // Without this break, a collectible with no narration could keep pulsing whenever
                // the current clip is also null, since both sides of the comparison would match.
                if (AudioManager.instance.GetNarrationClip() == null)
                    break;
            }

            // Once narration stops or changes, the UI is resynced from the gallery record.
            ResetUI();

            yield return null;
        }

        private void CheckForCompletion()
        {
            bool collectibleInGallery = GetCompletionStatus();

            // Uncollected items only clear the flag; visuals are left as they are.
            if (!collectibleInGallery)
            {
                hasBeenDiscovered = false;
                return;
            }

            hasBeenDiscovered = true;
            MaterialChange();
            MenuManager.instance.GetCollectibleProgress();
        }

        public void MaterialChange()
        {
            var graphics = GetComponentsInChildren<CollectibleRenderer>();

            for (int i=0; i<graphics.Length; i++)
            {
                graphics[i].SetCollected(true);
            }

            // Full alpha with hasBeenDiscovered set means Update no longer pulses these columns.
            for (int i = 0; i < glowColumns.Length; i++)
            {
                glowColumns[i].materials[1].SetColor("_FColor", FontStyles.Instance.GlowBeamCompletedColor);
                glowColumns[i].materials[1].SetFloat("_Alpha", 1);
            }

            checkBox.SetActive(true);
        }

        public void PopulateFields()
        {
            // Indices depend on the child hierarchy order, inactive children included.
            TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);
            texts[1].text = "<b>" + Data.Title + "</b>";
            texts[2].text = "<b>" + Data.Speaker.Name + "</b>" + "\n" + "<size=14>" + Data.Speaker.Title + "</size>";
            // Minutes come from integer division and seconds from the remainder, e.g. a 125.4 s
            // clip shows "2:05".
            texts[3].text = ((int)Data.Narration.length / 60).ToString("0") + ":" + (Data.Narration.length % 60).ToString("00");

            Image[] images = GetComponentsInChildren<Image>(true);
            images[4].sprite = Data.Speaker.Photo;
        }
    }

    [Serializable]
    public class CollectibleInfo
    {
        public Renderer[] Renderers;
        public Material[] DefaultMaterials;
    }
}
