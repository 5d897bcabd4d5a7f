using System;

namespace Eltalix
{
    /// <summary>
    /// The help images of the tutorial boards.
    /// </summary>
    [Serializable]
    public class TutorialImages
    {
    }
}
