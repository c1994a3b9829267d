/*
 * Registers the marker once in kaposztaleves.s.devBacons, tints its name label by type, and shows
 * or hides its g objects to match the bacon setting. Destroying the marker unregisters it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class developerBaconScript : MonoBehaviour
{
	public enum baconType
	{
		building,
		tower
	}

	public GameObject[] g;

	public Text textCoord;

	public TMPro.TextMeshPro textName;

	public baconType btype;

	private void Start()
	{
		if (!kaposztaleves.s.devBacons.Contains(this))
		{
			kaposztaleves.s.devBacons.Add(this);
			// The color index is the enum value: building is 0 and tower is 1.
			textName.color = mainscript.s.devBaconTextColors[(int)btype];
		}
		Show(kaposztaleves.s.settings.bacon);
	}

	public void Show(bool _show)
	{
		if (g != null)
		{
			for (int i = 0; i < g.Length; i++)
			{
				g[i].SetActive(_show);
			}
		}
	}

	private void OnDestroy()
	{
		if (kaposztaleves.s.devBacons.Contains(this))
		{
			kaposztaleves.s.devBacons.Remove(this);
		}
	}
}
