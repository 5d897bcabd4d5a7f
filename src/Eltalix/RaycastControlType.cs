namespace Eltalix
{
    /// <summary>
    /// Where the pointing ray comes from: a touch on the screen, or the headset's gaze.
    /// </summary>
    public enum RaycastControlType
    {
        TOUCHSCREEN,
        HEADSET
    }
}
