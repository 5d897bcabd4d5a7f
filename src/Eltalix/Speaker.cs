using System;
using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// The person heard in a narration or interview.
    /// </summary>
    [Serializable]
    public class Speaker
    {
        public string Name;
        public string Title;
        public Sprite Photo;
    }
}
