/*
 * Destroys the linked same object whenever this component is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class destroysame : MonoBehaviour
{
	public GameObject same;

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(same);
	}
}
