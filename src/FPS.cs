/*
 * Counts Update calls, and once per unscaled real-time second the coroutine copies that count into
 * the label and resets it to zero; OnGUI draws the label in white at the top-left of the screen.
 */
using System.Collections;
using UnityEngine;

public class FPS : MonoBehaviour
{
	private GUIStyle _style;

	private Rect _rect;

	private int _w;

	private int _h;

	private int _frames;

	private float _nextCheckTime;

	private string _label;

	private void Start()
	{
		Object.Destroy(this);
		_w = Screen.width;
		_h = Screen.height;
		_rect = new Rect(0f, 0f, _w, _h * 2 / 100);
		_style = new GUIStyle();
		_style.alignment = TextAnchor.UpperLeft;
		// Font size is 10% of screen height in pixels, so a 1080-pixel-high screen gives 108.
		_style.fontSize = _h * 10 / 100;
		_style.normal.textColor = Color.white;
		StartCoroutine(FPSCheck());
	}

	private IEnumerator FPSCheck()
	{
		while (true)
		{
			yield return new WaitForSecondsRealtime(1f);
			_label = _frames.ToString();
			_frames = 0;
		}
	}

	private void Update()
	{
		_frames++;
	}

	private void OnGUI()
	{
		GUI.Label(_rect, _label, _style);
	}
}
