/*
 * A site marker that plays a series of narration clips, records each clip in the gallery's
 * collection data and shows completion on glow columns. Interacting toggles the clip list UI, and
 * opening it plays clip 0 when no narration is playing. PlayNarration records the clip, starts it
 * through AudioManager and runs ActiveAnimation. That coroutine pulses the first child's scale
 * while one of these clips plays, then starts the next clip once the current one ran its full
 * length. A site is complete when every clip's site and number is in siteInterviews; until then
 * Update animates the columns' alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Eltalix;

[SelectionBase]
public class NarrationTrigger : SnapMovementInteractable, ICollectible
{
    [Header("Narration Trigger")]
    public List<AudioContainer> audioClips;
    public Renderer[] glowColumns;
    /// <summary>
    /// Holds the result of the last GetCompletionStatus call; Update stops the column animation
    /// once it is true.
    /// </summary>
    [HideInInspector] public bool siteIsComplete;
    [SerializeField] GameObject audioClipsUI;

    /// <summary>
    /// Time along the beam alpha curve, run from 0 to just past 1 and then restarted.
    /// </summary>
    private float t;

    protected override void Start()
    {
        base.Start();
        try
        {
            // On any exception in the first check, MenuManager resets the collectibles.
            CheckForCompletion();
        }
        catch
        {
            // debug
            Debug.Log("Exception caught on Narration Trigger Start");
            MenuManager.instance.__ResetCollectibles();
        }
    }

    public override void Interact()
    {
        ToggleAudioUI();
    }

    //~~~~~~ GLOW COLUMN GRADIENT ~~~~~~
    //animating column ascending

    void Update()
    {
        if (siteIsComplete == false)
        {
            //set up delay
            if (t > 1.0f)
            {
                t = 0.0f;
            }

            // Halving deltaTime makes one pass of the curve take about 2 seconds.
            t += Time.deltaTime / 2; //---- change this value to alter speed of animation

            for (int i = 0; i < glowColumns.Length; i++)
            {
                // Only the second material (index 1) of each column is animated.
                glowColumns[i].materials[1].SetFloat("_Alpha", BeamController.BeamAlphaCurve.Evaluate(t));
            }
        }
    }

    public void PlayNarration(int index)
    {      
        AudioManager.instance.CheckNarrator();
        BeamController.GetNextCollectibles();

        // An out-of-range index logs an error and nothing else happens, though the AudioManager
        // and BeamController calls above still run.
        if (index >= 0 && index < audioClips.Count)
        {
            audioClips[index].ShowActiveUI();
            // A clip counts as collected when it starts, not when it finishes.
            AddToCollection(index);

            AudioManager.instance.PlayNarration(audioClips[index].clip, transform, false, false, true);
            
            SiteManager.instance.ResetAllFontStyles();
            // Stopping all coroutines ends any earlier ActiveAnimation, so only one pulse loop
            // runs.
            StopAllCoroutines();
            StartCoroutine(ActiveAnimation());

            MenuManager.instance.SetActiveSite(this);

            // Checked again after recording, so the columns switch to the completed look as soon
            // as the last clip starts.
            CheckForCompletion();

            BeamController.GetNextCollectibles();

            if (AudioManager.instance.NarrationPlaying == false)
            {
                SubtitleManager.instance.HideSubtitle();
            }
        }
        else
        {
            Debug.LogError("NarrationTrigger.PlayNarration: provided index, " + index + ", is not within range of [0, " + audioClips.Count + ")", this);
        }
    }



    public void AddAllToCollection()
    {
        for (int i = 0; i < audioClips.Count; ++i)
        {
            AddToCollection(i);
        }
    }

    public void AddToCollection(int index)
    {
        // Use indices to get names
        if (GalleryManager.instance.CollectionData.siteInterviews.ContainsKey(audioClips[index].site) == false)
        {
            // A new site entry and a new clip number each raise OnAddedToGallery, so the first
            // clip of an unseen site raises it twice.
            GalleryManager.instance.CollectionData.siteInterviews.Add(audioClips[index].site, new List<int>());
            GalleryManager.instance.OnAddedToGallery();
        }

        // A clip number already in the list is skipped, so replaying a clip adds nothing.
        if (GalleryManager.instance.CollectionData.siteInterviews[audioClips[index].site].Contains(audioClips[index].numberInSite) == false)
        {
            GalleryManager.instance.CollectionData.siteInterviews[audioClips[index].site].Add(audioClips[index].numberInSite);
            GalleryManager.instance.OnAddedToGallery();
        }
    }

    /// <summary>
    /// Sets the completed colour and full alpha on every column once the site is complete. The child
    /// collectible renderers reflect siteIsComplete.
    /// </summary>
    private void CheckForCompletion()
    {
        GetCompletionStatus();

        // The loop condition includes siteIsComplete, so no column changes while the site is
        // incomplete.
        for (int i = 0; siteIsComplete && i < glowColumns.Length; ++i)
        {
            glowColumns[i].materials[1].SetColor("_FColor", FontStyles.Instance.GlowBeamCompletedColor);
            glowColumns[i].materials[1].SetFloat("_Alpha", 1.0f);
        }

        // Children get the status on every call, so they are set back to uncollected whenever the
        // site is incomplete.
        CollectibleRenderer[] collectibleRenderers = GetComponentsInChildren<CollectibleRenderer>();
        for (int i = 0; i < collectibleRenderers.Length; ++i)
        {
            collectibleRenderers[i].SetCollected(siteIsComplete);
        }

        BeamController.GetNextCollectibles();
        MenuManager.instance.GetCollectibleProgress();
    }

    /// <summary>
    /// A site missing from siteInterviews has none heard, so it is not complete. An empty clip list
    /// counts as complete.
    /// </summary>
    public bool GetCompletionStatus()
    {
        for (int i = 0; i < audioClips.Count; ++i)
        {
            List<int> heard;
            if (GalleryManager.instance.CollectionData.siteInterviews.TryGetValue(audioClips[i].site, out heard) == false || heard.Contains(audioClips[i].numberInSite) == false)
            {
                siteIsComplete = false;
                return false;
            }
        }

        siteIsComplete = true;
        return true;
    }

    public void ToggleAudioUI()
    {
        CheckForCompletion();

        // Closing stops playback at the trigger's position; opening starts it there, shows every
        // entry inactive and starts the pulse.
        if (audioClipsUI.activeSelf == true)
        {
            AudioManager.instance.AudioPlaybackStop(transform.position);
            audioClipsUI.SetActive(false);
        }
        else
        {
            AudioManager.instance.AudioPlaybackPlay(transform.position);
            audioClipsUI.SetActive(true);

            for (int i = 0; i < audioClips.Count; ++i)
            {
                audioClips[i].ShowInactiveUI();
            }

            StartCoroutine(ActiveAnimation());

            if (AudioManager.instance.NarrationPlaying == false)
            {
                // The first clip plays automatically only when no narration is playing.
                PlayNarration(0);
            }
        }
    }

    public void CloseAudioUI()
    {
        audioClipsUI.SetActive(false);
    }

    public bool IsUIActive()
    {
        return audioClipsUI.activeSelf;
    }

    public void ResetFontStyle()
    {
        // Every entry is shown inactive, but coroutines stop only when none of these clips is the
        // current narration, so a running pulse survives for a playing clip.
        int found = -1;
        for (int i = 0; i < audioClips.Count; ++i)
        {
            if (AudioManager.instance.GetNarrationClip() == audioClips[i].clip)
            {
                found = i;
            }
            audioClips[i].ShowInactiveUI();
        }

        if (found == -1)
        {
            StopAllCoroutines();
        }
    }

    public void StartActiveAnimation()
    {
        StartCoroutine(ActiveAnimation());
    }

    private IEnumerator ActiveAnimation()
    {
        int playingIndex = -1;
        ResetFontStyle();

        //--turn on play narration buttons that aren't properly cached if narration isn't getting played by the container that plays the audio
        for (int i = 0; i < audioClips.Count; ++i)
        {
            // If more than one entry matches the current clip, the last one wins.
            if (audioClips[i] != null && AudioManager.instance.GetNarrationClip() == audioClips[i].clip && AudioManager.instance.isPaused == false)
            {
                playingIndex = i;
            }
        }

        float narrationLength = 0.0f;
        // Scaled time, compared below with the clip length to decide whether the clip ran to its
        // end.
        float timeStarted = Time.time;

        if (playingIndex != -1)
        {
            narrationLength = AudioManager.instance.GetNarrationLength();
            audioClips[playingIndex].ShowActiveUI();
        }

        // Keeps pulsing while the current narration clip is one of these clips and it is playing
        // and not paused.
        while (audioClips.Exists(x => x.clip == AudioManager.instance.GetNarrationClip()) && AudioManager.instance.isPaused == false && AudioManager.instance.NarrationPlaying == true)
        {
            //SUBJECT TO CHANGE
            for (float f = 0;f <=1f;f += .0125f)
            {
                // Each half runs about 80 frames (f steps by 0.0125 from 0 to 1), so a pulse is
                // counted in frames, not seconds.
                transform.GetChild(0).localScale = Vector3.Lerp(new Vector3(0.010f, 0.010f, 0.010f), new Vector3(0.0133f, 0.0133f, 0.0133f), f);
                yield return null;
            }

            for (float f = 0; f <= 1f; f += .0125f)
            {
                transform.GetChild(0).localScale = Vector3.Lerp(new Vector3(0.0133f, 0.0133f, 0.0133f), new Vector3(0.010f, 0.010f, 0.010f), f);
                yield return null;
            }
        }
        //--code to play next narration if it's not manually paused
        if (playingIndex < audioClips.Count - 1 && playingIndex != -1 && ((Time.time - timeStarted) / narrationLength) >= 1.0 && AudioManager.instance.isPaused == false)
        {
            // Reached only when a clip was playing, it is not the last one, at least its length
            // has passed and nothing is paused; e.g. a 30 s clip whose loop ends at 31 s gives
            // 31/30 ≥ 1.
            StopAllCoroutines();

            //--otherwise, it's trying to start a narration when the NarrationName scrolling text might be playing
            if (NexusManager.IsTransitioningWithOverlay == false)
            {
                PlayNarration(playingIndex + 1);
            }
        }
        //--turn off active animation if it's not already off
        else
        {
            // No clip is playing or the clip was cut short, so the highlights are cleared.
            ResetFontStyle();
        }

        yield return null;
    }
}
