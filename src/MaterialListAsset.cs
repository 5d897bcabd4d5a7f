/*
 * Asset-menu ScriptableObject holding a list of materials; Materials returns that same list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class MaterialListAsset : ScriptableObject
{
	[SerializeField]
	public List<Material> _materials = new List<Material>();

	public List<Material> Materials
	{
		get { return _materials; }
	}
}
