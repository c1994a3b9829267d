/*
 * Keeps a lazily created string-to-float table: SetFloat replaces any value already under the key,
 * and GetFloat returns 0 for a missing key or when nothing has been set yet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class dataonmountscript : MonoBehaviour
{
	public Dictionary<string, float> floats;

	public void SetFloat(string _key, float _value)
	{
		if (floats == null)
		{
			floats = new Dictionary<string, float>();
		}
		if (floats.ContainsKey(_key))
		{
			floats.Remove(_key);
		}
		floats.Add(_key, _value);
	}

	public float GetFloat(string _key)
	{
		if (floats == null)
		{
			return 0f;
		}
		if (floats.ContainsKey(_key))
		{
			float value = 0f;
			floats.TryGetValue(_key, out value);
			return value;
		}
		return 0f;
	}
}
