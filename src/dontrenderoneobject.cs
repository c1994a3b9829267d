/*
 * Hides one renderer for this camera only, then restores the renderer's earlier enabled state
 * after rendering.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class dontrenderoneobject : MonoBehaviour
{
	public Renderer r;

	private bool wasEnabled;

	private void OnPreCull()
	{
		wasEnabled = r.enabled;
		r.enabled = false;
	}

	private void OnPostRender()
	{
		r.enabled = wasEnabled;
	}
}
