/*
 * Routes cameras or canvases to display indices taken from settings. Once the menu has started,
 * the component registers itself with displaySelectMain, retrying from Update until it succeeds,
 * and applies the current settings when it registers. Canvases and main cameras follow
 * IMainDisplay, and all other cameras follow IHiddenCamDisplay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class displaycameratestscript : MonoBehaviour
{
	public Camera[] cam;

	public Canvas[] canv;

	public bool mainCam;

	public bool isCanvas;

	public bool useRect;

	public Rect MainRect;

	public Rect SecondaryRect;

	public bool addedToList;

	private void OnEnable()
	{
		AddToList();
	}

	public void AddToList()
	{
		if (!addedToList && menuhandler.isStarted())
		{
			if (!displaySelectMain.s.camDisplays.Contains(this))
			{
				displaySelectMain.s.camDisplays.Add(this);
				addedToList = true;
			}
			if (settingsscript.s != null)
			{
				Upd(settingsscript.s.S);
			}
		}
	}

	private void Update()
	{
		AddToList();
	}

	private void OnDestroy()
	{
		if (base.gameObject.scene.isLoaded && displaySelectMain.s.camDisplays.Contains(this))
		{
			displaySelectMain.s.camDisplays.Remove(this);
		}
	}

	public void Upd(settingsscript.setting _settings)
	{
		if (isCanvas)
		{
			for (int i = 0; i < canv.Length; i++)
			{
				// Clamped to Unity's display indices 0 to 7, so a setting of 9 targets 7.
				canv[i].targetDisplay = Mathf.Clamp(_settings.IMainDisplay, 0, 7);
			}
			return;
		}
		for (int j = 0; j < cam.Length; j++)
		{
			Upd(j, _settings);
		}
	}

	public void Upd(int _i, settingsscript.setting _settings)
	{
		if (mainCam)
		{
			// Display 0 is active by default, so only indices 1 and above are activated, and only
			// if that display exists.
			if (_settings.IMainDisplay > 0 && _settings.IMainDisplay < Display.displays.Length)
			{
				Display.displays[_settings.IMainDisplay].Activate();
			}
			// Bounds check, because Upd(int) is public and can be called with any index.
			if (_i >= 0 && _i < cam.Length)
			{
				cam[_i].targetDisplay = Mathf.Clamp(_settings.IMainDisplay, 0, 7);
			}
			return;
		}
		if (_settings.IHiddenCamDisplay > 0 && _settings.IHiddenCamDisplay < Display.displays.Length)
		{
			Display.displays[_settings.IHiddenCamDisplay].Activate();
		}
		if (_i >= 0 && _i < cam.Length)
		{
			cam[_i].targetDisplay = Mathf.Clamp(_settings.IHiddenCamDisplay, 0, 7);
		}
		// When both settings name the same display, the camera gets MainRect; otherwise it gets
		// SecondaryRect. The rect changes only when useRect is set.
		if (_settings.IHiddenCamDisplay == _settings.IMainDisplay)
		{
			if (useRect && _i >= 0 && _i < cam.Length)
			{
				cam[_i].rect = MainRect;
			}
		}
		else if (useRect && _i >= 0 && _i < cam.Length)
		{
			cam[_i].rect = SecondaryRect;
		}
	}
}
