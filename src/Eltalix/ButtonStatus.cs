namespace Eltalix
{
    /// <summary>
    /// State of a button over frames: Down on the frame it is pressed, Pressed while held, Up on
    /// the frame it is released.
    /// </summary>
    public enum ButtonStatus
    {
        None,
        Down,
        Pressed,
        Up
    }
}
