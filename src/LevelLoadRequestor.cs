/*
 * Asks NexusManager to load the scene set in Index, either on Start or on demand, first giving
 * _savePosition to LevelManager as the spawn override when one is set.
 */
using Eltalix;
using UnityEngine;

public class LevelLoadRequestor : MonoBehaviour {
  public SceneIndices.Scene Index;

  [SerializeField]
  private Transform _savePosition;

  [SerializeField]
  private bool _requestOnStart;

  private void Start() {
    if (_requestOnStart) {
      LoadLevel();
    }
  }

  public void LoadLevel() {
    if (_savePosition) {
      LevelManager.SetOverrideSpawnPoint(_savePosition);
    }
    NexusManager.instance.LoadLevel(Index);
  }
}
