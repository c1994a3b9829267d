using UnityEngine;

/// <summary>A knob, lever or slider: rotation, slide value and turn state, applied from its start pose.</summary>
public class usablescript : MonoBehaviour
{
    public float xRot, yRot, slideValue, tunedFloat, tempTunedFloat;
    public int currentTurnState;
    public bool turnable;
    /// <summary>yRot of each turn state.</summary>
    public float[] turnStateAngles;
    /// <summary>Local direction and length of a full slide.</summary>
    public Vector3 slideAxis = Vector3.forward;
    Vector3 startPos, startEuler;
    bool hasStart;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (hasStart)
        {
            return;
        }

        hasStart = true;
        startPos = transform.localPosition;
        startEuler = transform.localEulerAngles;
    }

    /// <summary>Applies a loaded state.</summary>
    public void Refresh(float _slide, float _xRot, float _yRot, int _turnState)
    {
        slideValue = _slide;
        this.xRot = _xRot;
        this.yRot = _yRot;
        currentTurnState = _turnState;
        if (turnable)
        {
            UpdTurnState(false);
        }
        else
        {
            Apply();
        }
    }

    /// <summary>Turns to the current turn state.</summary>
    public void UpdTurnState(bool _sync)
    {
        if (turnStateAngles != null && turnStateAngles.Length > 0)
        {
            currentTurnState = Mathf.Clamp(currentTurnState, 0, turnStateAngles.Length - 1);
            yRot = turnStateAngles[currentTurnState];
        }
        Apply();
        if (_sync)
        {
            SyncMulti(false);
        }
    }

    void Apply()
    {
        Init();
        transform.localEulerAngles = startEuler + new Vector3(xRot, yRot, 0f);
        transform.localPosition = startPos + slideAxis * slideValue;
    }

    /// <summary>POI identity, needed only for multiplayer sync.</summary>
    public void SetID(int _poigenid, Vector3d _posID, int _index)
    {
    }

    /// <summary>Sends the state to the other players (none in single player).</summary>
    public void SyncMulti(bool _all)
    {
    }
}
