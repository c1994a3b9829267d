/*
 * Turns fog off while this camera renders, then restores it from settingsscript.s.S.BFog.
 */
using UnityEngine;
using UnityEngine.UI;

public class disablefogoncamera : MonoBehaviour
{
	private void OnPreRender()
	{
		RenderSettings.fog = false;
	}

	private void OnPostRender()
	{
		RenderSettings.fog = settingsscript.s.S.BFog;
	}
}
