/// <summary>
/// Stereo layout of a 360 video frame. The values are what the skybox shader's _Layout reads.
/// </summary>
public enum Video3DLayoutType
{
    NONE = 0,
    SIDE_BY_SIDE = 1,
    OVER_UNDER = 2
}
