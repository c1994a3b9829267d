/*
 * Tool behaviour driven by Equipped and Use, which receive the holder's head transforms. Use casts
 * a ray along ghead.forward within slide.distance. If it finds a washtriggerscript on the hit or
 * within washRadius, it washes that target while slide.force exceeds minForce. Otherwise it
 * resolves a partconditionscript from a slot's part, from the hit's parents or through a
 * partconditionforward, and repairs it. Each repair that returns true calls Romlas, which wears
 * ownCondition.
 */
using UnityEngine;
using UnityEngine.UI;

public class drotkefescript : MonoBehaviour
{
	public int cleaningType;

	public bool canRuin;

	public ls.w text;

	public objSlideOnColliderScript slide;

	public partconditionscript ownCondition;

	public GameObject drot;

	private RaycastHit hit;

	private partconditionscript condition;

	private partconditionscript lastcondition;

	private partconditionforward partconforward;

	public float minForce;

	private partslotscript slot;

	private washtriggerscript wash;

	private Collider[] cols;

	public float washRadius;

	public LayerMask washMask;

	public bool showtext;

	public bool dontshowtext;

	public float repairModifier;

	private void Start()
	{
		showtext = !dontshowtext;
	}

	public void Equipped(Transform ghead, Transform head, Transform gyro)
	{
		slide.Equipped();
		if (Physics.Raycast(ghead.position, ghead.forward, out hit, slide.distance, slide.LM))
		{
			condition = hit.collider.GetComponentInParent<partconditionscript>();
		}
		else
		{
			condition = null;
		}
	}

	public void Romlas()
	{
		if (canRuin && ownCondition != null)
		{
			// Example: state 3 becomes 4, and at 4 the next call sets 5 and disables slide, which
			// stops washing in Use.
			if (ownCondition.state < 4)
			{
				ownCondition.state++;
			}
			else
			{
				ownCondition.state = 5;
				slide.Disable();
			}
			ownCondition.Refresh(red: true);
		}
	}

	public void Use(Transform ghead, Transform head, Transform gyro)
	{
		// doingWork is reset on every call and set again only when a wash or repair is reported.
		slide.doingWork = false;
		slide.Use(ghead, head, gyro);
		if (Physics.Raycast(ghead.position, ghead.forward, out hit, slide.distance, slide.LM))
		{
			// Washing is skipped once the tool has its own condition and slide is disabled, but
			// repairing further down can still run.
			if (ownCondition == null || !slide.disabled)
			{
				wash = hit.collider.GetComponentInParent<washtriggerscript>();
				if (wash == null)
				{
					// Fallback when the hit has no wash trigger: nearby colliders, triggers
					// included, are searched and the first one with a trigger is used.
					cols = Physics.OverlapSphere(hit.point, washRadius, washMask, QueryTriggerInteraction.Collide);
					for (int i = 0; i < cols.Length; i++)
					{
						wash = cols[i].GetComponentInParent<washtriggerscript>();
						if (wash != null)
						{
							break;
						}
					}
				}
				if (wash != null && slide.force > minForce)
				{
					// The amount scales with frame time and mainscript.s.repairValueIncrease. The
					// return skips part repair even when Wash reports false.
					if (wash.Wash(cleaningType, repairModifier * mainscript.s.repairValueIncrease * Time.deltaTime, this))
					{
						slide.doingWork = true;
					}
					return;
				}
			}
			slot = hit.collider.GetComponentInParent<partslotscript>();
			if (slot != null && slot.part != null)
			{
				condition = slot.part.GetComponent<partconditionscript>();
				// A slot part that cannot take this cleaningType is dropped, so the checks below
				// can look elsewhere.
				if (condition != null && !condition.CanRepair(cleaningType))
				{
					condition = null;
				}
			}
			if (condition == null)
			{
				condition = hit.collider.GetComponentInParent<partconditionscript>();
			}
			if (condition == null)
			{
				partconforward = hit.collider.GetComponentInParent<partconditionforward>();
				if (partconforward != null)
				{
					condition = partconforward.condition;
				}
			}
			if (!(condition != null) || !(slide.force > minForce))
			{
				return;
			}
			if (condition.CanRepair(cleaningType))
			{
				slide.doingWork = true;
				if (condition.Repair(cleaningType, repairModifier * mainscript.s.repairValueIncrease * Time.deltaTime))
				{
					Romlas();
				}
			}
			else if (cleaningType == 1 && condition.Repair(cleaningType, repairModifier * mainscript.s.repairValueIncrease * Time.deltaTime))
			{
				Romlas();
			}
		}
		else
		{
			condition = null;
		}
		lastcondition = condition;
	}

	public void Disable()
	{
		if (drot != null)
		{
			drot.SetActive(false);
		}
		// A zero modifier makes every later wash and repair amount 0.
		repairModifier = 0f;
		showtext = false;
	}
}
