/*
 * Draws debug lines and text labels through static calls and reuses pooled LineRenderer and
 * TextMeshPro objects. Every Line or Text call first runs DeguRestart, which runs at most once per
 * frame. When the kaposztaleves.s.settings.bacon setting is on, it returns everything drawn so far
 * to the free pools, so a shape stays visible only while it is requested each frame. When that
 * setting is off, the first restart destroys every pooled object and empties all lists, and the
 * destroyed flag keeps later restarts from repeating that work. The public counts mirror the list
 * sizes so they can be inspected.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class deguScript : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static method reads parent, material, textPrefab and restartFrame
	/// through it, so it must exist before the first draw call.
	/// </summary>
	public static deguScript s;

	public Material material;

	public GameObject textPrefab;

	public int lineCount;

	public int freeLineCount;

	public int textCount;

	public int freeTextCount;

	private int restartFrame;

	public Transform parent;

	/// <summary>
	/// Set once the pools have been destroyed while bacon is off. It is cleared whenever bacon is
	/// on, so a later switch-off destroys the objects made since then.
	/// </summary>
	private static bool destroyed;

	/// <summary>
	/// lines and texts hold what is currently shown; freelines and freetexts hold hidden objects
	/// that are ready for reuse.
	/// </summary>
	private static List<LineRenderer> freelines = new List<LineRenderer>();

	private static List<TextMeshPro> freetexts = new List<TextMeshPro>();

	private static List<LineRenderer> lines = new List<LineRenderer>();

	private static List<TextMeshPro> texts = new List<TextMeshPro>();

	private void Awake()
	{
		s = this;
	}

	public static void DeguRestart()
	{
		if (s.parent == null)
		{
			s.parent = new GameObject().transform;
			s.parent.gameObject.name = "DeguParent";
		}
		// Frame guard. Several draws happen in one frame and each calls this, so only the first
		// may recycle; otherwise earlier draws of the same frame would be hidden again.
		if (s.restartFrame == Time.frameCount)
		{
			return;
		}
		s.restartFrame = Time.frameCount;
		if (kaposztaleves.s.settings.bacon)
		{
			foreach (LineRenderer line in lines)
			{
				line.gameObject.SetActive(false);
			}
			freelines.AddRange(lines);
			lines.Clear();
			foreach (TextMeshPro text in texts)
			{
				text.gameObject.SetActive(false);
			}
			freetexts.AddRange(texts);
			texts.Clear();
			destroyed = false;
			s.lineCount = lines.Count;
			s.freeLineCount = freelines.Count;
			s.textCount = texts.Count;
			s.freeTextCount = freetexts.Count;
		}
		else if (!destroyed)
		{
			// The null checks skip entries whose objects have already been destroyed.
			foreach (LineRenderer line in lines)
			{
				if (line != null && line.gameObject != null)
				{
					Destroy(line.gameObject);
				}
			}
			foreach (LineRenderer freeline in freelines)
			{
				if (freeline != null && freeline.gameObject != null)
				{
					Destroy(freeline.gameObject);
				}
			}
			foreach (TextMeshPro text in texts)
			{
				if (text != null && text.gameObject != null)
				{
					Destroy(text.gameObject);
				}
			}
			foreach (TextMeshPro freetext in freetexts)
			{
				if (freetext != null && freetext.gameObject != null)
				{
					Destroy(freetext.gameObject);
				}
			}
			lines.Clear();
			freelines.Clear();
			texts.Clear();
			freetexts.Clear();
			destroyed = true;
			s.lineCount = lines.Count;
			s.freeLineCount = freelines.Count;
			s.textCount = texts.Count;
			s.freeTextCount = freetexts.Count;
		}
	}

	public static void Line(Vector3d _p1, Vector3d _p2, Color _color, float _width)
	{
		// Converts the global Vector3d positions with mainscript.UnityPosFromGlobal, then draws in
		// Unity space.
		Line(mainscript.UnityPosFromGlobal(_p1), mainscript.UnityPosFromGlobal(_p2), _color, _width);
	}

	public static void Line(Vector3 _p1, Vector3 _p2, Color _color, float _width)
	{
		DeguRestart();
		LineRenderer lineRenderer;
		if (freelines.Count == 0)
		{
			lineRenderer = new GameObject().AddComponent<LineRenderer>();
			lineRenderer.gameObject.AddComponent<visszarako>().FStart(down: true, startful: false, singlething: true);
			lineRenderer.gameObject.name = "DeguLine";
			lineRenderer.transform.SetParent(s.parent);
		}
		else
		{
			// Takes the last free entry so that RemoveAt does not shift the list.
			lineRenderer = freelines[freelines.Count - 1];
			lineRenderer.gameObject.SetActive(true);
			freelines.RemoveAt(freelines.Count - 1);
		}
		lines.Add(lineRenderer);
		lineRenderer.transform.position = (_p1 + _p2) * 0.5f;
		// Assigned on every call, so a reused renderer also picks up the current s.material.
		lineRenderer.sharedMaterials = new Material[1] { s.material };
		lineRenderer.startWidth = _width;
		lineRenderer.endWidth = _width;
		lineRenderer.startColor = _color;
		lineRenderer.endColor = _color;
		lineRenderer.SetPositions(new Vector3[2] { _p1, _p2 });
		s.lineCount = lines.Count;
		s.freeLineCount = freelines.Count;
	}

	public static void Text(Vector3d _pos, string _text, Color _color, float _size)
	{
		Text(mainscript.UnityPosFromGlobal(_pos), _text, _color, _size);
	}

	public static void Text(Vector3 _pos, string _text, Color _color, float _size)
	{
		DeguRestart();
		TextMeshPro textMeshPro;
		if (freetexts.Count == 0)
		{
			// New labels are instantiated at _pos under the parent; reused labels are moved to
			// _pos explicitly in the other branch.
			textMeshPro = Instantiate(s.textPrefab, _pos, Quaternion.identity, s.parent).GetComponent<TextMeshPro>();
			textMeshPro.gameObject.AddComponent<visszarako>().FStart(down: true, startful: false, singlething: true);
		}
		else
		{
			textMeshPro = freetexts[freetexts.Count - 1];
			textMeshPro.transform.position = _pos;
			textMeshPro.gameObject.SetActive(true);
			freetexts.RemoveAt(freetexts.Count - 1);
		}
		texts.Add(textMeshPro);
		textMeshPro.text = _text;
		textMeshPro.color = _color;
		textMeshPro.fontSize = _size;
		s.textCount = texts.Count;
		s.freeTextCount = freetexts.Count;
	}

	private void Update()
	{
		DeguRestart();
	}
}
