using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x020001B6 RID: 438
public class partslotscript : MonoBehaviour
{
    // Token: 0x060011E9 RID: 4585
    // RVA: 0x000BBD04
    // Offset: 0x000BBD04
    public IEnumerator SmoothCraft()
    {
        float startTime = Time.time;
        while (part != null && part.slot == this && (!part.T.localPosition.Equals(Vector3.zero) || !part.T.localEulerAngles.Equals(part.localRotationAfterMount)) && Time.time - startTime < mainscript.s.craftSmoothMaxTime)
        {
            part.T.localPosition = Vector3.Lerp(part.T.localPosition, Vector3.zero, Time.deltaTime * mainscript.s.craftSmoothPosSpeed);
            part.T.localRotation = Quaternion.Lerp(part.T.localRotation, Quaternion.Euler(part.localRotationAfterMount), Time.deltaTime * mainscript.s.craftSmoothRotSpeed);
            yield return null;
        }
        SnapPart();
    }

    // Token: 0x060011EA RID: 4586
    // RVA: 0x000BBE58
    // Offset: 0x000BBE58
    public void SnapPart()
    {
        if (part != null)
        {
            part.T.localPosition = Vector3.zero;
            part.T.localEulerAngles = part.localRotationAfterMount;
        }
    }

    // Token: 0x060011EB RID: 4587
    // RVA: 0x000BBF20 Offset: 0x000BBF20 VA: 0x000BBF20
    public void FStart2()
    {
        if (T == null)
        {
            T = transform;
        }

        if (part == null)
        {
            tempStartPart = T.GetComponentInChildren<partscript>();
            if (tempStartPart != null)
            {
                part = tempStartPart;
            }
        }

        if (part != null)
        {
            Craft(part, part.slot != this);
            part.FStart();
        }
        else
        {
            if (InstalledG != null)
            {
                InstalledG.SetActive(inverse);
            }
        }
    }

    // Token: 0x060011EC RID: 4588
    // RVA: 0x000BBF38 Offset: 0x000BBF38 VA: 0x000BBF38
    private void Start()
    {
        FStart();
    }

    // Token: 0x060011ED RID: 4589
    // RVA: 0x000BBF40 Offset: 0x000BBF40 VA: 0x000BBF40
    public void FStart()
    {
        StartCoroutine(DoSpawnStart());
    }

    // Token: 0x060011EE RID: 4590
    // RVA: 0x000BBF90
    // Offset: 0x000BBF90
    private IEnumerator DoSpawnStart()
    {
        yield return null;
        SpawnPart();
    }

    // Token: 0x060011F0 RID: 4592 Offset: 0x000BBFF8 VA: 0x000BBFF8
    public void SetID(int _poigenid, Vector3d _poiid, int _index)
    {
        poigenid = _poigenid;
        poiid = _poiid;
        id = _index;
        setidpoi = true;
        setid = true;
    }

    // Token: 0x060011F1 RID: 4593 Offset: 0x000BC024 VA: 0x000BC024
    public void SetID(uint _tosaveid, int _index)
    {
        tosaveid = _tosaveid;
        id = _index;
        setid = true;
    }

    // Token: 0x060011F2 RID: 4594
    // RVA: 0x000BC04C
    // Offset: 0x000BC04C
    public void Craft(partscript p, bool _sync)
    {
        if (InstalledG != null)
        {
            InstalledG.SetActive(!inverse);
        }
        if (p.p.RB == null)
        {
            p.p.RB = p.p.GetComponent<Rigidbody>();
        }
        if (p.p.RB != null)
        {
            p.p.RBs = new mainscript.RBStore(p.p.RB);
            mainscript.RemoveRB(p.p.RB);
        }
        if (p.T != null)
        {
            p.T.parent = T;
            p.transform.parent = p.T;
        }
        else
        {
            p.T = p.transform;
            p.transform.parent = T;
        }
        p.p.crafted = true;
        p.slot = this;
        part = p;
        p.Crafted(true);
        p.p.Crafted(_sync);
        if (tosaveitem == null)
        {
            tosaveitem = GetComponentInParent<tosaveitemscript>();
        }
        if (mass == null)
        {
            if (tosaveitem != null)
            {
                mass = tosaveitem.GetComponent<massScript>();
            }
        }
        if (mass != null)
        {
            mass.Upd();
        }
        if (tosaveitem != null)
        {
            if (tosaveitem.car != null)
            {
                tosaveitem.car.UpdWheelLockSize();
            }
        }
        bool flag = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    flag = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        if (disableCollidersOnCraft || flag)
        {
            foreach (layerScript layerScript in p.p.cols)
            {
                layerScript.GetComponent<Collider>().enabled = false;
            }
            foreach (partslotscript partslotscript in p.p.slots)
            {
                if (partslotscript != null)
                {
                    if (partslotscript.part != null)
                    {
                        foreach (layerScript layerScript2 in partslotscript.part.p.cols)
                        {
                            layerScript2.GetComponent<Collider>().enabled = false;
                        }
                    }
                }
            }
        }
        if (usables != null)
        {
            for (int i = 0; i < usables.Count; i++)
            {
                if (usables[i].turnable)
                {
                    usables[i].UpdTurnState(false);
                }
            }
        }
        if (gameObject.activeInHierarchy)
        {
            if (lastCraft != null)
            {
                StopCoroutine(lastCraft);
            }
            lastCraft = SmoothCraft();
            StartCoroutine(lastCraft);
            return;
        }
        SnapPart();
    }

    // Token: 0x060011F3 RID: 4595 Offset: 0x000BC32C VA: 0x000BC32C
    public bool UnCraft(bool _sync)
    {
        return UnCraft(false, _sync);
    }

    // Token: 0x060011F4 RID: 4596
    // RVA: 0x000BC348
    // Offset: 0x000BC348
    public bool UnCraft(bool _fallOff, bool _sync)
    {
        if (!_fallOff)
        {
            if (part.cover_CantCraftIfCovered != null)
            {
                if (part.cover_CantCraftIfCovered.part != null)
                {
                    return false;
                }
            }
        }
        else
        {
            if (part != null)
            {
                part.p.SetDontMountTillPickup();
            }
        }
        if (part != null)
        {
            part.Crafted(false);
        }
        if (InstalledG != null)
        {
            InstalledG.SetActive(inverse);
        }
        bool flag = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    flag = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        if (disableCollidersOnCraft || flag)
        {
            foreach (layerScript layerScript in part.p.cols)
            {
                layerScript.GetComponent<Collider>().enabled = true;
            }
            foreach (partslotscript partslotscript in part.p.slots)
            {
                if (partslotscript != null)
                {
                    if (partslotscript.part != null)
                    {
                        foreach (layerScript layerScript2 in partslotscript.part.p.cols)
                        {
                            layerScript2.GetComponent<Collider>().enabled = true;
                        }
                    }
                }
            }
        }
        part.transform.parent = null;
        part.p.RB = part.p.RBs.AddRB(part.p.gameObject);
        part.p.crafted = false;
        part.p.resetLayer();
        part.slot = null;
        if (_sync)
        {
            if (DT != null || fixDt || fixDtR)
            {
                if (gameObject.activeInHierarchy && !_fallOff)
                {
                    if (lastUncraft != null)
                    {
                        StopCoroutine(lastUncraft);
                    }
                    lastUncraft = SmoothUnCraft(part);
                    StartCoroutine(lastUncraft);
                }
                else
                {
                    SnapPartOff(part);
                }
            }
        }
        part.p.Crafted(_sync);
        part = null;
        if (tosaveitem == null)
        {
            tosaveitem = GetComponentInParent<tosaveitemscript>();
        }
        if (tosaveitem != null)
        {
            if (mass == null)
            {
                mass = tosaveitem.GetComponent<massScript>();
            }
        }
        if (mass != null)
        {
            mass.Upd();
        }
        if (tosaveitem != null)
        {
            if (tosaveitem.car != null)
            {
                tosaveitem.car.UpdWheelLockSize();
            }
        }
        return true;
    }

    // Token: 0x060011F5 RID: 4597
    // RVA: 0x000BC70C
    // Offset: 0x000BC70C
    public IEnumerator SmoothUnCraft(partscript _part)
    {
        float startTime = Time.time;
        Vector3 slotpos = T.position;
        Vector3 playerForward = Vector3.zero;
        if (mainscript.s.player != null)
        {
            playerForward = mainscript.s.player.Th.forward;
        }
        Quaternion rotOffset = _part.T.rotation;
        yield return new WaitForEndOfFrame();
        rotOffset = Quaternion.Inverse(rotOffset) * _part.T.rotation;
        while (_part != null && _part.slot == null && Time.time - startTime < mainscript.s.unCraftSmoothMaxTime)
        {
            Vector3 pos;
            Quaternion rot;
            GetUnCraftPos(_part, out pos, out rot);
            rot *= rotOffset;
            _part.T.position = Vector3.Lerp(_part.T.position, pos, Time.deltaTime * mainscript.s.craftSmoothPosSpeed);
            _part.T.rotation = Quaternion.Lerp(_part.T.rotation, rot, Time.deltaTime * mainscript.s.craftSmoothRotSpeed);
            if (mainscript.s.player != null && mainscript.s.player.pickedUp == _part.p)
            {
                mainscript.s.player.UpdPPos(pos, _part.T.rotation);
            }
            if ((T.position - slotpos).magnitude > 0.05 || (mainscript.s.player != null && mainscript.s.player.pickedUp == _part.p && Vector3.Angle(mainscript.s.player.Th.forward, playerForward) > 5f))
            {
                break;
            }
            yield return null;
        }
    }

    // Token: 0x060011F6 RID: 4598 Offset: 0x000BC858 VA: 0x000BC858
    public void SnapPartOff(partscript _part)
    {
        if (_part != null)
        {
            if (DT != null)
            {
                _part.T.position = DT.position;
                _part.T.rotation = DT.rotation;
                _part.T.Rotate(_part.localRotationAfterMount);
            }
            if (fixDt)
            {
                _part.T.position = T.position + VfixDt;
            }
            if (fixDtR)
            {
                _part.T.eulerAngles = VfixDtR;
            }
            if (_part.T != _part.transform)
            {
                _part.T.parent = _part.transform;
            }
        }
    }

    // Token: 0x060011F7 RID: 4599
    // RVA: 0x000BC974
    // Offset: 0x000BC974
    public void GetUnCraftPos(partscript _part, out Vector3 _pos, out Quaternion _rot)
    {
        if (DT != null)
        {
            _pos = DT.position;
            _rot = DT.rotation * Quaternion.Euler(_part.localRotationAfterMount);
        }
        else
        {
            _pos = _part.T.position;
            _rot = _part.T.rotation;
        }
        if (fixDt)
        {
            _pos = T.position + VfixDt;
        }
        if (fixDtR)
        {
            _rot = Quaternion.Euler(VfixDtR);
        }
    }

    // Token: 0x060011F8 RID: 4600
    // RVA: 0x000BCA28
    // Offset: 0x000BCA28
    public bool CanCraft(partscript PP)
    {
        if (part != null)
        {
            return false;
        }
        bool flag = false;
        if (maintipus.Length < 1 || PP.maintipus.Length < 1)
        {
            flag = true;
        }
        else
        {
            foreach (string slotMainType in maintipus)
            {
                foreach (string partMainType in PP.maintipus)
                {
                    if (slotMainType == partMainType)
                    {
                        flag = true;
                    }
                }
            }
        }
        if (flag)
        {
            foreach (string slotType in tipus)
            {
                foreach (string partType in PP.tipus)
                {
                    if (slotType == partType)
                    {
                        if (PP.cover_CantCraftIfCovered == null)
                        {
                            return true;
                        }
                        if (PP.cover_CantCraftIfCovered.part == null)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }
        return false;
    }

    // Token: 0x060011F9 RID: 4601
    // RVA: 0x000BCC04
    // Offset: 0x000BCC04
    public void SpawnPart()
    {
        if (randomTypeToStart != null)
        {
            randomTypeToStart.FStart();
            if (part != null)
            {
                part.tosaveitem.FStart();
            }
        }

        if (enableSpawnProperPart)
        {
            if (part == null)
            {
                if (properPart != null)
                {
                    var spawned = UnityEngine.Object.Instantiate<GameObject>(itemdatabase.s.Item(properPart.GetComponent<tosaveitemscript>().id));
                    part = spawned.GetComponent<partscript>();
                    tosaveitemscript component = part.GetComponent<tosaveitemscript>();
                    if (component != null)
                    {
                        component.FStart();
                    }
                }
            }
        }
        FStart2();
    }

    // Token: 0x04000AC0 RID: 2752
    public List<usablescript> usables;

    // Token: 0x04000AC1 RID: 2753
    public bool fixDt;

    // Token: 0x04000AC2 RID: 2754
    public Vector3 VfixDt;

    // Token: 0x04000AC3 RID: 2755
    public bool fixDtR;

    // Token: 0x04000AC4 RID: 2756
    public Vector3 VfixDtR;

    // Token: 0x04000AC5 RID: 2757
    public int id;

    // Token: 0x04000AC6 RID: 2758
    public tosaveitemscript tosaveitem;

    // Token: 0x04000AC7 RID: 2759
    public pickupable pick;

    // Token: 0x04000AC8 RID: 2760
    public bool cantCraft;

    // Token: 0x04000AC9 RID: 2761
    public bool cantUnCraft;

    // Token: 0x04000ACA RID: 2762
    public GameObject InstalledG;

    // Token: 0x04000ACB RID: 2763
    public bool inverse;

    // Token: 0x04000ACC RID: 2764
    public partscript part;

    // Token: 0x04000ACD RID: 2765
    public Transform T;

    // Token: 0x04000ACE RID: 2766
    public Transform DT;

    // Token: 0x04000ACF RID: 2767
    public List<mainscript.partstuff> S;

    // Token: 0x04000AD0 RID: 2768
    public bool disableCollidersOnCraft;

    // Token: 0x04000AD1 RID: 2769
    public string[] maintipus;

    // Token: 0x04000AD2 RID: 2770
    public string[] tipus;

    // Token: 0x04000AD3 RID: 2771
    public bool debug;

    // Token: 0x04000AD4 RID: 2772
    public partscript tempStartPart;

    // Token: 0x04000AD5 RID: 2773
    public int poigenid;

    // Token: 0x04000AD6 RID: 2774
    public Vector3d poiid;

    // Token: 0x04000AD7 RID: 2775
    public bool setid;

    // Token: 0x04000AD8 RID: 2776
    public bool setidpoi;

    // Token: 0x04000AD9 RID: 2777
    public uint tosaveid;

    // Token: 0x04000ADA RID: 2778
    private massScript mass;

    // Token: 0x04000ADB RID: 2779
    private IEnumerator lastUncraft;

    // Token: 0x04000ADC RID: 2780
    private IEnumerator lastCraft;
    public randomTypeSelector randomTypeToStart;
    public bool enableSpawnProperPart;
    public GameObject properPart;
    public List<randomPart> randomParts;

    [Serializable]
    public class randomPart
    {
        public GameObject prefab;
        public float chance;
    }
}
