/*
 * Runs a linear sequence of text tutorial steps in one menu and overrides the menu system while it
 * lasts. BeginTutorial opens the menu at the aligned menu point and shows item 0; NextTutorialItem
 * advances, or ends the tutorial after the last item. While a VRToggleable item is shown it
 * subscribes to VRToggler.OnVRToggled, so switching into VR advances the tutorial. The handler is
 * removed before the current index changes, keeping at most one subscription.
 */
using System.Collections.Generic;
using Eltalix;
using TMPro;
using UnityEngine;

public class TextTutorialManager : MonoBehaviour
{
    public static TextTutorialManager instance;
    [SerializeField]
    private List<TextTutorialItem> _tutorialItems;

    [SerializeField]
    private GameObject _tutorialMenu;

    [SerializeField]
    private TextMeshProUGUI _tutorialText;
    private bool _inTutorial = false;
    private int _currentItem = 0;
    /// <summary>
    /// Reads the static instance, so it throws if no TextTutorialManager has run Start yet.
    /// </summary>
    public static bool InTutorial { get { return instance._inTutorial; } }
    private Transform _menuPosition
    {
        get
        {
            return MenuManager.instance.AlignedMenuPoint;
        }
    }

    public void BeginTutorial()
    {
        if (_inTutorial)
        {
            Debug.LogWarning(message: "TextTutorialManager.BeginTutorial: TextTutorial already in progress");
            return;
        }

        if (_tutorialItems.Count == 0)
        {
            Debug.LogWarning(message: "TextTutorialManager.BeginTutorial: tutorialItems empty, nothing to show");
            return;
        }

        _inTutorial = true;
        MenuManager.instance.BeginMenuOverride();
        ShowTutorialUI();
        ShowTutorialItem(0);
    }

    public void EndTutorial()
    {
        UnregisterCurrentTutorialItem();
        HideTutorialUI();
        MenuManager.instance.EndMenuOverride();
        // -1 marks no current item, which UnregisterCurrentTutorialItem treats as nothing to
        // remove.
        _currentItem = -1;
        _inTutorial = false;
    }

    public void NextTutorialItem()
    {
        if (!_inTutorial)
        {
            Debug.LogError(message: "TextTutorialManager.NextTutorialItem: Not currently in tutorial");
            return;
        }

        // With 3 items, calling this while on index 2 ends the tutorial instead of advancing.
        if (_currentItem >= _tutorialItems.Count - 1)
        {
            Debug.Log(message: "TextTutorialManager.NextTutorialItem: No more items left, ending tutorial");
            EndTutorial();
            return;
        }

        ShowTutorialItem(_currentItem + 1);
    }

    private void ShowTutorialItem(int i)
    {
        if (i < 0 || _tutorialItems.Count <= i)
        {
            Debug.LogErrorFormat("TextTutorialManager.ShowTutorialitem: i, {0}, out of range [0, {1}] ", i, _tutorialItems.Count - 1);
            return;
        }

        // Must run before _currentItem changes, because it checks the VRToggleable flag of the
        // item being left.
        UnregisterCurrentTutorialItem();

        _currentItem = i;
        _tutorialText.text = _tutorialItems[i].Text;

        RegisterCurrentTutorialItem();
    }

    private void RegisterCurrentTutorialItem()
    {
        if (_currentItem < 0 || _tutorialItems.Count <= _currentItem)
        {
            Debug.LogErrorFormat("TextTutorialManager.RegisterCurrentTutorialItem: _currentItem, {0}, out of range [0, {1}] ", _currentItem, _tutorialItems.Count - 1);
            return;
        }

        if (_tutorialItems[_currentItem].VRToggleable)
        {
            VRToggler.OnVRToggled += OnVRToggledTutorialItem;
        }
    }

    private void UnregisterCurrentTutorialItem()
    {
        if (_currentItem < 0 || _tutorialItems.Count <= _currentItem)
        {
            return;
        }

        if (_tutorialItems[_currentItem].VRToggleable)
        {
            VRToggler.OnVRToggled -= OnVRToggledTutorialItem;
        }
    }

    private void OnVRToggledTutorialItem()
    {
        // Advances only when switching into VR, not when returning to magic window.
        if (!VRToggler.InMagicWindow)
        {
            NextTutorialItem();
        }
    }

    private void ShowTutorialUI()
    {
        SimpleAnimations.ActivateMenu(_tutorialMenu.transform, _menuPosition.position);
        _tutorialMenu.SetActive(true);
    }

    private void HideTutorialUI()
    {
        _tutorialMenu.SetActive(false);
    }

    private void Start()
    {
        // A duplicate is reported but still replaces the earlier instance.
        if (instance != null)
        {
            Debug.LogError(message: "TextTutorialManager.Start: Another instance of TextTutorialManager found", instance);
        }

        instance = this;
    }
}
