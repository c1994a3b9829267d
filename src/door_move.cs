/*
 * Moves the door between the poses of t0 and t1 in FixedUpdate until state reaches the target
 * derived from input.
 */
using UnityEngine;

public class door_move : MonoBehaviour
{
	public float input;

	public float state;

	public float speed;

	public Transform t0;

	public Transform t1;

	public Transform door;

	public bool isMoving;

	private void FixedUpdate()
	{
		isMoving = false;
		if (Mathf.InverseLerp(-1f, 1f, input) != state)
		{
			Move(Time.fixedDeltaTime);
		}
	}

	public void Move(float _t)
	{
		isMoving = true;
		// input from -1 to 1 maps to a target from 0 to 1; for example, input 0 gives a target of
		// 0.5, approached at speed per second.
		state = Mathf.MoveTowards(state, Mathf.Lerp(0f, 1f, Mathf.InverseLerp(-1f, 1f, input)), speed * _t);
		Refresh();
	}

	public void Refresh()
	{
		door.position = Vector3.Lerp(t0.position, t1.position, state);
		door.rotation = Quaternion.Lerp(t0.rotation, t1.rotation, state);
	}
}
