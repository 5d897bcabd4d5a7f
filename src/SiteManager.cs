/*
 * Applies bulk operations to a scene's narration sites and collectible panoramas, both assigned as
 * inspector arrays, and exposes itself through instance. Start syncs sightseeing mode with the
 * menu setting and asks BeamController for the next collectibles from the player's position, so
 * PlayerManager.instance must exist by then. Sightseeing mode hides every site and panorama and
 * shows an explanatory subtitle once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Eltalix;

public class SiteManager : MonoBehaviour
{


    public string siteName;
    public string siteKey;

    public NarrationTrigger[] sites;
    public Collectible[] panos;
    private bool sightseeingExplained;
    public static SiteManager instance;

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateSightseeingMode(MenuManager.SightseeingModeActive);
        BeamController.GetNextCollectibles(PlayerManager.instance.transform.position);
    }

    public void ResetSpeakerColor()
    {
        for (int i = 0; i < sites.Length; i++)
        {

            sites[i].siteIsComplete = false;

            // Uses the first Renderer found in the site's children; accessing material gives that
            // renderer its own material instance, so other objects sharing the material keep their
            // colors.
            var renderer = sites[i].gameObject.GetComponentInChildren<Renderer>();

            renderer.material.SetColor("_EmissionColor", new Color(0.22f, 0.416f, 0.706f));
            renderer.material.SetColor("_Color", new Color(0.537f, 0.776f, 0.839f));
            renderer.material.SetColor("_RimColor", new Color(0.502f, 0.698f, 1f));


            //Looping through the array of glow columns in order to set their color to the active glow beam color;

            for (int column = 0; column < sites[i].glowColumns.Length; column++)
            {
                // Index 1 of each glow column's material array is recoloured, so every column
                // needs at least two materials.
                sites[i].glowColumns[column].materials[1].SetColor("_FColor", FontStyles.Instance.GlowBeamActiveColor);
            }

        }
    }

    public void CloseAllAudioUI()
    {
        for (int i = 0; i < sites.Length; i++)
        {
            sites[i].CloseAudioUI();
        }

        for (int i = 0; i < panos.Length; i++)
        {
            panos[i].ClosePanoUI();
        }

    }


    public bool AnyUIOpen()
    {
        // Stops at the first open UI; empty arrays give false.
        for(int i = 0; i < sites.Length; i++)
        {
            if(sites[i].IsUIActive())
            {
                return true;
            }
        }

        for (int i = 0; i < panos.Length; i++)
        {
            if(panos[i].IsUIActive())
            {
                return true;
            }
        }

        return false;
    }

    public void ResetAllFontStyles()
    {
        for (int i = 0; i < sites.Length; i++)
        {
            sites[i].ResetFontStyle();
        }

        for (int i = 0; i < panos.Length; i++)
        {
            panos[i].ResetUI();
        }
    }

    public void UpdateSightseeingMode(bool activeState)
    {
        for (int i = 0; i < sites.Length; i++)
        {
            // Passing true hides every site and panorama; false shows them again.
            sites[i].gameObject.SetActive(!activeState);
        }

        for (int i = 0; i < panos.Length; i++)
        {
            panos[i].gameObject.SetActive(!activeState);
        }

        // The subtitle appears only the first time this instance enables sightseeing mode; the
        // flag is never cleared.
        if (activeState && !sightseeingExplained)
        {
            SubtitleManager.instance.ShowSubtitle("<b>Sightseeing Mode Enabled</b>\nAll Collectibles Hidden.", true);
            sightseeingExplained = true;
        }
        
    }
}
