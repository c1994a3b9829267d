/*
 * Only stores a reference to a carscript instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class drivetriggerscript : MonoBehaviour
{
	public carscript Car;
}
