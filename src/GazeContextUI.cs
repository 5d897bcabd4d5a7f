using UnityEngine;
using TMPro;

public class GazeContextUI : MonoBehaviour
{
	#region Fields

	[SerializeField] private TMP_Text _text;

	#endregion

	#region Unity Functions

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	#endregion

	#region Public Functions

	public void SetText(string text)
	{
		_text.text = text;
	}

	public void Dismiss()
	{
		// Destroys the whole tooltip object, so callers must drop their reference.
		GameObject.Destroy(gameObject);
	}

	#endregion

}
