/*
 * Opens the menu, shows its learn-more board and then hands it the two serialized video
 * interactables.
 */
using UnityEngine;

public class LearnMoreKiosk : MonoBehaviour
{
    [SerializeField]
    Eltalix.Interactable billVideoInteractable;
    [SerializeField]
    Eltalix.Interactable francescoVideoInteractable;

    public void LearnMore()
	{
        Eltalix.MenuManager.SetActive(true);
        Eltalix.MenuManager.instance.__ShowLearnMoreBoard();
        Eltalix.MenuManager.instance.AssignVideos(billVideoInteractable,francescoVideoInteractable);
    }
}
