/*
 * Drives a tilted overhead camera: it places the camera so a given world point lies on its view
 * line, glides it there with SmoothDamp, pans it with one-finger drags, zooms it on EasyTouch
 * pinches, and clamps it to a height range and a map rectangle. Start puts the default mouse and
 * touch handlers into public delegate fields and registers the pinch listener, which OnDestroy
 * removes. Each frame, Update either advances a pending glide or, in the World, UnitSelected or
 * InCity game states, turns touch phases into tap, double tap, long press or drag before applying
 * CapCamera. After either branch, the fog-of-war and unit cameras are moved to this camera's
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using DalreLor.Shared.Hex;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Camera
{
    public class CameraHelper : MonoBehaviour
    {
        public int scrollMultiplier = 5;
        /// <summary>
        /// Height range that CapCamera enforces on transform.position.y.
        /// </summary>
        public int minimumHeight = 15;
        public int maximumHeight = 100;
        /// <summary>
        /// Ground point under the finger when the touch began. Drags pan the camera by the offset
        /// from this point.
        /// </summary>
        private Vector3 world_startpoint = Vector3.zero;
        private Vector3 newPos = Vector3.zero;
        private Vector3 world_delta = Vector3.zero;

        /// <summary>
        /// SmoothDamp carries this velocity from one frame to the next. Update also reads it to
        /// decide when a glide has settled.
        /// </summary>
        private Vector3 _velocity = Vector3.zero;
        private bool _isMoving = false;
        /// <summary>
        /// _destination, _time (the glide start time) and _speed (the smooth time) are set together
        /// by the Slowly methods and read by Update while _isMoving is true.
        /// </summary>
        private Vector3 _destination = Vector3.zero;
        private float _time;
        private float _speed;

        /// <summary>
        /// World units moved per pinch event on both Y and Z. With 4, zooming in lowers the camera
        /// by 4 and moves it 4 along +Z.
        /// </summary>
        public int pinchSpeed = 4;
        public float MINSCALE = 2;
        public float MAXSCALE = 5;
        public float minPinchSpeed = 5.0f;
        public float varianceInDistances = 5.0f;
        private Vector2 prevDist = new Vector2(0, 0);
        private Vector2 curDist = new Vector2(0, 0);
        /// <summary>
        /// Map rectangle on X/Z used by CapCamera. All four default to zero, so with the defaults
        /// CapCamera holds x and z at 0 until other code assigns them.
        /// </summary>
        public float maxX = 0;
        public float maxZ = 0;
        public float minX = 0;
        public float minZ = 0;

        /// <summary>
        /// Starts a glide that keeps the current height and ends with obj on the camera's view
        /// line. With a pitch of x, the angle from vertical is 90 - x, and the view line reaches
        /// tan(angle) * height horizontally. The camera sits that far back along -Z, which matches
        /// a camera facing +Z. Example: pitch 60 at height 20 gives tan(30°)*20 ≈ 11.5, so a target
        /// at z=50 puts the camera at z≈38.5. Update performs the movement.
        /// </summary>
        public void MovePositionToGameObjectSlowly(GameObject obj, float speed)
        {
            Vector3 place = obj.transform.position;
            float angelH = 90 - transform.rotation.eulerAngles.x;
            float high = transform.position.y;
            float x = place.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = place.z - linyu;

            _time = Time.time;
            _destination = new Vector3(x, high, z);
            _speed = speed;
            _isMoving = true;
        }

        /// <summary>
        /// Same placement as the slow version, but the camera jumps at once. Clearing _isMoving
        /// first stops a running glide from pulling the camera back toward its old destination.
        /// </summary>
        public void MovePositionToGameObject(GameObject obj)
        {
            _isMoving = false;

            Vector3 place = obj.transform.position;
            float angelH = 90 - transform.rotation.eulerAngles.x;
            float high = transform.position.y;
            float x = place.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = place.z - linyu;

            Vector3 target = new Vector3(x, high, z);
            transform.position = target;
        }

        /// <summary>
        /// Applies the same offset to the given camera, using that camera's own pitch and height.
        /// It leaves _isMoving untouched.
        /// </summary>
        public void MoveToPosition(UnityEngine.Camera camera, Vector3 position)
        {
            float angelH = 90 - camera.transform.rotation.eulerAngles.x;
            float high = camera.transform.position.y;
            float x = position.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = position.z - linyu;

            Vector3 target = new Vector3(x, high, z);
            camera.transform.position = target;
        }

        /// <summary>
        /// Same placement for any object, based on that object's own rotation and height.
        /// </summary>
        public void MoveToPosition(GameObject obj, Vector3 position)
        {
            float angelH = 90 - obj.transform.rotation.eulerAngles.x;
            float high = obj.transform.position.y;
            float x = position.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = position.z - linyu;

            Vector3 target = new Vector3(x, high, z);
            obj.transform.position = target;
        }

        /// <summary>
        /// Instant move of this camera that also cancels any glide.
        /// </summary>
        public void MoveToPosition(Vector3 position)
        {
            _isMoving = false;

            float angelH = 90 - transform.rotation.eulerAngles.x;
            float high = transform.position.y;
            float x = position.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = position.z - linyu;

            Vector3 target = new Vector3(x, high, z);
            transform.position = target;
        }

        /// <summary>
        /// Glide version of MoveToPosition(Vector3). speed serves as the SmoothDamp smooth time in
        /// seconds and also as the minimum glide duration that Update checks.
        /// </summary>
        public void MoveToPositionSlowly(Vector3 position, float speed)
        {
            float angelH = 90 - transform.rotation.eulerAngles.x;
            float high = transform.position.y;
            float x = position.x;
            float linyu = Mathf.Tan(angelH * Mathf.Deg2Rad) * high;
            float z = position.z - linyu;

            _time = Time.time;
            _destination = new Vector3(x, high, z);
            _speed = speed;
            _isMoving = true;
        }

        /// <summary>
        /// Time of the last touch start, long press or re-arm. The long-press test measures 0.5 s
        /// from it.
        /// </summary>
        private float _lastClickTime = 0.0f;

        float touchDelta;
        float speedTouch0;
        float speedTouch1;

        /// <summary>
        /// Set once a long press fires, so a finger held still does not re-arm _newTouch and fire
        /// again. Cleared by a drag or when the touch ends.
        /// </summary>
        bool _longPressed = false;
        /// <summary>
        /// True from a touch start until a handler, a drag, a long press or a glide consumes it.
        /// Only while it is set can a still finger count as a long press.
        /// </summary>
        public bool _newTouch = false;
        // Use this for initialization
        void Start()
        {
            // The delegate fields are public, so other code can replace these default handlers
            // after Start.
            _lastClickTime = Time.time;
            MouseLeftDown = MouseLeftDownAction;
            MouseDoubleClick = MouseDoubleClickAction;
            MouseRightDown = MouseRightDownAction;

            TouchDown = TouchDownAction;
            TouchDouble = TouchDoubleAction;
            TouchLongPressed = TouchLongPressedAction;
            // Tooltips and UI raycasts use this cached reference, while clicks, pinches and the
            // move/embark checks go through HexWorld.instance.
            _hexWorld = GameObject.FindObjectOfType<HexWorld>();
            instance = this;

            InitEasyTouch();
        }

        public void InitEasyTouch()
        {
            // EasyTouch.On_Pinch is a static event. It needs the matching ReleaseEasyTouch, which
            // OnDestroy calls, to stop calling into this component.
            EasyTouch.On_Pinch += EasyTouch_On_Pinch;
        }

        public void ReleaseEasyTouch()
        {
            EasyTouch.On_Pinch -= EasyTouch_On_Pinch;
        }

        void OnDestroy()
        {
            ReleaseEasyTouch();
        }

        /// <summary>
        /// Each pinch event moves the camera by a fixed step, whatever the pinch size. A negative
        /// deltaPinch raises it by pinchSpeed and pulls it back on Z, a positive one does the
        /// reverse, and zero does nothing. After a step, HexWorld recomputes the camera limits. The
        /// handler is not gated by _isMoving or the game state.
        /// </summary>
        void EasyTouch_On_Pinch(Gesture gesture)
        {
            touchDelta = gesture.deltaPinch;
            if (touchDelta < 0)           // Zoom out
            {
                Vector3 v = new Vector3(0, 1 * pinchSpeed, -1 * pinchSpeed);
                transform.Translate(v, Space.World);
                HexWorld.instance.UpdateCameraMinMax();
            }
            else if (touchDelta > 0)    // Zoom in
            {
                Vector3 v = new Vector3(0, -1 * pinchSpeed, 1 * pinchSpeed);
                transform.Translate(v, Space.World);
                HexWorld.instance.UpdateCameraMinMax();
            }
        }

        /// <summary>
        /// Result of the last touch handler. When true, the next Moved frame skips panning and
        /// falls into the reset branch, which clears it.
        /// </summary>
        bool clicked = false;

        /// <summary>
        /// Handlers return true when they consumed the input, for example a UI hit or a handled map
        /// click.
        /// </summary>
        public delegate bool MouseActionDelegate();
        public MouseActionDelegate MouseLeftDown, MouseLeftUp, MouseRightDown, MouseRightUp, MouseDoubleClick;

        public delegate bool TouchActionDelegate(Touch touch);
        public TouchActionDelegate TouchDown, TouchUp, TouchDouble, TouchLongPressed;

        /// <summary>
        /// Update copies this camera's position to both objects every frame, so they need to be
        /// assigned.
        /// </summary>
        public GameObject fogOfWarCamera;
        public GameObject unitCamera;
        void Update()
        {
            if (_isMoving)
            {
                transform.position = Vector3.SmoothDamp(transform.position, _destination, ref _velocity, _speed);

                // A glide ends only when at least _speed seconds have passed and every velocity
                // component is within ±0.2. Example: with speed 0.5, a glide started at t=10
                // cannot stop before t=10.5.
                if (Time.time - _time >= _speed && _velocity.x < 0.2f && _velocity.x > -0.2f && _velocity.y < 0.2f && _velocity.y > -0.2f && _velocity.z < 0.2f && _velocity.z > -0.2f)
                {
                    _isMoving = false;
                }

                // Clearing this during a glide stops a finger held through the glide from counting
                // as a long press. Touch input and CapCamera are skipped until the glide ends.
                _newTouch = false;
            }
            else
            {
                {
                    if (Global.gameState == Global.GameStateEnum.World ||
                        Global.gameState == Global.GameStateEnum.UnitSelected ||
                        Global.gameState == Global.GameStateEnum.InCity
                        )
                    {
                        if (Input.touchCount == 1)
                        {
                            Touch touch = Input.GetTouch(0);
                            // A tapCount of 3 or more dispatches nothing, and clicked keeps its
                            // previous value.
                            if (touch.phase == TouchPhase.Began)
                            {
                                _hexWorld.HideTooltipHelper();
                                _newTouch = true;
                                world_startpoint = GetWorldPoint(touch.position);
                                if (touch.tapCount == 1)
                                {
                                    if (TouchDown != null)
                                    {
                                        clicked = TouchDown(touch);
                                    }
                                }
                                else if (touch.tapCount == 2)
                                {
                                    if (TouchDouble != null)
                                    {
                                        clicked = TouchDouble(touch);
                                    }
                                }

                                if (clicked)
                                {
                                    _newTouch = false;
                                }
                                // Restarts the long-press timer from the moment the touch begins.
                                _lastClickTime = Time.time;
                            }
                            else if (touch.phase == TouchPhase.Stationary)
                            {
                                // Long press: _newTouch is still set and the finger has been still
                                // for more than 0.5 s since the touch started or was re-armed.
                                if (_newTouch && (Time.time - _lastClickTime) > 0.50f)
                                {
                                    _newTouch = false;
                                    _lastClickTime = Time.time;
                                    _longPressed = true;

                                    if (TouchLongPressed != null)
                                    {
                                        clicked = TouchLongPressed(touch);
                                    }
                                }
                                else if (!_newTouch && !_longPressed)
                                {
                                    _newTouch = true;
                                    _lastClickTime = Time.time;
                                }
                            }
                            else if (touch.phase == TouchPhase.Moved && !clicked)
                            {
                                // Panning is ignored while the finger is over UI.
                                if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                                {
                                    _newTouch = false;
                                    _longPressed = false;
                                    // Keeps the ground point first touched under the finger by
                                    // moving the camera opposite to the ground offset, at the same
                                    // height. Example: start hit at x=10 and current hit at x=12
                                    // moves the camera 2 toward -x. world_startpoint is not
                                    // updated, because after the move the same screen point again
                                    // hits near it.
                                    world_delta = GetWorldPoint(touch.position) - world_startpoint;
                                    newPos.x = transform.position.x - world_delta.x;
                                    {
                                        newPos.y = transform.position.y;
                                    }
                                    newPos.z = transform.position.z - world_delta.z;
                                    transform.position = newPos;
                                }
                            }
                            else
                            {
                                // Reached on Ended or Canceled, or on a Moved frame after a
                                // consumed touch. It resets all touch state.
                                clicked = false;
                                _newTouch = false;
                                _longPressed = false;
                            }
                        }
                        else if (Input.touchCount == 2)
                        {
                            if (Input.GetTouch(0).phase == TouchPhase.Moved)
                            {
                                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                                {
                                }
                            }
                        }
                    }
                }

                // Clamping runs only outside glides, after touch input has moved the camera.
                if (capEnabled)
                {
                    CapCamera();
                }
            }

            fogOfWarCamera.transform.position = transform.position;
            unitCamera.transform.position = transform.position;
        }

        public static CameraHelper instance;

        /// <summary>
        /// Scales the touch movement to this frame's length: deltaPosition * (frame delta / touch
        /// delta). A touch delta of zero gives NaN or infinity, and the factor falls back to 1.
        /// Example: frame 0.016 s, touch 0.032 s and deltaPosition (10,0) give (5,0).
        /// </summary>
        public Vector2 FixTouchDelta(Touch aT)
        {
            float f = Time.deltaTime / aT.deltaTime;
            if (float.IsNaN(f) || float.IsInfinity(f))
            {
                f = 1f;
            }
            return aT.deltaPosition * f;
        }

        /// <summary>
        /// Casts from Camera.main, not necessarily from this object. When nothing is hit, hit keeps
        /// its default value and the point returned is (0,0,0).
        /// </summary>
        public Vector3 GetWorldPoint(Vector3 screenPoint)
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(screenPoint);
            RaycastHit hit;
            Physics.Raycast(ray, out hit);
            return hit.point;
        }

        public void TranslateTargetPosition(Vector3 moveBy)
        {
            transform.Translate(moveBy, Space.World);
        }

        //Keep the camera within the height limits and the map bounds:
        private void CapCamera()
        {
            // Each axis is clamped on its own, and an axis inside its range keeps its current
            // value. Example: y=120 with a maximum of 100 and x, z inside their ranges gives (x,
            // 100, z).
            float? capX = null;
            float? capZ = null;
            float? capY = null;

            if (transform.position.y < minimumHeight)
            {
                capY = minimumHeight;
            }
            else if (transform.position.y > maximumHeight)
            {
                capY = maximumHeight;
            }

            if (transform.position.x < minX)
            {
                capX = minX;
            }
            else if (transform.position.x > maxX)
            {
                capX = maxX;
            }

            if (transform.position.z < minZ)
            {
                capZ = minZ;
            }
            else if (transform.position.z > maxZ)
            {
                capZ = maxZ;
            }

            // Nothing is written when every axis is already inside its range.
            if (!capX.HasValue && !capY.HasValue && !capZ.HasValue)
                return;

            if (!capX.HasValue)
                capX = transform.position.x;

            if (!capY.HasValue)
                capY = transform.position.y;

            if (!capZ.HasValue)
                capZ = transform.position.z;

            transform.position = new Vector3(capX.Value, capY.Value, capZ.Value);
        }

        public bool capEnabled = true;

        /// <summary>
        /// Over UI, the click is consumed without action, unless HexWorld is in move or embark
        /// mode, in which case it passes through to the map. Otherwise the ground hit's X/Z go to
        /// ClickAt, and its result is returned. No hit returns false.
        /// </summary>
        public bool MouseLeftDownAction()
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = (Vector2)Input.mousePosition;
            if (!HexWorld.instance.bMoveStart
                && !HexWorld.instance.bEmbarkStart
                && EventSystem.current.IsPointerOverGameObject())
            {

                return true;
            }
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return HexWorld.instance.ClickAt(hit.point.x, hit.point.z);
            }

            {
                return false;
            }
        }

        /// <summary>
        /// Over UI, the click is consumed. Otherwise it shows a hex tooltip at the mouse screen
        /// position and returns false, leaving the input unconsumed.
        /// </summary>
        public bool MouseDoubleClickAction()
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = Input.mousePosition;
            if (EventSystem.current.IsPointerOverGameObject())
            {

                return true;
            }
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                HexWorld.instance.ShowHexTooltip(ped.position.x, ped.position.y, hit);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when HexWorld's UI raycast finds at least one UI element, and false
        /// otherwise.
        /// </summary>
        public bool MouseRightDownAction()
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            List<RaycastResult> results = new List<RaycastResult>();
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = Input.mousePosition;
            _hexWorld.RayCastAllUI(ped, results);
            if (results.Count > 0)
            {
                return true;
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {

            }
            return false;
        }

        /// <summary>
        /// Touch counterpart of MouseLeftDownAction. The UI test uses this finger's id.
        /// </summary>
        public bool TouchDownAction(Touch touch)
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = touch.position;
            if (!HexWorld.instance.bMoveStart 
                && !HexWorld.instance.bEmbarkStart
                && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            { 
                return true; 
            }
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return HexWorld.instance.ClickAt(hit.point.x, hit.point.z);

            }

            {
                return false;
            }
        }

        /// <summary>
        /// Touch counterpart of MouseDoubleClickAction. It shows the tooltip at the touch position.
        /// </summary>
        public bool TouchDoubleAction(Touch touch)
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = touch.position;
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                _hexWorld.ShowHexTooltip(ped.position.x, ped.position.y, hit);
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the finger is over UI, and false otherwise.
        /// </summary>
        public bool TouchLongPressedAction(Touch touch)
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = touch.position;
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {

            }

            return false;
        }

        private HexWorld _hexWorld;
    }
}
