/*
 * Horizontal carousel built on ScrollRect. Init gathers the content's direct children, and
 * InitRects lays them side by side, records the content position that centers each one, and then
 * raises the scroll-ended, selection and completion callbacks. FixedUpdate marks the child nearest
 * the center as selected and scales every child by its distance. Once dragging stops and velocity
 * falls below VelocityCap, it eases the content onto the selected child. SelectItem jumps straight
 * to a child, or waits for init to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Sniper.Menu.CustomUI {

	public class SnapScrollRect: ScrollRect {
		 public event Action OnSelectedItemChanged;
		 public event Action OnScrollBeganEvent;
		 public event Action OnScrollEndedEvent;
		 public event Action OnElementsRepositionedEvent;

		public float UpdateRate;
		public float ElementHeight;
		public bool AnimateWiggle;
		public string AnimatedObjectsTag;

		public float VelocityCap = 400.0f;
        public float ElementWidth = 1000;
        public int ElementsSpacing = 200;
		[Range(0.01f, 20)]
		public float SnapSpeed = 8.0f;
		[Range(0.01f, 10)]
		public float ScaleOffset = 2.0f;
		[Range(1, 20)]
		public float ScaleSpeed = 10.0f;
		[Range(0.1f, 2)]
		public float ScaleMin = 0.9f;
		[Range(0.1f, 2)]
		public float ScaleMax = 1.1f;

		public bool IsScrolling { get; private set; }
		public GameObject SelectedElement { get { return _children[_selectedElementID]; } }
		protected GameObject[] _children { get; private set; }
		protected List<GameObject> _animatedObjects { get; private set; }
		private Vector2[] _elementsPositions;
		private Vector2[] _elementsScales;
		private Vector2 _contentAnchoredPosition;
		private int _selectedElementID;
		private bool _inited;
		private bool _isScrollProcessed = false;
		private Action _onInitComplete;

		public override void OnBeginDrag(PointerEventData eventData) {
			base.OnBeginDrag(eventData);
			// Turns inertia back on for the drag, because FixedUpdate switches it off whenever it
			// snaps.
			IsScrolling = inertia = true;
			if ( OnScrollBeganEvent != null ) {
				OnScrollBeganEvent();
			}
		}

		public override void OnEndDrag(PointerEventData eventData) {
			base.OnEndDrag(eventData);
			IsScrolling = false;
			if ( OnScrollEndedEvent != null ) {
				OnScrollEndedEvent();
			}
		}

		public void Init(Action onComplete = null, bool reset = false) {
			_onInitComplete = onComplete;
			// Pauses FixedUpdate until InitRects finishes, so it never reads half-built arrays.
			_isScrollProcessed = false;
			if ( reset ) {
				_selectedElementID = 0;
			}
			
			StopAllCoroutines();
			if ( UpdateRate == 0 ) {
				UpdateRate = Time.fixedDeltaTime;
			}

			if ( ElementHeight == 0 ) {
				ElementHeight = content.sizeDelta.y;
			}

			var contentTransforms = new List<Transform>(content.GetComponentsInChildren<Transform>());
			// Removes ScrollRect's clamping. Past either end, FixedUpdate turns inertia off and
			// snaps back onto the nearest child.
			movementType = MovementType.Unrestricted;
			var childTransforms = new List<Transform>();

			for ( int i = 0; i < contentTransforms.Count; i++ ) {
				// Only direct children of content count, and children with
				// LayoutElement.ignoreLayout are left out.
				if ( contentTransforms[i].parent != content.transform ) {
					continue;
				}
                var layoutElement = contentTransforms[i].GetComponent<LayoutElement>();
                if ( layoutElement != null && layoutElement.ignoreLayout ) {
                    continue;
                }
				childTransforms.Add(contentTransforms[i]);
			}

			_children = new GameObject[childTransforms.Count];
			_elementsPositions = new Vector2[_children.Length];
			_elementsScales = new Vector2[_children.Length];
			
			StartCoroutine(InitRects(childTransforms, reset));
		}

		IEnumerator InitRects(List<Transform> childTransforms, bool reset) {
			// init content 
			content.anchorMax = content.anchorMin = content.pivot = new Vector2(0.5f, 0.5f);
			// The content width fits all children plus the gaps between them: 3 children of width
			// 1000 with spacing 200 give 3400.
			content.sizeDelta = new Vector2(ElementWidth * _children.Length + ElementsSpacing * (_children.Length - 1), content.sizeDelta.y);
            if ( _selectedElementID == 0 || reset ) {
                content.anchoredPosition = new Vector3(content.sizeDelta.x * 0.5f, 0);
            }

			yield return new WaitForEndOfFrame();

			// init items
			_animatedObjects = new List<GameObject>();
			for ( int i = 0; i < _children.Length; i++ ) {
				_children[i] = childTransforms[i].gameObject;
				var childRect = _children[i].GetComponent<RectTransform>();
				childRect.anchorMin = childRect.anchorMax = new Vector2(0, 0.5f);
				childRect.sizeDelta = new Vector2(ElementWidth, ElementHeight);
                childRect.anchoredPosition = new Vector3((ElementWidth * i) + ElementWidth * 0.5f + ElementsSpacing * i, 0);
				// The content pivot is centered, so this negated local position is the
				// anchoredPosition that centers child i. With the sizes above, the children sit at
				// local x -1200, 0 and 1200, which gives positions 1200, 0 and -1200.
				_elementsPositions[i] = -childTransforms[i].transform.localPosition;
				var innerTransforms = _children[i].GetComponentsInChildren<Transform>();
				foreach ( var t in innerTransforms ) {
					if ( t.tag == AnimatedObjectsTag ) {
						_animatedObjects.Add(t.gameObject);
					}
				}
			}
            if ( _selectedElementID != 0 && !reset ) { // the kept element's position is known once the items are placed
                // With three children, a kept selection of 5 is clamped to 2.
                _selectedElementID = Mathf.Min(_selectedElementID, _children.Length - 1);
                _contentAnchoredPosition.x = _elementsPositions[_selectedElementID].x;
                content.anchoredPosition = _contentAnchoredPosition;
            }
			
			_inited = true;
			if ( !_isScrollProcessed ) {
				_isScrollProcessed = true;
			}
			// callbacks & etc
			if ( OnScrollEndedEvent != null ) {
				OnScrollEndedEvent();
			}
			if ( OnSelectedItemChanged != null ) {
				OnSelectedItemChanged();
			}
			if ( _onInitComplete != null ) {
			   _onInitComplete(); 
			}
		}

		protected override void Awake() {
			base.Awake();
			Init();
		}
		
		protected override void OnEnable() {
			base.OnEnable();
			_isScrollProcessed = true;
		}
		
		protected override void OnDisable() {
			base.OnDisable();
			_isScrollProcessed = false;
		}

		public void SelectItem(int id) {
			// The id is not range-checked, so it must be below the child count when the jump runs.
			_selectedElementID = id;
            if ( !_inited ) {
				// Before init, the request is wrapped into the completion callback, and any
				// earlier callback is called after it.
				if ( _onInitComplete == null )
                    _onInitComplete = () => {
                        SelectItem(id);
                    };
                else {
                    var previousOnInitComplete = _onInitComplete;
                    _onInitComplete = () => {
                        SelectItem(id);
                        previousOnInitComplete();
                    };
                }
				return;
			}
            _contentAnchoredPosition.x = _elementsPositions[_selectedElementID].x; 
            content.anchoredPosition = _contentAnchoredPosition;
		}

		private void FixedUpdate() {
			if ( !_isScrollProcessed ) {
				return;
			}
			if ( !_inited || _elementsPositions.Length == 0 ) {
				return;
			}

			// When not dragging past the first child's position or the last one's, inertia is
			// switched off so that the snap below takes over.
			if ( (content.anchoredPosition.x >= _elementsPositions[0].x && !IsScrolling) 
			 || (content.anchoredPosition.x <= _elementsPositions[_elementsPositions.Length-1].x && !IsScrolling) ) {
				inertia = false;
			}

			var minDistance = float.MaxValue;
			for ( int i = 0; i < _children.Length; i++ ) {
				var distance = Mathf.Abs(content.anchoredPosition.x - _elementsPositions[i].x);
				if ( distance < minDistance ) {
					minDistance = distance;
					if ( _selectedElementID != i ) {
						_selectedElementID = i;
						if ( OnSelectedItemChanged != null ) {
							OnSelectedItemChanged();
						}
					}
				}
				var spacing = ElementsSpacing != 0 ? ElementsSpacing : 1;
				// t is ScaleOffset * spacing / distance, which Lerp clamps. With spacing 200 and
				// offset 2, a distance of 1200 gives t 0.33 and scale about 0.97. Any distance up
				// to 400, including 0 (where the division gives infinity), gives ScaleMax.
				var scale = Mathf.Lerp(ScaleMin, ScaleMax, 1 / (distance / spacing) * ScaleOffset);
				_elementsScales[i].x = scale;
				_elementsScales[i].y = scale;
				_children[i].transform.localScale = _elementsScales[i];
			}
			
			var speed = Mathf.Abs(velocity.x);
			if ( speed < VelocityCap && !IsScrolling ) {
				inertia = false;
				// SmoothStep with t = SnapSpeed * fixedDeltaTime (8 * 0.02 = 0.16) moves about 7
				// percent of the remaining gap per step. The field's y is never set, so content y
				// becomes 0.
				_contentAnchoredPosition.x = Mathf.SmoothStep(content.anchoredPosition.x,
				                                             _elementsPositions[_selectedElementID].x,
				                                             SnapSpeed * Time.fixedDeltaTime);

				content.anchoredPosition = _contentAnchoredPosition;
				if ( AnimateWiggle ) {
					var movement = _elementsPositions[_selectedElementID].x - content.anchoredPosition.x;
					// Within 50 units of the target, items straighten instead of tilting.
					if ( Mathf.Abs(movement) < 50.0f ) {
						movement = 0.0f;
					}
					WiggleItems(movement);
				}
			}
			else {
				if ( AnimateWiggle ) {
					WiggleItems(velocity.x);
				}
			}

			OnElemetsRepositioned(_selectedElementID);
		}

		void WiggleItems(float velocityX) {
			var angle = 0.0f;
			if ( velocityX > 0 ) {
				angle = 10.0f;
			}
			else if ( velocityX < 0 ) {
				angle = -10.0f;
			}
			foreach ( var item in _animatedObjects ) {
				var eulerAngles = item.transform.rotation.eulerAngles;
				// Maps z from 0..360 into -180..180, so 350 becomes -10 and eases toward the
				// target the short way.
				if ( eulerAngles.z > 180 ) {
					eulerAngles.z -= 360;
				}
				// Each call moves 10 percent of the way toward +10, -10 or 0 degrees, chosen by
				// the sign of the velocity.
				eulerAngles.z = Mathf.Lerp(eulerAngles.z, angle, 0.1f);
				item.transform.rotation = Quaternion.Euler(eulerAngles);
			}
		}

		/// <summary>
		/// Called at the end of every processed FixedUpdate.
		/// </summary>
		protected virtual void OnElemetsRepositioned(int selectedElementID) {
			if ( OnElementsRepositionedEvent != null ) {
				OnElementsRepositionedEvent();
			}
		}
	}

}
