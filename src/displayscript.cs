/*
 * Switches a screen renderer between an emissive material, fed by a computer's render texture, and
 * OffMaterial. Upd lazily copies defMaterial into material, so Connect and Disconnect call it
 * first, before they touch the _EmissionMap texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class displayscript : MonoBehaviour
{
	public Material defMaterial;

	public Material OffMaterial;

	public Material material;

	public RenderTexture input;

	public Renderer R;

	public bool ON;

	public computerscript computer;

	public void Turned()
	{
		ON = !ON;
		Upd();
	}

	public void Upd()
	{
		if (material == null)
		{
			material = new Material(defMaterial);
		}
		if (ON)
		{
			R.material = material;
		}
		else
		{
			R.material = OffMaterial;
		}
	}

	private void Start()
	{
		Upd();
	}

	public void Connect(computerscript c, RenderTexture _input)
	{
		computer = c;
		Upd();
		input = _input;
		material.SetTexture("_EmissionMap", input);
	}

	public void Disconnect()
	{
		computer = null;
		Upd();
		material.SetTexture("_EmissionMap", null);
	}
}
