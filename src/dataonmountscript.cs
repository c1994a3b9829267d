using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class dataonmountscript : MonoBehaviour
{
	/// <summary>
	/// Lazily created by SetFloat, so it stays null until the first write.
	/// </summary>
	public Dictionary<string, float> floats;

	/// <summary>
	/// Replaces any existing value for the key instead of throwing on a duplicate.
	/// </summary>
	public void SetFloat(string s, float f)
	{
		if (floats == null)
		{
			floats = new Dictionary<string, float>();
		}
		if (floats.ContainsKey(s))
		{
			floats.Remove(s);
		}
		floats.Add(s, f);
	}

	/// <summary>
	/// Returns 0 for a missing key or an empty store, so a stored zero and an absent key read the
	/// same.
	/// </summary>
	public float GetFloat(string s)
	{
		if (floats == null)
		{
			return 0f;
		}
		if (floats.ContainsKey(s))
		{
			float value = 0f;
			floats.TryGetValue(s, out value);
			return value;
		}
		return 0f;
	}
}
