/*
 * Aims and stretches each rope transform at a matching target point on another ropeScript. Index i
 * is paired with index i, and z scale is the distance divided by 100, so a 250-unit span gives
 * 2.5.
 */
using System.Collections.Generic;
using UnityEngine;

public class ropeScript : MonoBehaviour {

	public bool connectAtStart;
	public List<Transform> ropes;
	public List<Transform> ropeTargets;
	public ropeScript connected;
	bool alreadyConnected;

	void Start () {
		if (connectAtStart && !alreadyConnected && connected != null) {
			Connect (connected);
		}
	}

	/// <summary>
	/// Sends every rope to the single target index _connectTo.
	/// </summary>
	public void Connect (ropeScript _target, int _connectTo) {
		connected = _target;
		for (int i = 0; i < ropes.Count; i++) {
			ropes[i].LookAt (_target.ropeTargets[_connectTo].position);
			ropes[i].localScale = new Vector3 (1, 1, (_target.ropeTargets[_connectTo].position-ropes[i].position).magnitude / 100);
		}
		alreadyConnected = true;
	}
	public void Connect (ropeScript _target) {
		if (_target == null) {
			return;
		}
		connected = _target;
		// Only pairs up to the smaller count; extra ropes are left as they are.
		for (int i = 0; i < ropes.Count && i < _target.ropeTargets.Count; i++) {
			ropes[i].LookAt (_target.ropeTargets[i].position);
			ropes[i].localScale = new Vector3 (1, 1, (_target.ropeTargets[i].position-ropes[i].position).magnitude / 100);
		}
		alreadyConnected = true;
		// Reactivates the object, since it may have been hidden before a connection existed.
		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive(true);
		}
	}
}
