/*
 * Shapes a road segment by aiming and stretching its skinned-mesh bones along a list of global
 * points, then bakes the deformed mesh into the collider. Init records the segment's chunk, road
 * index and element index in roadGenScript's chunk table and derives a seed from them. PowerPole
 * uses that seed to spawn a power pole with a repeatable random tilt. The pole's rope is then
 * linked to the next segment's rope, which is searched for later in the same road, then in the
 * chunk's next main road, then in the neighbouring chunk, retrying each second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class roadscript : MonoBehaviour {

	//This script is attached to road segments (bendy point instantiations)
	//Whatever you'd like to do here, bending/moving the bones and baking the collider mesh

	[Header ("Instructions:")]
	public Transform powerPolePos;
	/// <summary>
	/// The two chances are relative weights for two tilt bands, and each band's angle fields bound
	/// its random rotation per axis.
	/// </summary>
	public float randomPoleRotChance1;
	public int randomPoleRotAngleX1;
	public int randomPoleRotAngleY1;
	public int randomPoleRotAngleZ1;
	public float randomPoleRotChance2;
	public int randomPoleRotAngleX2;
	public int randomPoleRotAngleY2;
	public int randomPoleRotAngleZ2;

	System.Random rnd;
	float rpole;
	GameObject powerPole;

   public void PowerPole (GameObject _powerPolePrefab) {
		if (_powerPolePrefab != null) {
         powerPole = Instantiate(_powerPolePrefab, powerPolePos.position, powerPolePos.rotation, powerPolePos.parent);
			// Seeding from seed gives the same tilt every time this segment is regenerated.
			rnd = new System.Random(seed);
			// rpole is uniform in [0, chance1+chance2). With 0.2 and 0.3, a roll of 0.1 picks band
			// 1 and 0.35 picks band 2 (0.15 < 0.3). Random.Next excludes its maximum, so the
			// angles fall in [-A, A-1], and A = 0 gives 0.
			rpole = (float)rnd.NextDouble() * (randomPoleRotChance1 + randomPoleRotChance2);
			if (rpole < randomPoleRotChance1) {
				powerPole.transform.Rotate (rnd.Next(-randomPoleRotAngleX1, randomPoleRotAngleX1), rnd.Next(-randomPoleRotAngleY1, randomPoleRotAngleY1), rnd.Next(-randomPoleRotAngleZ1, randomPoleRotAngleZ1));
			} else if (rpole - randomPoleRotChance1 < randomPoleRotChance2) {
				powerPole.transform.Rotate (rnd.Next(-randomPoleRotAngleX2, randomPoleRotAngleX2), rnd.Next(-randomPoleRotAngleY2, randomPoleRotAngleY2), rnd.Next(-randomPoleRotAngleZ2, randomPoleRotAngleZ2));
			}
			StartCoroutine (DoUpdRope ());
      }
   }
	IEnumerator DoUpdRope () {
		WaitForSeconds wf = new WaitForSeconds (1f);
		// Retries once per second, since the next segment or its rope may not exist yet when the
		// pole is spawned.
		while (rope == null || rope.connected == null) {
			UpdRope ();
			yield return wf;
		}
	}

	public void UpdRope () {
		if (GetRope () == null) {
			return;
		}
		// The result is cached in roadNext, and GetNextRoad only searches while it is null.
		roadNext = GetNextRoad ();
		if (roadNext == null) {
			return;
		}
		rope.Connect (roadNext.GetRope());
	}

	/// <summary>
	/// Finds the rope under the pole on first use and calls roadgen.AddRope on every successful
	/// call.
	/// </summary>
	public ropeScript GetRope () {
		if (powerPole == null) {
			return null;
		}
		if (rope == null) {
			rope = powerPole.GetComponentInChildren<ropeScript> ();
		}
		if (rope != null) {
			roadgen.AddRope (rope);
		}
		return rope;
	}

   public roadscript GetNextRoad () {
      // Searches only when no cached result exists and the chunk and roadID index valid entries.
      if (roadNext == null && roadgen.chunks.ContainsKey (chunk) && roadID >= 0 && roadID < roadgen.chunks[chunk].roads.Count) {
         if (element + 1 < roadgen.chunks[chunk].roads[roadID].roadElements.Count) { //if next element from same road if exists
            if (roadgen.chunks[chunk].roads[roadID].roadElements[element + 1].obj != null) {
               roadNext = roadgen.chunks[chunk].roads[roadID].roadElements[element + 1].obj.GetComponent<roadscript>();
            }
         } else { //otherwise find next main road in current chunk OR first main road in next chunk
            // If roadID is not in mainRoad, mainRoadIndex ends at Count and the next-chunk branch is used.
            int mainRoadIndex = 0;
            for (; mainRoadIndex < roadgen.chunks[chunk].mainRoad.Count; mainRoadIndex++) {
               if (roadgen.chunks[chunk].mainRoad[mainRoadIndex] == roadID) {
                  break;
               }
            }
            // The next main road is linked through its element 1, and only if that road has more
            // than one element with a spawned object.
            if (mainRoadIndex + 1 < roadgen.chunks[chunk].mainRoad.Count) { //next single/main road exists in current chunk
               if (roadgen.chunks[chunk].roads[roadgen.chunks[chunk].mainRoad[mainRoadIndex + 1]].roadElements.Count > 1 && roadgen.chunks[chunk].roads[roadgen.chunks[chunk].mainRoad[mainRoadIndex + 1]].roadElements[1].obj != null) {
                  roadNext = roadgen.chunks[chunk].roads[roadgen.chunks[chunk].mainRoad[mainRoadIndex + 1]].roadElements[1].obj.GetComponent<roadscript>();
               }
            } else { //take the main road in the next chunk
               // Looks in the chunk at offset (0, 1) from this one, and again uses element 1 of
               // its first main road.
               Vector3d nextChunk = mainscript.GetChunkPos (chunk, 0, 1, roadgen.chunkSize);
               if (roadgen.chunks.ContainsKey (nextChunk)) {
                  if (roadgen.chunks[nextChunk].mainRoad.Count > 0 && roadgen.chunks[nextChunk].mainRoad[0] < roadgen.chunks[nextChunk].roads.Count && roadgen.chunks[nextChunk].roads[roadgen.chunks[nextChunk].mainRoad[0]].roadElements.Count > 1 && roadgen.chunks[nextChunk].roads[roadgen.chunks[nextChunk].mainRoad[0]].roadElements[1].obj != null) {
                     roadNext = roadgen.chunks[nextChunk].roads[roadgen.chunks[nextChunk].mainRoad[0]].roadElements[1].obj.GetComponent<roadscript>();
                  }
               }
            }
         }
      }
		return roadNext;
   }

   public ropeScript rope;
   public roadscript roadNext;
   public roadscript roadPrevious;
   
   public Vector3d doublePos; //This script's coordinates, it's a Vector3D that has 3 doubles
   public Transform nr; //The parent of the 1st bone

   public Transform[] bones;
   /// <summary>
   /// The bone's length at scale 1, used to turn a point distance into a y scale.
   /// </summary>
   public float boneLength;
   public float maxAngleVertical;
   public float maxAngleHorizontal;
   public Vector3 boneForward;
   
   public float heightAboveSand;

   public MeshCollider meshCollider;
   public SkinnedMeshRenderer skinnedMeshRenderer;
   public Mesh bakedMesh;

   public int seed;

   public roadGenScript roadgen;
   public Vector3d chunk;
   public int roadID;
   public int element;

	public void Init (roadGenScript _roadgen, Vector3d _chunk, int _roadID, int _element, int _seed) {
      roadgen = _roadgen;
      chunk = _chunk;
      roadID = _roadID;
		element = _element;
		// Combines the caller's seed, the hash of the road's start and the element index, so each
		// element of a road gets its own seed.
		seed = _seed+roadgen.chunks[chunk].roads[roadID].start.GetHashCode()+element;
   }

	/// <summary>
	/// Puts the root at the first point raised by heightAboveSand, and bone i aims at point i+1.
	/// With 5 points and 6 bones, bones 0 to 2 only aim, bone 3 aims and stretches, and bones 4 and
	/// 5 collapse to zero scale. This needs at least one point.
	/// </summary>
	public void Place (List<Vector3d> _bonePos) {
      transform.position = mainscript.UnityPosFromGlobal(_bonePos[0]) + Vector3.up * heightAboveSand;
      for (int i = 0; i < bones.Length; i++) {
         if (i < _bonePos.Count-2) {
            LookBoneAt(bones[i], mainscript.UnityPosFromGlobal(_bonePos[i + 1]) + Vector3.up * heightAboveSand);
         } else if (i < _bonePos.Count-1) {
            ScaleBoneAt(bones[i], mainscript.UnityPosFromGlobal(_bonePos[i + 1]) + Vector3.up * heightAboveSand);
         } else {
            bones[i].localScale = Vector3.zero;
         }
      }
      BakeCollider();
   }

   public void LookBoneAt (Transform _bone, Vector3 _pos) {
      _bone.LookAt(_pos);
      // The 90-degree x turn swings LookAt's forward aim onto the bone's y axis, which is the axis
      // ScaleBoneAt stretches.
      _bone.Rotate(90, 0, 0);
   }

   public void ScaleBoneAt (Transform _bone, Vector3 _pos) {
      LookBoneAt(_bone, _pos);
      // Distance 12 with boneLength 4 gives a y scale of 3.
      _bone.localScale = new Vector3(_bone.localScale.x, (_pos - _bone.position).magnitude / boneLength, _bone.localScale.z);
   }

   public void BakeCollider () {
      bakedMesh = new Mesh();
      skinnedMeshRenderer.BakeMesh(bakedMesh);
      meshCollider.sharedMesh = bakedMesh;
   }

   void OnDestroy() {
      Destroy(bakedMesh); //Make sure we clean it once this object is gone
		if (roadgen != null && rope != null) {
			roadgen.RemoveRope (rope);
		}
   }

}
