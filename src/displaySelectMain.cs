/*
 * Holds the registered camera display components and pushes one settings object to all of them, so
 * display choices apply everywhere at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class displaySelectMain : MonoBehaviour
{
	public static displaySelectMain s;

	public List<displaycameratestscript> camDisplays = new List<displaycameratestscript>();

	private void Awake()
	{
		s = this;
	}

	public void UpdDisplays(settingsscript.setting _settings)
	{
		for (int i = 0; i < camDisplays.Count; i++)
		{
			camDisplays[i].Upd(_settings);
		}
	}
}
