using UnityEngine;

/// <summary>
/// A light that runs once along a connection's curve, from its source to its target, then tells its listener and goes away.
/// </summary>
public class SplineRunner : MonoBehaviour
{
	public interface RunnerDone
	{
		void RunnerDone();
	}

	// Seconds a run takes at time scale 1
	public float duration = 1f;

	private CurvySpline _spline;
	private float _timeScale;
	private float _tf;
	private RunnerDone _listener;

	public void Run(CurvySpline spline, float timeScale, Color color, RunnerDone listener)
	{
		_spline = spline;
		_timeScale = timeScale;
		_listener = listener;
		_tf = 0f;
		GetComponent<Renderer>().material.color = color;
		transform.position = spline.Interpolate(0f);
	}

	void Update()
	{
		if (_spline == null)
		{
			return;
		}

		// Progress grows by deltaTime * timeScale / duration and is clamped at 1. With duration 1
		// and time scale 2, a run takes half a second.
		_tf = Mathf.Min(_tf + Time.deltaTime * _timeScale / duration, 1f);
		transform.position = _spline.Interpolate(_tf);
		if (_tf >= 1f)
		{
			// Cleared first, so Update does nothing more before the object is destroyed.
			_spline = null;
			if (_listener != null)
			{
				_listener.RunnerDone();
			}
			Destroy(gameObject);
		}
	}
}
