using UnityEngine;

/// <summary>
/// Base for components that attach their object to something when they start.
/// </summary>
public abstract class AttachTo : MonoBehaviour
{
    public abstract void Attach();

    private void Start()
    {
        Attach();
    }
}
