using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

namespace Digger
{
/// <summary>
/// Snaps a ScrollRect to evenly spaced page points in normalised scroll space after drags or button
/// presses.
/// </summary>
public class ScrollRectSnap : MonoBehaviour {

	/*SnapSpeed determines how fast the scroll portion will move to its target*/
	[SerializeField]
	private float _snapSpeed = 10;

	/*threshold cutoff magnitude before it overrides drag magnitude, set to find nearest, default is 800*/
	[SerializeField]
	private float _inertiaCutoffMagnitude = 800;

	/*ScrollRect Object*/
	[SerializeField]
	private ScrollRect _scroll;

	/*Prev button, to go to previous page. Optional*/
	[SerializeField]
	private Button _prevBtn;

	/*Next button, to go to next page. Optional*/
	[SerializeField]
	private Button _nextBtn;

	/*How many items per scroll screen, only used if you want to snap item in group*/
	[SerializeField]
	private int _itemPerScreen = 1;

	/*Always looks at the screen width and divides it up into steps where the snap points should be*/
	private float _stepSize;

	/*scroll targets*/
	private float _targetH;
	private float _targetV;

	/*holder for points of where snaps should be*/
	private float[] _points;

	/*for contorlling snap*/
	private bool _lerpH;
	private bool _lerpV;

	private bool _resetOnce;

	private bool _dragInit = true;
	private int _dragStartNearest;

	/*the event trigger compoent on the scroll object*/
	private EventTrigger _evtTrigger;
	private UnityAction<int> _onScrollIdxChanged;

	public UnityAction<int> OnScrollIdxChanged
	{
		get {
			return _onScrollIdxChanged;
		}
		set {
			_onScrollIdxChanged = value;
		}
	}

	/// <summary>
	/// Needs an EventTrigger on the scroll object, otherwise AddEventListener fails.
	/// </summary>
	private void Start()
	{
		//set the scroll as inertia proof
		_scroll.inertia = true;

		//validate items in scroll and create scroll snap points
		_evtTrigger = _scroll.GetComponent<EventTrigger> ();
		ValidateChildren();

		//lister button calls:
		if(_prevBtn != null)
		{
			_prevBtn.onClick.AddListener( () => {
				ScrollByDelta(-1);
			});
		}
		if (_nextBtn != null) 
		{
			_nextBtn.onClick.AddListener( () => {
				ScrollByDelta(1);
			});
		}

		//add listener for user drag and user pointer up event 
		AddEventListener (EventTriggerType.Drag, OnDrag);
		AddEventListener (EventTriggerType.PointerUp, DragEnd);

		// Deferred: the position is forced to (0,1) on the next Update, after layout has run.
		Reset();
	}

	/*lerp controls for scroll snap*/
	private void Update()
	{
		if (_lerpH) {
			// Lerping the current value each frame eases out exponentially; Approximately ends it
			// once close enough.
			_scroll.horizontalNormalizedPosition = Mathf.Lerp (_scroll.horizontalNormalizedPosition, _targetH, _snapSpeed * Time.deltaTime);
			_lerpH = !Mathf.Approximately(_scroll.horizontalNormalizedPosition, _targetH);
		}
		if (_lerpV) {
			_scroll.verticalNormalizedPosition = Mathf.Lerp (_scroll.verticalNormalizedPosition, _targetV, _snapSpeed * Time.deltaTime);
			_lerpV = !Mathf.Approximately(_scroll.verticalNormalizedPosition, _targetV);
		}
		if (_resetOnce) {
			_resetOnce = false;
			// Runs after the lerps, so in that frame it overrides any snap position.
			_scroll.normalizedPosition = new Vector2 (0, 1);
		}
	}

	/// <summary>
	/// Snaps to the nearest page; a fast flick that stayed on the starting page moves one page in
	/// the flick direction.
	/// </summary>
	public void DragEnd(BaseEventData data)
	{
		// this is the snap, took our points array and just find nearest index number
		int nearest = FindNearest (_scroll.horizontal ? _scroll.horizontalNormalizedPosition : _scroll.verticalNormalizedPosition, _points);
		if (nearest == _dragStartNearest) {
			// Compared squared to avoid a square root; 800 means a speed over 800 units/s.
			if (_scroll.velocity.sqrMagnitude > _inertiaCutoffMagnitude * _inertiaCutoffMagnitude) {

				// Only velocity.x is read, so flick paging reacts to horizontal movement alone.
				if (_scroll.velocity.x < 0) {
					nearest = _dragStartNearest + 1;
				} else if (_scroll.velocity.x > 1) {
					nearest = _dragStartNearest - 1;
				}
				nearest = Mathf.Clamp (nearest, 0, _points.Length - 1);
			}
		}
		// Skipped when already at either end (0 or 1), leaving the elastic rubber-band in control.
		if (_scroll.horizontal && _scroll.horizontalNormalizedPosition > 0 && _scroll.horizontalNormalizedPosition < 1) {
			/*this pumps the value up to the rects so they lerp into position*/
			_targetH = _points [nearest];
			_lerpH = true;
			if (_onScrollIdxChanged != null) {
				_onScrollIdxChanged (nearest);
			}
		}
		if (_scroll.vertical && _scroll.verticalNormalizedPosition > 0 && _scroll.verticalNormalizedPosition < 1) {
			_targetV = _points [nearest];
			_lerpV = true;
			if (_onScrollIdxChanged != null) {
				_onScrollIdxChanged (nearest);
			}
		}
		_dragInit = true;
	}

	/*When dragging turn off lerp*/
	public void OnDrag(BaseEventData data)
	{
		// Records the page at drag start once per gesture; DragEnd sets the flag back.
		if (_dragInit) {
			_dragStartNearest = FindNearest (_scroll.horizontal ? _scroll.horizontalNormalizedPosition : _scroll.verticalNormalizedPosition, _points);
			_dragInit = false;
		}
		_lerpH = false;
		_lerpV = false;
	}

	/*This will make sure the scroll interactions will still work*/
	public void ValidateChildren()
	{
		int childCount = _scroll.content.childCount;
		// Grouped paging: with 5 children and 2 per screen, 3 steps of 1/3 give 4 points 0, 1/3,
		// 2/3, 1.
		if (_itemPerScreen > 1) {
			int childCount_fix = _scroll.content.childCount-_itemPerScreen;
			childCount = Mathf.Max (0, childCount_fix);
			if (childCount > 0) {
				_stepSize = 1.0f / childCount;
			}
			if (childCount_fix > 0) {
				childCount++;
			}
		} else {
			childCount = _scroll.content.childCount;
			// Single items: 4 children give step 1/3 and points 0, 1/3, 2/3, 1.
			if (childCount > 1) {
				_stepSize = 1.0f / (childCount-1);
			}
		}

		if(childCount > 0)
		{
			_points = new float[childCount];
			for (int i = 0; i < childCount; i++) {
				if (_scroll.horizontal) {
					_points [i] = i * _stepSize;
				} else {
					// Vertical points count down from 1 because vertical normalised position 1 is
					// the top.
					_points [i] = 1 - i * _stepSize;
				}
			}
		}
		else
		{
			// No points fall back to a single point at the start position, so indexing never hits
			// an empty array.
			_points = new float[]{_scroll.horizontal ? 0 : 1};
		}
	}

	/*fix pos only once*/
	public void Reset()
	{
		if (_onScrollIdxChanged != null){
			_onScrollIdxChanged (0);
		}
		this._resetOnce = true;
	}

	/*
	 * Snaps your scroll to a certain point inside the scroller.
	 * You need to call validate children once you done adding/removing children at the target scroll
	 */
	public void ScrollToWithAnimation(int idx)
	{
		int currNearest = _scroll.horizontal ? FindNearest(_scroll.horizontalNormalizedPosition, _points) : FindNearest(_scroll.verticalNormalizedPosition, _points);
		currNearest = Mathf.Clamp (currNearest, 0, _points.Length - 1);
		int delta = idx - currNearest;
		ScrollByDelta (delta);
	}

	/// <summary>
	/// Like ScrollToWithAnimation but jumps at once, and cancels any pending reset so it cannot
	/// undo the jump.
	/// </summary>
	public void ScrollTo(int idx)
	{
		int currNearest = _scroll.horizontal ? FindNearest(_scroll.horizontalNormalizedPosition, _points) : FindNearest(_scroll.verticalNormalizedPosition, _points);
		currNearest = Mathf.Clamp (currNearest, 0, _points.Length - 1);
		int delta = idx - currNearest;
		ScrollByDelta (delta);
		if (_scroll.horizontal) {
			_scroll.horizontalNormalizedPosition = _targetH;
		} else {
			_scroll.verticalNormalizedPosition = _targetV;
		}
		this._resetOnce = false;
	}

	/*find nearest step point from where we are*/
	private int FindNearest(float f, float[] array)
	{
		float distance = Mathf.Infinity;
		int output = 0;
		// Strict comparison keeps the lower index when two points are equally near.
		for (int index = 0; index < array.Length; index++) {
			if (Mathf.Abs (array [index] - f) < distance) {
				distance = Mathf.Abs (array [index] - f);
				output = index;
			}
		}
		return output;
	}

	/*common call for triggers*/
	void AddEventListener(EventTriggerType type, UnityAction<BaseEventData> action) {
		EventTrigger.Entry entry = new EventTrigger.Entry();
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener(action);
		entry.callback = trigger;
		entry.eventID = type;
		_evtTrigger.triggers.Add(entry);
	}

	/// <summary>
	/// Clamped to the first and last page, so large deltas stop at the ends.
	/// </summary>
	private void ScrollByDelta(int delta)
	{
		if (_scroll.horizontal) {
			int currNearest = FindNearest(_scroll.horizontalNormalizedPosition, _points);
			currNearest = Mathf.Clamp (currNearest + delta, 0, _points.Length - 1);
			_targetH = _points [currNearest];
			_lerpH = true;
			if (_onScrollIdxChanged != null){
				_onScrollIdxChanged (currNearest);
			}

		}
		if (_scroll.vertical) {
			int currNearest = FindNearest(_scroll.verticalNormalizedPosition, _points);
			currNearest = Mathf.Clamp (currNearest + delta, 0, _points.Length - 1);
			_targetV = _points [currNearest];
			_lerpV = true;
			if (_onScrollIdxChanged != null){
				_onScrollIdxChanged (currNearest);
			}
		}
	}
}
}
