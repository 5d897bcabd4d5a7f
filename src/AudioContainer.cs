using UnityEngine;

/// <summary>
/// One interview of a NarrationTrigger: its clip, where it belongs in the gallery, and its UI
/// entry, which shows when it is the one playing and carries a check box once it is heard.
/// </summary>
public class AudioContainer : MonoBehaviour
{
    public string site;
    public int numberInSite;
    public AudioClip clip;
    [SerializeField] private GameObject activeUI;
    [SerializeField] private GameObject checkBox;

    public void ShowActiveUI()
    {
        if (activeUI) activeUI.SetActive(true);
    }

    public void ShowInactiveUI()
    {
        if (activeUI) activeUI.SetActive(false);
    }

    public void CheckOffAudio()
    {
        if (checkBox) checkBox.SetActive(true);
    }

    public void UncheckOffAudio()
    {
        if (checkBox) checkBox.SetActive(false);
    }
}
