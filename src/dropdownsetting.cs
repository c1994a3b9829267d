/*
 * Fills a TMP_Dropdown according to dtype and forwards user changes to the settings scripts it
 * references. FStart builds the option lists for the resolution, screen, strings and maps types.
 * Upd rebuilds the localized labels from words, and the fixed fullscreen labels, while keeping the
 * selected index. The noChange flag stays set during Upd's rebuild so that Changed ignores it.
 * Localized dropdowns register in ls.l.dropdowns.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class dropdownsetting : MonoBehaviour {
	public enum dropdowntype {
		none,
		resolution,
		fullscreen,
		screen,
		strings,
		maps
	}

	public bool forceChangeRes;

	public settingsscript setting;

	public settingsplayercustomscript settingPlayer;

	public gamemodesettingsscript gsetting;

	public bool useDefInt;

	public int defInt;

	public bool defFirstOrLast;

	public TMP_Dropdown dropdown;

	public int[] words;

	public string[] stringWords;

	public dropdowntype dtype;

	private bool noChange;

	public dropdownsetting[] refreshWhenChange;

	private List<string> options = new List<string>();

	private int resSelected;

	public void FStart() {
		AddToList();
		// -1 means no listed resolution matched the current screen, and the dropdown value is then
		// left unchanged.
		resSelected = -1;
		switch (dtype) {
		case dropdowntype.none:
			if (words.Length != 0 && !ls.l.dropdowns.Contains(this)) {
				ls.l.dropdowns.Add(this);
			}
			break;
		case dropdowntype.resolution:
			options.Clear();
			dropdown.ClearOptions();
			for (int j = 0; j < Screen.resolutions.Length; j++) {
				// Each label is the width, the ls.w.multiply word, the height, then the refresh
				// rate followed by the ls.w.hz word.
				options.Add(Screen.resolutions[j].width + " " + ls.l.g(ls.w.multiply) + " " + Screen.resolutions[j].height + " " + Screen.resolutions[j].refreshRate + ls.l.g(ls.w.hz));
				// Compares against the current window size and the monitor's refresh rate; if
				// several entries match, the last one wins.
				if (Screen.resolutions[j].width == Screen.width && Screen.resolutions[j].height == Screen.height && Screen.resolutions[j].refreshRate == Screen.currentResolution.refreshRate) {
					resSelected = j;
				}
			}

			dropdown.AddOptions(options);
			Debug.Log("CLOG resolution dropdown res selected: " + resSelected + " , length: " + Screen.resolutions.Length + " current: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height + "," + Screen.currentResolution.refreshRate + "hz");
			if (resSelected != -1) {
				dropdown.SetValueWithoutNotify(resSelected);
			}
			break;
		case dropdowntype.screen:
			options.Clear();
			dropdown.ClearOptions();
			if (Application.isEditor) {
				// In the editor, eight entries are listed whatever displays are connected. Labels
				// are 1-based, so index 0 reads "1".
				for (int h = 0; h < 8; h++) {
					options.Add((h + 1).ToString());
				}
			} else {
				for (int i = 0; i < Display.displays.Length; i++) {
					options.Add((i + 1).ToString());
				}
			}
			dropdown.AddOptions(options);
			break;
		case dropdowntype.strings:
			options.Clear();
			dropdown.ClearOptions();
			for (int k = 0; k < stringWords.Length; k++) {
				options.Add(stringWords[k]);
			}
			dropdown.AddOptions(options);
			break;
		case dropdowntype.maps:
			options.Clear();
			dropdown.ClearOptions();
			menuhandler.s.UpdMaps();
			for (int l = 0; l < menuhandler.s.allMaps.Count; l++) {
				options.Add(menuhandler.s.allMaps[l].mapSave.mapName);
			}
			dropdown.AddOptions(options);
			// Selects the map named in the game mode settings, looked up by name, without firing
			// Changed.
			dropdown.SetValueWithoutNotify(Mathf.Clamp(menuhandler.s.MapIndexFromName(gamemodesettingsscript.s.S.map.map), 0, dropdown.options.Count));
			break;
		}
		// Upd runs for every type; it returns early when words is empty, so non-localized lists
		// keep their options.
		Upd();
	}

	public void AddToList()
	{
		if (dtype == dropdowntype.none && words != null && words.Length != 0 && !ls.l.dropdowns.Contains(this))
		{
			ls.l.dropdowns.Add(this);
		}
	}

	private void OnEnable()
	{
		if (menuhandler.isStarted())
		{
			AddToList();
			Upd();
		}
	}

	private void OnDestroy()
	{
		if (base.gameObject.scene.isLoaded && ls.l.dropdowns.Contains(this))
		{
			ls.l.dropdowns.Remove(this);
		}
	}

	public void Upd()
	{
		noChange = true;
		// The index is read before ClearOptions so that the selection survives the rebuild.
		int value = dropdown.value;
		if (dtype == dropdowntype.fullscreen)
		{
			options.Clear();
			dropdown.ClearOptions();
			options.Add(ls.l.g(ls.w.fullscreenwindow));
			options.Add(ls.l.g(ls.w.maximizedwindow));
			options.Add(ls.l.g(ls.w.exclusivefullscreen));
			options.Add(ls.l.g(ls.w.windowed));
			dropdown.AddOptions(options);
			dropdown.SetValueWithoutNotify(value);
		}
		if (words.Length < 1)
		{
			noChange = false;
			return;
		}
		dropdown.ClearOptions();
		options.Clear();
		for (int i = 0; i < words.Length; i++)
		{
			options.Add(ls.l.g((ls.w)words[i]));
		}
		dropdown.AddOptions(options);
		dropdown.SetValueWithoutNotify(value);
		noChange = false;
	}

	public void Changed()
	{
		if (noChange)
		{
			return;
		}
		// Dependent dropdowns rebuild their lists before any settings script is notified.
		for (int i = 0; i < refreshWhenChange.Length; i++)
		{
			refreshWhenChange[i].FStart();
		}
		if (setting != null)
		{
			if (forceChangeRes)
			{
				// Sets setting.forceChangeRes before OnChangedAnything runs, so that call sees the
				// flag.
				setting.forceChangeRes = true;
			}
			setting.OnChangedAnything();
		}
		if (settingPlayer != null)
		{
			settingPlayer.DropDownUpd();
		}
		if (gsetting != null)
		{
			gsetting.OnChangedAnything();
		}
	}

	public void SetValueWithoutNotify(int _i)
	{
		// FStart rebuilds the options first so that _i indexes the current list; Upd then relabels
		// them.
		FStart();
		dropdown.SetValueWithoutNotify(_i);
		Upd();
	}

	/// <summary>
	/// A resolution dropdown returns to the screen's current mode by rebuilding. Other dropdowns
	/// select defInt, the first option or the last option. None of these paths fires Changed.
	/// </summary>
	public void ResetToDefault() {
		if (dtype == dropdowntype.resolution) {
			Debug.Log("CLOG Reseted Resolution, current: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height + "," + Screen.currentResolution.refreshRate + "hz");
			FStart();
		} else if (useDefInt) {
			dropdown.SetValueWithoutNotify(defInt);
		} else if (defFirstOrLast) {
			dropdown.SetValueWithoutNotify(0);
		} else {
			dropdown.SetValueWithoutNotify(dropdown.options.Count - 1);
		}
	}
}
