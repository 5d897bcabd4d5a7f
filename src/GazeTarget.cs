/*
 * An Interactable that, while gazed at, shows a tooltip which follows the gaze point and faces the
 * camera. It fires begin and end gaze events, enlarges the tooltip on press and removes it when
 * the gaze leaves.
 */
using UnityEngine;
using UnityEngine.Events;

public class GazeTarget : Eltalix.Interactable
{
	#region Fields

	[Header("Tooltip")]
	[SerializeField, TextArea] string _tooltipContent;

	[SerializeField]
	Transform _tooltipAnchorPoint;

	[SerializeField]
	GazeContextUI _contextUIPrefab;

	[SerializeField]
	UnityEvent _onBeginGaze;
	[SerializeField]
	UnityEvent _onEndGaze;

	GazeContextUI _tooltipUI;
	bool _hovered = false;

	public string Text
	{
		get
		{
			return _tooltipContent;
		}
	}

	#endregion

	public Vector3 GetTooltipAnchorPosition()
	{
		return _tooltipAnchorPoint ? _tooltipAnchorPoint.position : transform.position;
	}

	public override void Hover(Vector3 interactionPosition)
	{
		// Only the first Hover after an EndHover fires the begin event and spawns the tooltip,
		// half a unit below the anchor.
		if (!_hovered)
		{
			_hovered = true;
			_onBeginGaze.Invoke();

			if (_contextUIPrefab)
			{
				Vector3 spawnPosition = GetTooltipAnchorPosition() - Vector3.up * 0.5f;
				Quaternion spawnRotation = GetTargetTooltipRotation();
				_tooltipUI = Instantiate(_contextUIPrefab, spawnPosition, spawnRotation);
				_tooltipUI.SetText(Text);
			}
		}

		if (_tooltipUI)
		{
			// The target sits 10% of the way from the anchor to the gaze point. The tooltip then
			// eases toward it by deltaTime times 12 each frame, which is about 0.2 at 60 fps.
			Vector3 tipTargetPosition = Vector3.Lerp(GetTooltipAnchorPosition(), interactionPosition, 0.1f);
			_tooltipUI.transform.position = Vector3.Lerp(_tooltipUI.transform.position, tipTargetPosition, Time.deltaTime * 12.0f);
			_tooltipUI.transform.rotation = GetTargetTooltipRotation();
		}
	}

	public override void EndHover()
	{
		base.EndHover();

		if (_tooltipUI)
		{
			_tooltipUI.Dismiss();
			_tooltipUI = null;
		}

		ReleasePress();

		_hovered = false;
		_onEndGaze.Invoke();
	}

	public override void PressDown()
	{
		// The press scale shows only when the inspector event has persistent listeners.
		if (_tooltipUI && onInteract.GetPersistentEventCount() > 0)
		{
			_tooltipUI.transform.localScale = Vector3.one * 1.1f;
		}
	}

	public override void PressUp()
	{
		ReleasePress();
		Activate();
	}

	private void ReleasePress()
	{
		if (_tooltipUI)
		{
			_tooltipUI.transform.localScale = Vector3.one * 1.0f;
		}
	}

	public void GetPoint()
	{
		_tooltipAnchorPoint = transform.Find("GazePoint");
	}

	Quaternion GetTargetTooltipRotation()
	{
		// Before the tooltip exists, this faces back along the camera's view. Afterwards it faces
		// the camera, with the vertical part removed so the tooltip stays upright.
		Vector3 tipTarget = -Camera.main.transform.forward;

		if (_tooltipUI)
		{
			tipTarget = Camera.main.transform.position - _tooltipUI.transform.position;
		}

		tipTarget.y = 0.0f;

		return Quaternion.LookRotation(tipTarget);
	}
}
