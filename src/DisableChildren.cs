/*
 * Switches a list of objects when the player's collider enters or leaves this trigger: they are
 * set to m_EnableOnEnter on entry and to the opposite on exit, and any other collider is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableChildren : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_Children;

    [SerializeField]
    private bool m_EnableOnEnter;

    private Collider m_ValidCollider;

    /// <summary>
    /// The player collider is read only once here, so it must already exist when Start runs.
    /// </summary>
    private void Start()
    {
        m_ValidCollider = Eltalix.PlayerManager.instance.playerCollider;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == m_ValidCollider)
        {
            foreach (var child in m_Children)
            {
                child.SetActive(m_EnableOnEnter);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == m_ValidCollider)
        {
            foreach (var child in m_Children)
            {
                child.SetActive(!m_EnableOnEnter);
            }
        }
    }
}
