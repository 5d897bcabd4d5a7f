/*
 * Persists the player's progress per site (collected panoramas, listened interviews, hotspots and
 * completion) as a GalleryCollectibles object saved with BinaryFormatter under the persistent data
 * path. OnEnable loads the data or starts empty, and OnDisable and application pause write it
 * back. Ids are stored 1-based, and the Get methods return them minus one for use as array
 * indices. Those methods also add an empty entry for an unknown site, so reading changes what is
 * later saved. RefreshCollectibles applies stored ids to the current scene: it toggles gallery
 * objects in NEX and passes ids to CollectibleManager in site scenes.
 */
using Eltalix;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BinaryFormatter requires this attribute, and every field type in the class must be serializable
/// too.
/// </summary>
[Serializable]
public class GalleryCollectibles
{
    public bool playedCompletionOutroAudio = false;
    /// <summary>
    /// Maps a site key to its list of 1-based collectible ids.
    /// </summary>
    public Dictionary<string, List<int>> siteCollectibles = new Dictionary<string, List<int>>();
    public Dictionary<string, List<int>> siteInterviews = new Dictionary<string, List<int>>();
    public Dictionary<string, List<int>> siteHotspots = new Dictionary<string, List<int>>();
    /// <summary>
    /// Maps a site key to its completion flag; GetSiteCompleted adds false for an unknown key.
    /// </summary>
    public Dictionary<string, bool> siteComplete = new Dictionary<string, bool>();
}

public class GalleryManager : MonoBehaviour
{
    // Use static singleton at this scope for static event invocation
    public static GalleryManager instance;

    // Temp storage of all artifacts. (also where scene activation will take place)
    public GameObject[] NoravankCollectibles;
    public GameObject[] AreniCollectibles;
    public GameObject[] AyutthayaCollectibles;
    public GameObject[] RushmoreCollectibles;

    [HideInInspector]
    public GalleryCollectibles CollectionData = new GalleryCollectibles();

    /// <summary>
    /// Reads the current site through SiteManager.instance, which must be set.
    /// </summary>
    public int NumCollectiblesCollected { get { return GetCollectedArtifacts(SiteManager.instance.siteKey).Length; } }
    public int NumInterviewsListened { get { return GetListenedInterviews(SiteManager.instance.siteKey).Length; } }

    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check.
    /// </summary>
    public Action OnAddedToGallery = () => { };
    public Action OnSiteCompletionChanged = () => { };

    private void OnEnable()
    {
        instance = this;

        //Load user info
        CollectionData = Serializer.Load<GalleryCollectibles>(Application.persistentDataPath + "/GalleryCollectibles.fb");

        //If blank, make a new blank collection
        if (CollectionData == null)
        {
            // Serializer.Load returns null when the file is missing or unreadable, and that leads
            // here. The object initializer still runs the field initializers, so siteComplete also
            // starts as an empty dictionary.
            CollectionData = new GalleryCollectibles{
                siteCollectibles = new Dictionary<string, List<int>>(),
                siteInterviews = new Dictionary<string, List<int>>(),
                siteHotspots = new Dictionary<string, List<int>>(),
            };
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Saving on pause also covers suspension, when OnDisable may not run.
            SaveCollection();
        }
        else
        {
            // On resume, the VR pose is recentered.
            VRPlatformManager.CurrentPlatform.TryRecenterPose();
        }
    }

    private void OnDisable()
    {
        SaveCollection();
    }

    public void SaveCollection()
    {
        //Save to file
        Serializer.Save<GalleryCollectibles>(Application.persistentDataPath + "/GalleryCollectibles.fb", CollectionData);
        Debug.Log("Collectible data saved to: " + Application.persistentDataPath + "/GalleryCollectibles.fb");
    }

    public void RefreshCollectibles()
    {
        //Set items in temp storage active/inactive
        for (int i = 0; i < NoravankCollectibles.Length; i++)
        {
            // All Noravank and Areni gallery objects start hidden, and only the ones with stored
            // ids are shown again below.
            NoravankCollectibles[i].SetActive(false);
        }
        for (int i = 0; i < AreniCollectibles.Length; i++)
        {
            AreniCollectibles[i].SetActive(false);
        }

        if (PlayerManager.CurrentSceneIndex == SceneIndices.NEX)
        {
            if (!CollectionData.siteCollectibles.ContainsKey("Noravank"))
            {
                CollectionData.siteCollectibles.Add("Noravank", new List<int>());
            }

            for (int i = 0; i < CollectionData.siteCollectibles["Noravank"].Count; i++)
            {
                // Stored id 2 activates NoravankCollectibles[1]; an id past the array length
                // throws.
                NoravankCollectibles[CollectionData.siteCollectibles["Noravank"][i] - 1].SetActive(true);
            }

            if (!CollectionData.siteCollectibles.ContainsKey("Areni"))
            {
                CollectionData.siteCollectibles.Add("Areni", new List<int>());
            }

            for (int i = 0; i < CollectionData.siteCollectibles["Areni"].Count; i++)
            {
                AreniCollectibles[CollectionData.siteCollectibles["Areni"][i] - 1].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < NoravankCollectibles.Length; i++)
            {
                NoravankCollectibles[i].SetActive(false);
            }
        }

        // Each site scene makes sure both lists exist for its key and then passes the raw 1-based
        // ids to CollectibleManager, whose CheckOff methods subtract one themselves.
        if (PlayerManager.CurrentSceneIndex == SceneIndices.MEV)
        {
            //Check stored collectibles against site collectibles
            if (!CollectionData.siteInterviews.ContainsKey("MesaVerde"))
            {
                CollectionData.siteInterviews.Add("MesaVerde", new List<int>());
            }

            if (!CollectionData.siteCollectibles.ContainsKey("MesaVerde"))
            {
                CollectionData.siteCollectibles.Add("MesaVerde", new List<int>());
            }


            // CollectibleManager.instance must exist in the scene, or this throws.
            CollectibleManager.instance.CheckOffCollectedAudio(CollectionData.siteInterviews["MesaVerde"].ToArray());
            CollectibleManager.instance.CheckOffCollectedPanos(CollectionData.siteCollectibles["MesaVerde"].ToArray());
        }
        else if (PlayerManager.CurrentSceneIndex == SceneIndices.CHV)
        {
            //Check stored collectibles against site collectibles
            if (!CollectionData.siteInterviews.ContainsKey("Chavin"))
            {
                CollectionData.siteInterviews.Add("Chavin", new List<int>());
            }

            if (!CollectionData.siteCollectibles.ContainsKey("Chavin"))
            {
                CollectionData.siteCollectibles.Add("Chavin", new List<int>());
            }

            CollectibleManager.instance.CheckOffCollectedAudio(CollectionData.siteInterviews["Chavin"].ToArray());
            CollectibleManager.instance.CheckOffCollectedPanos(CollectionData.siteCollectibles["Chavin"].ToArray());
        }
        else if (PlayerManager.CurrentSceneIndex == SceneIndices.AYT)
        {
            //Check stored collectibles against site collectibles
            if (!CollectionData.siteInterviews.ContainsKey("Ayutthaya"))
            {
                CollectionData.siteInterviews.Add("Ayutthaya", new List<int>());
            }

            if (!CollectionData.siteCollectibles.ContainsKey("Ayutthaya"))
            {
                CollectionData.siteCollectibles.Add("Ayutthaya", new List<int>());
            }


            CollectibleManager.instance.CheckOffCollectedAudio(CollectionData.siteInterviews["Ayutthaya"].ToArray());
            CollectibleManager.instance.CheckOffCollectedPanos(CollectionData.siteCollectibles["Ayutthaya"].ToArray());
        }
        else if (PlayerManager.CurrentSceneIndex == SceneIndices.RUS)
        {
            if (!CollectionData.siteInterviews.ContainsKey("Rushmore"))
            {
                CollectionData.siteInterviews.Add("Rushmore", new List<int>());
            }

            if (!CollectionData.siteCollectibles.ContainsKey("Rushmore"))
            {
                CollectionData.siteCollectibles.Add("Rushmore", new List<int>());
            }

            CollectibleManager.instance.CheckOffCollectedAudio(CollectionData.siteInterviews["Rushmore"].ToArray());
            CollectibleManager.instance.CheckOffCollectedPanos(CollectionData.siteCollectibles["Rushmore"].ToArray());
        }

        //Check that HotSpot list has something in it
        if (!CollectionData.siteHotspots.ContainsKey("Noravank"))
        {
            // Hotspot lists for Noravank and Areni are created in every scene, so later lookups by
            // those keys find an entry.
            CollectionData.siteHotspots.Add("Noravank", new List<int>());
        }
        if (!CollectionData.siteHotspots.ContainsKey("Areni"))
        {
            CollectionData.siteHotspots.Add("Areni", new List<int>());
        }
    }

    /// <summary>
    /// Stored [1, 3] returns [0, 2]. A missing site key gets an empty list and returns an empty
    /// array.
    /// </summary>
    public int[] GetCollectedArtifacts(string siteKey)
    {
        if (!CollectionData.siteCollectibles.ContainsKey(siteKey))
        {
            CollectionData.siteCollectibles.Add(siteKey, new List<int>());
        }

        int[] array = new int[CollectionData.siteCollectibles[siteKey].Count];
        for (int i = 0; i < CollectionData.siteCollectibles[siteKey].Count; i++)
        {
            array[i] = CollectionData.siteCollectibles[siteKey][i]-1;
        }
        return array;
    }

    /// <summary>
    /// Applies the same minus-one conversion as GetCollectedArtifacts to interview ids.
    /// </summary>
    public int[] GetListenedInterviews(string siteKey)
    {
        if (!CollectionData.siteInterviews.ContainsKey(siteKey))
        {
            CollectionData.siteInterviews.Add(siteKey, new List<int>());
        }

        int[] array = new int[CollectionData.siteInterviews[siteKey].Count];
        for (int i = 0; i < CollectionData.siteInterviews[siteKey].Count; i++)
        {
            array[i] = CollectionData.siteInterviews[siteKey][i]-1;
        }
        return array;
    }

    /// <summary>
    /// Applies the same minus-one conversion to hotspot ids.
    /// </summary>
    public int[] GetCollectedHotspots(string siteKey)
    {
        if (!CollectionData.siteHotspots.ContainsKey(siteKey))
        {
            CollectionData.siteHotspots.Add(siteKey, new List<int>());
        }

        int[] array = new int[CollectionData.siteHotspots[siteKey].Count];
        for (int i = 0; i < CollectionData.siteHotspots[siteKey].Count; i++)
        {
            array[i] = CollectionData.siteHotspots[siteKey][i]-1;
        }
        return array;
    }

    /// <summary>
    /// An unknown site is recorded as not complete and returns false.
    /// </summary>
    public bool GetSiteCompleted(string siteKey)
    {
        if (!CollectionData.siteComplete.ContainsKey(siteKey))
        {
            CollectionData.siteComplete.Add(siteKey, false);
        }
        return CollectionData.siteComplete[siteKey];
    }

    public void SetSiteCompleted(string siteKey, bool completed)
    {
        // The indexer adds or overwrites the entry, and OnSiteCompletionChanged fires even when
        // the value is unchanged.
        CollectionData.siteComplete[siteKey] = completed;
        OnSiteCompletionChanged();
    }

}
