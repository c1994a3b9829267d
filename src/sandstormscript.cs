/*
 * Drives one storm object that drifts straight across the XZ plane at its ground height. It joins
 * napszakvaltakozas.s.sandStorms in Start and leaves it in OnDestroy, refreshing the interior
 * triggers after each change. Life rises while the player is within destroyDist and falls beyond
 * it, destroying the storm at 0. size times life (llerp) scales the sound and big-particle
 * emission, and small-particle emission also fades with player distance inside radius. Once a
 * second, WindScan gathers nearby rigidbodies, and each frame Wind pushes those that are not
 * inside an interior collider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class sandstormscript : MonoBehaviour
{


    public int prefabid = 0;

    public int biome;

    public float lifeLossOnOtherBiome;

    public float lifeGain;

    public float destroyDist;

    public float size;
    /// <summary>
    /// Kept in 0..1 by Move. It starts at 0, so a new storm fades in.
    /// </summary>
    public float life = 0;

    public float xdir = 0;
    public float ydir = 0;
    public float speed;

    /// <summary>
    /// Set at the start of each Update. For example, size 1.2 and life 0.5 give 0.6.
    /// </summary>
    public float llerp = 0;

    public Gradient dayColor1;
    public Gradient dayColor2;
    public Color nightColor;
    public Color skyColor;
    public Color skyGroundColor;
    public Color fogColor;
    public Color CloudColor;
    public float fogDensity;
    public float atmosphereThickness;


    public float intensityMultipler;
    public float ambientMultipler;

    public float volume;
    public float ambientDecrease;

    public AudioSource source;
    float defVolume;

    public Transform smallParticle;
    public float yoffset;

    public float radius;

    /// <summary>
    /// Player position from the previous frame, used to extrapolate the player's velocity.
    /// </summary>
    Vector3 lastPos;

    float currentDistance = 0;
    /// <summary>
    /// Is 0 at or beyond radius and reaches llerp at half the radius or closer. It also scales the
    /// wind force, so bodies get no push while the player is outside radius.
    /// </summary>
    public float distanceLerp = 0;

    //big particle system
    public ParticleSystem bigParticleSystem;

    //small particle system
    public ParticleSystem smallParticleSystem;

    // Emission modules
    private ParticleSystem.EmissionModule bm;
    private ParticleSystem.EmissionModule sm;

    // Main modules
    private ParticleSystem.MainModule bmm;
    private ParticleSystem.MainModule smm;

    // Trigger modules
    public ParticleSystem.TriggerModule bt;
    public ParticleSystem.TriggerModule st;

    // Shape modules
    public ParticleSystem.ShapeModule bs;
    public ParticleSystem.ShapeModule ss;

    /// <summary>
    /// Base emission values. Update scales them by the lerp factors instead of changing them.
    /// </summary>
    public float defSRateT;
    public float defSRateD;

    public float defBRateT;
    public float defBRateD = 0;

    /// <summary>
    /// Read in Start before the size scaling, so these hold the unscaled shape radii.
    /// </summary>
    float defRadiusB;
    float defRadiusS;

    /// <summary>
    /// Custom simulation space shared by both particle systems. It is created in Start and
    /// destroyed in OnDestroy.
    /// </summary>
    Transform particleSpace;


    public float windForce;
    /// <summary>
    /// Parallel to windExtends: windExtends[i] is the summed bounds size of every collider found
    /// for windRbs[i].
    /// </summary>
    public List<Rigidbody> windRbs = new List<Rigidbody>();
    public List<float> windExtends = new List<float>();
    public LayerMask windLm;

    /// <summary>
    /// If this is set before Start runs, FStart is skipped and size, direction and speed keep their
    /// current values.
    /// </summary>
    public bool started = false;

    private void Start()
    {
        napszakvaltakozas.s.sandStorms.Add(this);
        mainscript.s.UpdInteriorTriggers();


        // Unity module structs act as handles, so setting properties on these copies changes the
        // live systems.
        bm = bigParticleSystem.emission;
        sm = smallParticleSystem.emission;


        bmm = bigParticleSystem.main;
        smm = smallParticleSystem.main;


        bt = bigParticleSystem.trigger;
        st = smallParticleSystem.trigger;


        bs = bigParticleSystem.shape;
        ss = smallParticleSystem.shape;





        defRadiusB = bs.radius;
        defRadiusS = ss.radius;

        defVolume = source.volume;



        particleSpace = new GameObject().transform;
        particleSpace.gameObject.name = "SandstormParticleSpace";
        particleSpace.gameObject.AddComponent<visszarako>();


        particleSpace.position = this.transform.position;
        lastPos = mainscript.s.player.transform.position;


        bmm.customSimulationSpace = particleSpace;
        smm.customSimulationSpace = particleSpace;

        // Must run before the radius scaling below, because that scaling reads size.
        if (!started) FStart();


        bs.radius = defRadiusB * size;
        ss.radius = defRadiusS * size;

        // The coroutine repeats while the component is enabled.
        StartCoroutine(WindScan());
    }

    private void FStart()
    {
        started = true;

        // Picks a size of 0.5–1.5, a unit heading (xdir, ydir) in XZ, and a speed of 3–12 units
        // per second.
        size = UnityEngine.Random.Range(0.5f, 1.5f);
        float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
        xdir = Mathf.Cos(angle);
        ydir = Mathf.Sin(angle);
        speed = UnityEngine.Random.Range(3f, 12f);
    }

    private void Update()
    {
        llerp = size * Mathf.Clamp(life, 0, 1);
        // Move reads currentDistance before it is recomputed below, so it uses last frame's value.
        // On the first frame that value is 0, which makes life grow.
        Move();
        Wind();

        source.volume = defVolume * llerp;

        currentDistance = (transform.position - mainscript.s.player.transform.position).magnitude;
        if (currentDistance < radius)
        {

            // Velocity is (player − lastPos)/dt, with dt clamped to avoid dividing by 0. The
            // result simplifies to the midpoint of the two positions plus one second of velocity
            // plus yoffset/2 upward. For example, a player moving at 5 u/s puts the particle about
            // 5 units ahead.
            smallParticle.position = (mainscript.s.player.transform.position + (mainscript.s.player.transform.position - lastPos) / Mathf.Clamp(Time.deltaTime, 0.0001f, 1) * 2 + Vector3.up * yoffset + lastPos) / 2;

            // InverseLerp runs from radius down to radius/2. With radius 100 and a distance of 75,
            // this gives 0.5 before multiplying by llerp.
            distanceLerp = Mathf.InverseLerp(radius, radius * 0.5f, currentDistance) * llerp;
            sm.rateOverTimeMultiplier = defSRateT * distanceLerp;
            sm.rateOverDistanceMultiplier = defSRateD * distanceLerp;


            bm.rateOverTimeMultiplier = defBRateT * llerp;
            bm.rateOverDistanceMultiplier = defBRateD * llerp;


        }
        else
        {
            // Outside radius only the small system is silenced; the big system still follows
            // llerp.
            distanceLerp = 0;
            sm.rateOverTimeMultiplier = 0;
            sm.rateOverDistanceMultiplier = 0;


            bm.rateOverTimeMultiplier = defBRateT * llerp;
            bm.rateOverDistanceMultiplier = defBRateD * llerp;

        }

        lastPos = mainscript.s.player.transform.position;
    }

    private void OnDestroy()
    {
        // The Contains check refreshes the interior triggers only when this storm was actually
        // registered.
        if (napszakvaltakozas.s.sandStorms.Contains(this))
        {
            napszakvaltakozas.s.sandStorms.Remove(this);
            mainscript.s.UpdInteriorTriggers();
        }
        if (particleSpace != null) Destroy(particleSpace.gameObject);
    }

    /// <summary>
    /// _f 0 gives a day colour and 1 gives nightColor. The day colour is a random blend of the two
    /// gradients, sampled at each system's current playback time.
    /// </summary>
    public void SetColorLerp(float _f)
    {

        bmm.startColor = Color.Lerp(Color.Lerp(dayColor1.Evaluate(bigParticleSystem.time), dayColor2.Evaluate
        (bigParticleSystem.time),
        UnityEngine.Random.Range(0, 1f)),
        nightColor, _f);


        smm.startColor = Color.Lerp(Color.Lerp(dayColor1.Evaluate(smallParticleSystem.time), dayColor2.Evaluate
        (smallParticleSystem.time),
        UnityEngine.Random.Range(0, 1f)),
        nightColor, _f);

    }

    float yheight = 0;
    void Move()
    {
        yheight = (float)mainscript.s.visszarakva.y;

        // Height is reset every frame to mainscript.s.visszarakva.y, and only x and z advance.
        transform.position = new Vector3(transform.position.x + xdir * speed * Time.deltaTime, yheight, transform.position.z + ydir * speed * Time.deltaTime);



        // Beyond destroyDist life decays at lifeLossOnOtherBiome per second; at a rate of 0.1, a
        // full-life storm is gone after 10 s. Inside that distance it regains life at lifeGain.
        if (currentDistance >= destroyDist)
        {
            //távol
            life = Mathf.Clamp(life - Time.deltaTime * lifeLossOnOtherBiome, 0, 1);
            if (life <= 0)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            life = Mathf.Clamp(life + Time.deltaTime * lifeGain, 0, 1);
            //közel
        }


    }
    /// <summary>
    /// Rebuilds both lists from scratch once a second. A body with several colliders in windLm is
    /// listed once, with their sizes summed.
    /// </summary>
    IEnumerator WindScan()
    {
        while (enabled)
        {
            windRbs.Clear();
            windExtends.Clear();
            foreach (Collider c in Physics.OverlapSphere(transform.position, radius, windLm))
            {
                if (c.attachedRigidbody != null)
                {
                    if (!windRbs.Contains(c.attachedRigidbody))
                    {
                        windRbs.Add(c.attachedRigidbody);
                        windExtends.Add(c.bounds.size.x + c.bounds.size.y + c.bounds.size.z);
                    }
                    else
                    {
                        windExtends[windRbs.IndexOf(c.attachedRigidbody)] += (c.bounds.size.x + c.bounds.size.y + c.bounds.size.z);
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    float nextWindTime = 0;
    public Vector3 currentForce;
    public Vector3 nextForce;
    void Wind()
    {
        if(Time.time > nextWindTime)
        {
            // Every 0.1–1.5 s a new random target inside the unit sphere is picked. currentForce
            // then eases toward it by a deltaTime fraction each frame.
            nextWindTime = Time.time + UnityEngine.Random.Range(0.1f,1.5f);
            nextForce = UnityEngine.Random.insideUnitSphere;
        }
        currentForce = Vector3.Lerp(currentForce, nextForce, Time.deltaTime);
        for (int i = 0; i < windRbs.Count; i++)
        {
            // Bodies can be destroyed between scans, so stale entries are skipped.
            if(windRbs[i] != null)
            {
                inside = false;
                for (int o = 0; o < mainscript.s.interiorCols.Count; o++)
                {
                    // A body is sheltered when its position lies inside an interior collider's
                    // bounds, unless that collider shares the body's root object.
                    if (mainscript.s.interiorCols[o].bounds.Contains((windRbs[i].transform).position) && mainscript.s.interiorCols[o].transform.root != windRbs[i].transform.root)
                    {
                        inside = true;
                        break;
                    }
                }
                if (!inside)
                {
                    // The size factor is clamped to 1..30, so tiny bodies still get a push and
                    // large ones are capped.
                    windRbs[i].AddForce(currentForce * windForce * Time.deltaTime * Mathf.Clamp(windExtends[i],1,30) * distanceLerp);
                }
            }
        }
    }
    bool inside = false;
}
