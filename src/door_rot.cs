/*
 * Rotates this object about axis, starting from its original local rotation. state eases toward
 * input, clamped to -1 to 1, at speed per second, and state maps to an angle between min and max.
 * An optional AudioSource plays while the object moves and fades out afterwards.
 */
using UnityEngine;

public class door_rot : MonoBehaviour
{
	public float input;

	public float state;

	public float min;

	public float max;

	public float speed;

	public Vector3 axis;

	private Quaternion startRot;

	private bool started;

	public bool isMoving;

	public float volume;

	public float volumeLerp;

	public AudioSource Source;

	private void Start()
	{
		FStart();
	}

	/// <summary>
	/// startRot is captured only once, so each rotation is applied from the original pose instead
	/// of accumulating. Refresh calls this in case it runs before Start.
	/// </summary>
	private void FStart()
	{
		if (!started)
		{
			started = true;
			startRot = base.transform.localRotation;
		}
	}

	public void Refresh()
	{
		FStart();
		base.transform.localRotation = startRot;
		// Example: with min 0 and max 90, state 0 maps to 0.5 and rotates the object 45 degrees.
		base.transform.Rotate(axis, Mathf.Lerp(min, max, Mathf.InverseLerp(-1f, 1f, state)), Space.Self);
	}

	private void Update()
	{
		isMoving = false;
		if (state != input)
		{
			Upd();
		}
		if (!(Source != null))
		{
			return;
		}
		if (isMoving && !Source.isPlaying)
		{
			Source.Play();
		}
		if (Source.isPlaying)
		{
			Source.volume = Mathf.Lerp(Source.volume, isMoving ? volume : 0f, volumeLerp * Time.deltaTime);
			// The source stops once the fading volume is at or below 0.01.
			if (Source.volume <= 0.01f)
			{
				Source.Stop();
			}
		}
	}

	private void Upd()
	{
		isMoving = true;
		input = Mathf.Clamp(input, -1f, 1f);
		if (state > input)
		{
			state -= speed * Time.deltaTime;
			if (state < input)
			{
				state = input;
			}
		}
		else if (state < input)
		{
			state += speed * Time.deltaTime;
			if (state > input)
			{
				state = input;
			}
		}
		base.transform.localRotation = startRot;
		base.transform.Rotate(axis, Mathf.Lerp(min, max, Mathf.InverseLerp(-1f, 1f, state)), Space.Self);
	}
}
