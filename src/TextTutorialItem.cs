using System;

/// <summary>
/// One step of the text tutorial. A VRToggleable step waits for the headset mode to be entered.
/// </summary>
[Serializable]
public class TextTutorialItem
{
    public string Text;
    public bool VRToggleable;
}
