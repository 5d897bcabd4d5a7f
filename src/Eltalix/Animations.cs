namespace Eltalix
{
    /// <summary>
    /// What SimpleAnimations does each frame. None, the value of an unset field, animates nothing.
    /// </summary>
    public enum Animations
    {
        None,
        Spin,
        FaceLerp,
        MatchHeight
    }
}
