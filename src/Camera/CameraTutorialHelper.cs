/*
 * Drives the camera and a scripted tutorial. Each frame, Update first advances the tutorial
 * through CheckTutorial. It then either glides the camera toward a stored destination or handles
 * one-finger touch input (tap, double tap, long press and drag panning). After that it clamps the
 * camera to map bounds and copies its position to the fog-of-war and unit cameras. The tutorial is
 * an ordered list of steps indexed by currentTutorialId: RunTutorialStep shows a step's hint, and
 * CheckTutorial polls game and UI state to move forward, back or jump. EndTutorial gives control
 * back to the CameraHelper component on the same object and disables this one.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalreLor.Shared.Camera
{
    /// <summary>
    /// Holds the state for all three jobs at once. The glide fields (_isMoving, _destination,
    /// _speed) are written by the tutorial step code and read by Update, which also keeps touch
    /// input paused while a glide runs.
    /// </summary>
    public class CameraTutorialHelper : MonoBehaviour 
    {
        #region move camera

        /// <summary>
        /// SmoothDamp's running velocity. It is passed by ref every glide frame, and the stop test
        /// in Update reads it.
        /// </summary>
        private Vector3 _velocity = Vector3.zero;
        private bool _isMoving = false;
        private Vector3 _destination;
        /// <summary>
        /// Time.time when the current glide began. A glide can't end before _speed seconds have
        /// passed since then.
        /// </summary>
        private float _time;
        /// <summary>
        /// Smoothing time for SmoothDamp, and also the minimum length of the glide in seconds.
        /// </summary>
        private float _speed;

        /// <summary>
        /// Sets up a glide toward the point that puts obj in front of the camera. It keeps the
        /// current height and pitch, and Update carries out the move. Nothing moves until later
        /// frames, so code that needs the camera in place must wait while _isMoving is true.
        /// </summary>
        public void MovePositionToGameObjectSlowly(GameObject obj, float speed)
        {
            Vector3 position = obj.transform.position;

            // angle from y (vertical axis)
            float angle = 90f - this.transform.rotation.eulerAngles.x;

            float newY = this.transform.position.y;
            float newX = position.x;
                       
            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            // The camera sits behind the target along z, so its view line reaches the ground at
            // the target. With pitch 60° the angle is 30°, tan 30° ≈ 0.577; at height 50 the
            // offset is ≈ 28.9, so a target at z = 100 gives a camera z of ≈ 71.1.
            float newZ = position.z - ZDeltaTan;
            _time = Time.time;
            _destination = new Vector3(newX, newY, newZ);
            _speed = speed;
            _isMoving = true;
        }

        /// <summary>
        /// Jumps at once to the same framing as MovePositionToGameObjectSlowly. It cancels any
        /// glide first, because Update would otherwise keep pulling the camera back toward the old
        /// destination.
        /// </summary>
        public void MovePositionToGameObject(GameObject obj)
        {
            _isMoving = false;

            Vector3 position = obj.transform.position;

            // angle from y (vertical axis)
            float angle = 90f - this.transform.rotation.eulerAngles.x;

            float newY = this.transform.position.y;
            float newX = position.x;

            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            float newZ = position.z - ZDeltaTan;
            
            Vector3 newPosition = new Vector3(newX, newY, newZ);
            this.transform.position = newPosition;
        }

        /// <summary>
        /// Frames a position for some other camera, using that camera's own pitch and height. It
        /// leaves _isMoving untouched, so a glide of this object goes on.
        /// </summary>
        public void MoveToPosition(UnityEngine.Camera camera, Vector3 position)
        {

            // angle from y (vertical axis)
            float angle = 90f - camera.transform.rotation.eulerAngles.x;

            float newY = camera.transform.position.y;
            float newX = position.x;

            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            float newZ = position.z - ZDeltaTan;

            Vector3 newPosition = new Vector3(newX, newY, newZ);
            camera.transform.position = newPosition;
        }

        /// <summary>
        /// Same framing as the Camera overload, but on any GameObject's transform, using that
        /// object's rotation and height.
        /// </summary>
        public void MoveToPosition(GameObject obj, Vector3 position)
        {

            // angle from y (vertical axis)
            float angle = 90f - obj.transform.rotation.eulerAngles.x;

            float newY = obj.transform.position.y;
            float newX = position.x;

            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            float newZ = position.z - ZDeltaTan;

            Vector3 newPosition = new Vector3(newX, newY, newZ);
            obj.transform.position = newPosition;
        }

        /// <summary>
        /// Instant framing of a world position by this object. The glide is cancelled first for the
        /// same reason as in MovePositionToGameObject.
        /// </summary>
        public void MoveToPosition(Vector3 position)
        {
            _isMoving = false;
            // angle from y (vertical axis)
            float angle = 90f - this.transform.rotation.eulerAngles.x;

            float newY = this.transform.position.y;
            float newX = position.x;

            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            float newZ = position.z - ZDeltaTan;

            Vector3 newPosition = new Vector3(newX, newY, newZ);
            this.transform.position = newPosition;
        }

        /// <summary>
        /// Glide counterpart of MoveToPosition(Vector3). The destination math is the same, and
        /// Update finishes the move.
        /// </summary>
        public void MoveToPositionSlowly(Vector3 position, float speed)
        {
            // angle from y (vertical axis)
            float angle = 90f - this.transform.rotation.eulerAngles.x;

            float newY = this.transform.position.y;
            float newX = position.x;

            // tan(angle / 180 * pi) * distance 
            // distance is y
            float ZDeltaTan = Mathf.Tan(angle * Mathf.Deg2Rad) * newY;
            float newZ = position.z - ZDeltaTan;

            _time = Time.time;
            _destination = new Vector3(newX, newY, newZ);
            _speed = speed;
            _isMoving = true;
        }
        #endregion

        #region move and zoom camera

        [HeaderAttribute("Orthographic Zoom Speed")]
        [RangeAttribute(0.1f, 2f)]
        public int scrollMultiplier = 5;

        /// <summary>
        /// Lower height limit that CapCamera enforces on y.
        /// </summary>
        [HeaderAttribute("Z Axis Zoom Minimum Heigth")]
        [RangeAttribute(10f, 100f)]
        public int minimumHeight = 15;

        /// <summary>
        /// Upper height limit that CapCamera enforces on y.
        /// </summary>
        [HeaderAttribute("Z Axis Zoom Maximum Heigth")]
        [RangeAttribute(20f, 200f)]
        public int maximumHeight = 100;
        /// <summary>
        /// Horizontal limits that CapCamera applies. x is held to [minX, maxX] and z to at most
        /// maxZ, while the lower z limit comes from the current height instead.
        /// </summary>
        public float maxX = 0;
        public float maxZ = 0;

        public float minX = 0;
        public float minZ = 0;
        /// <summary>
        /// Time of the last touch Began or long press. It is the base for the 0.5 second long-press
        /// timer.
        /// </summary>
        private float _lastClickTime = 0;

        /// <summary>
        /// Set only when a touch begins, and not updated while dragging. Because each drag frame
        /// shifts the camera by the whole offset from this point, the ground under the finger stays
        /// pinned to it.
        /// </summary>
        private Vector3 world_startpoint = Vector3.zero; //Private Variable that Tracks World Space Convert of Mouse Start Position
        private float touchDelta = 0f;
        private float speedTouch0 = 0f;
        private float speedTouch1 = 0f;

        /// <summary>
        /// Set once a long press has fired. It stops Stationary frames from arming another long
        /// press until the finger lifts or moves.
        /// </summary>
        private bool _longPressed = false;

        /// <summary>
        /// True while the current touch can still become a long press. A consumed tap, a drag, a
        /// long press or a running glide clears it.
        /// </summary>
        public bool _newTouch = false;

        private Vector3 newPos = Vector3.zero;
        private Vector3 world_delta = Vector3.zero; // Private Variable that Tracks World Space Convert of Mouse Delta - Vector 3

        /// <summary>
        /// Input handlers return true when they consumed the input (UI hit or game click). Update
        /// stores the touch result in clicked to suppress dragging.
        /// </summary>
        public delegate bool MouseActionDelegate();
        public delegate bool TouchActionDelegate(Touch touch);

        public MouseActionDelegate MouseLeftDown;
        public MouseActionDelegate MouseLeftUp;
        public MouseActionDelegate MouseRightDown;
        public MouseActionDelegate MouseRightUp;
        public MouseActionDelegate MouseDoubleClick;
        public TouchActionDelegate TouchDown;
        public TouchActionDelegate TouchUp;
        public TouchActionDelegate TouchDouble;
        public TouchActionDelegate TouchLongPressed;
        /// <summary>
        /// Result of the last touch handler. While it is true, Moved phases are ignored so a
        /// consumed tap doesn't pan the map. Only a phase other than Began, Stationary or Moved
        /// clears it.
        /// </summary>
        private bool clicked = false;

        public int				pinchSpeed		= 4;
		public float			MINSCALE			= 2.0f;
		public float			MAXSCALE			= 5.0f;
		public float			minPinchSpeed		= 5F;
		public float			varianceInDistances	= 5F;
		private Vector2			prevDist			= new Vector2(0,0);
		private Vector2			curDist				= new Vector2(0,0);
        /// <summary>
        /// When false, CapCamera is skipped and the camera may leave the bounds.
        /// </summary>
        public bool capEnabled = true;

        /// <summary>
        /// Update copies this camera object's position to these two objects every frame, gliding or
        /// not, so both must be assigned.
        /// </summary>
        public GameObject fogOfWarCamera;
        public GameObject unitCamera;

        /// <summary>
        /// Wires the default handlers. MouseLeftUp, MouseRightUp and TouchUp are left null. It also
        /// caches the HexWorld the click handlers use and publishes the static instance.
        /// </summary>
        void Start()
        {
            _lastClickTime = Time.time;
            MouseLeftDown = MouseLeftDownAction;
            MouseDoubleClick = MouseDoubleClickAction;
            MouseRightDown = MouseRightDownAction;

            TouchDown = TouchDownAction;
            TouchDouble = TouchDoubleAction;
            TouchLongPressed = TouchLongPressedAction;

            _hexWorld = GameObject.FindObjectOfType<HexWorld>();
            instance = this;
        }

        /// <summary>
        /// Overwrites each step's message with its translation in place, so the original keys are
        /// gone after the first call.
        /// </summary>
        void UpdateTranslations()
        {
            for (int i = 0; i < tutorialSteps.Count; i++)
            {
                tutorialSteps[i].message = HexWorld.instance.translationManager.GetTranslation(tutorialSteps[i].message);
            }
        }

        /// <summary>
        /// The tutorial check runs before camera movement. A step that starts a glide is therefore
        /// animated in the same frame.
        /// </summary>
        void Update()
        {
            // Once the tutorial has thrown, the error path must not run again, so every later
            // frame is skipped.
            if (tutorialCrashed)
            {
                return;
            }

            // Any exception from the tutorial logic is caught so the game can go on. The player is
            // then offered to send a crash report.
            try
            {
                CheckTutorial();
            }
            catch (Exception e)
            {
                ErrorLogAPI error = new ErrorLogAPI();
                error.message = e.Message;
                error.stackTrace = e.StackTrace;
                error.platform = SystemInfo.operatingSystem;
                error.method = "Update";
                error.className = "CameraTutorialHelper";
                error.version = Global.version;

                // A new GUID in the file name gives each crash save a distinct file. Its content
                // is then read back into the error log.
                string name = HexWorld.instance.SaveGame(Global.savedGameError + System.Guid.NewGuid().ToString() + ".myciv", "CrashedGame", DalreLor.Shared.Game.FilePlaceEnum.Local);
                error.savedGame = HexWorld.instance.GetSavedGameContent(name);

                Global.errorLog = error;
               
                // AddListener appends a listener on every call. The tutorialCrashed flag keeps
                // this block to a single run, so the buttons get one listener each.
                HexWorld.instance.inputBoxHelper.btnYes.onClick.AddListener(HexWorld.instance.sendErrorLogConfirmed);
                HexWorld.instance.inputBoxHelper.btnNo.onClick.AddListener(HexWorld.instance.sendErrorLogCanceled);
                HexWorld.instance.ShowInputBox(HexWorld.instance.translationManager.GetTranslation("TutorialCrashed"), false, DalreLor.Shared.UI.UIInputBoxHelper.InputBoxTypeEnum.YesNo, string.Empty);

                // EndTutorial disables this component and re-enables CameraHelper. The flag also
                // covers later re-enabling of this component.
                EndTutorial();
                tutorialCrashed = true;
                return;
            }


            // During a glide, touch input and CapCamera are both skipped. The camera can therefore
            // pass outside the bounds until the glide ends.
            if (_isMoving)
            {
                transform.position = Vector3.SmoothDamp(transform.position, _destination, ref _velocity, _speed);

                // Stops only after at least _speed seconds and when each velocity axis lies
                // strictly within ±0.2. With _speed 0.1, a glide still moving at 0.3 on x keeps
                // going. The position is not snapped to _destination.
                if (Time.time - _time >= _speed
                    && _velocity.x < 0.2f && _velocity.x > -0.2f
                    && _velocity.y < 0.2f && _velocity.y > -0.2f
                    && _velocity.z < 0.2f && _velocity.z > -0.2f)
                {
                    _isMoving = false;
                }
                // Disarms any pending long press, so a finger held down during the glide doesn't
                // fire one afterward.
                _newTouch = false;
              
            }
            else 
            {
                // Touch handling runs only in these map-facing states, so menus and other screens
                // ignore map gestures.
                if (Global.gameState == Global.GameStateEnum.World || Global.gameState == Global.GameStateEnum.UnitSelected || Global.gameState == Global.GameStateEnum.InCity)
                {
                    // Only single-finger gestures are handled here. Two fingers never pan or tap.
                    if (Input.touchCount == 1)
                    {
                        Touch touch = Input.GetTouch(0);
                        if (touch.phase == TouchPhase.Began)
                        {
                            _hexWorld.HideTooltipHelper();

                            _newTouch = true;
                            // The ground point under the finger is stored as the drag anchor even
                            // when the tap is consumed.
                            world_startpoint = GetWorldPoint(touch.position);

                            // tapCount comes from the platform. A third quick tap reaches neither
                            // handler, and clicked then keeps its previous value.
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

                            // A consumed tap can't also turn into a long press.
                            if (clicked)
                            {
                                _newTouch = false;
                            }
                            _lastClickTime = Time.time;
                        }
                        else if (touch.phase == TouchPhase.Stationary)
                        {
                            // A finger held still for more than 0.5 seconds after Began fires one
                            // long press. _newTouch is cleared and _longPressed set so it doesn't
                            // repeat.
                            if (_newTouch && Time.time - _lastClickTime > 0.5f)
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
                                // Rearms the long-press timer after a drag stops. A finger that
                                // pauses for 0.5 seconds mid-gesture can then still long-press.
                                _newTouch = true;
                                _lastClickTime = Time.time;
                            }
                        
                        }
                        else if (touch.phase == TouchPhase.Moved && !clicked)
                        {
                            // Dragging over UI leaves the camera alone. Any real drag cancels a
                            // pending or fired long press.
                            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                            {
                                _newTouch = false;
                                _longPressed = false;
                                // Moves the camera opposite to the finger's ground motion. Anchor
                                // (10,0,10) and current hit (12,0,9) give delta (2,0,−1), so x
                                // drops by 2 and z rises by 1, and height is kept.
                                world_delta = GetWorldPoint(touch.position) - world_startpoint;

                                newPos.x = this.transform.position.x - (world_delta.x);
                                newPos.y = this.transform.position.y;
                                newPos.z = this.transform.position.z - (world_delta.z);

                                this.transform.position = newPos;
                            }
                        }
                        else
                        {
                            // Ended, Canceled, and Moved while clicked land here. Every gesture
                            // flag is cleared so the next touch starts fresh.
                            clicked = false;
                            _newTouch = false;
                            _longPressed = false;
                        }
                    }
                    else if (Input.touchCount == 2)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Moved)
                        {
                            if (Input.GetTouch(1).phase == TouchPhase.Moved && canMoveCamera)
                            {
                            }
                        }
                    }

                }

                // Clamps only outside a glide, after any drag in this frame.
                if (capEnabled)
                {
                    CapCamera();
                }
            }
         
            // The extra cameras follow this object's position only, not its rotation.
            fogOfWarCamera.transform.position = this.transform.position;
            unitCamera.transform.position = this.transform.position;
        }

        // Unity3D appears to report bad screen deltas from time to time, or my logic is wrong :)
        // This function fixes the touch delta error.
        public Vector2 FixTouchDelta(Touch aT)
        {
            // Scales the touch delta from the touch's time span to the frame time. A frame of
            // 0.033 s with a touch span of 0.016 s gives a scale of about 2.06. A zero touch span
            // yields Infinity or NaN, and the scale then falls back to 1.
            float scale = Time.deltaTime / aT.deltaTime;
            if (float.IsNaN(scale) || float.IsInfinity(scale))
                scale = 1.0f;
            return aT.deltaPosition * scale;
        }

        public Vector3 GetWorldPoint(Vector3 screenPoint)
        {
            RaycastHit hit;
            Ray ray;

            // Always casts from the main camera, whatever object this component sits on.
            ray = UnityEngine.Camera.main.ScreenPointToRay(screenPoint);
            Physics.Raycast(ray, out hit);

            // A ray that hits nothing leaves the hit default, so the returned point is the origin.
            // A drag that leaves the ground then computes its delta against (0,0,0).
            return hit.point;
        }

        public void TranslateTargetPosition(Vector3 moveBy)
        {
            // Moves by a world-space offset, so the camera's pitch doesn't tilt the motion.
            this.transform.Translate(moveBy, Space.World);
        }

        /// <summary>
        /// Clamps each axis separately and writes the transform only when at least one axis is out
        /// of range. y goes to [minimumHeight, maximumHeight] and x to [minX, maxX]. z goes to at
        /// most maxZ and at least −y.
        /// </summary>
        private void CapCamera()
        {
            float? resetX = null;
            float? resetY = null;
            float? resetZ = null;

            // Check if Camera is outside the Y axis maximum heights.
            if (transform.position.y < minimumHeight)
            {
                resetY = minimumHeight;
            }
            else if (transform.position.y > maximumHeight)
            {
                resetY = maximumHeight;
            }


            if (transform.position.x < minX)
            {
                resetX = minX;
            }
            else if (transform.position.x > maxX)
            {
                resetX = maxX;
            }

            // The near z limit follows height. At y = 50, z = −60 is reset to −50, and raising the
            // camera lets it go further back.
            if (transform.position.z < (transform.position.y * -1))
            {
                resetZ = transform.position.y * -1;
            }
            else if (transform.position.z > maxZ)
            {
                resetZ = maxZ;
            }

          
            // Axes left null were in range and keep their current values. One out-of-range axis
            // therefore doesn't disturb the others.
            if (resetX != null || resetY != null || resetZ != null)
            {
                if (resetX == null)
                    resetX = transform.position.x;
                if (resetY == null)
                    resetY = transform.position.y;
                if (resetZ == null)
                    resetZ = transform.position.z;

                transform.position = new Vector3(resetX.Value, resetY.Value, resetZ.Value);

            }
        }
        #endregion

        #region inputs
        /// <summary>
        /// Left click: returns true without touching the map when the pointer is over UI. Otherwise
        /// it raycasts the scene and returns whatever HexWorld.ClickAt reports for the hit's x and
        /// z. A miss returns false.
        /// </summary>
        public bool MouseLeftDownAction()
        {
            Ray ray;
            RaycastHit hit;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;

            ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            // While a move or embark order is pending, the UI check is skipped. A click over UI
            // still reaches the map, so the order can target a hex there.
            if (!HexWorld.instance.bMoveStart && !HexWorld.instance.bEmbarkStart)
            {
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return true;
                }
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
             
                return HexWorld.instance.ClickAt(hit.point.x, hit.point.z);
               
            }

            return false;
        }

        /// <summary>
        /// Shows the hex tooltip for the clicked ground point at the mouse's screen position. It
        /// returns true only when the pointer is over UI, and false after showing the tooltip.
        /// </summary>
        public bool MouseDoubleClickAction()
        {
            Ray ray;
            RaycastHit hit;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;

            ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
           
            // Unlike the single click, there is no move or embark exception here. Any UI under the
            // pointer consumes the double click.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                HexWorld.instance.ShowHexTooltip(pointerEventData.position.x, pointerEventData.position.y, hit);
            }

         
            return false;
           
        }

        /// <summary>
        /// Returns true when any UI element lies under the mouse, as found by HexWorld's raycast
        /// into the UI. Every other path returns false.
        /// </summary>
        public bool MouseRightDownAction()
        {
            Ray ray;
            RaycastHit hit;
            List<RaycastResult> list = new List<RaycastResult>();
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;

            // Uses HexWorld's raycast over all UI instead of EventSystem.IsPointerOverGameObject.
            _hexWorld.RayCastAllUI(pointerEventData, list);
            if (list.Count > 0)
            {
                return true;
            }

            ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return false;
            }

            return false;
        }
        

        /// <summary>
        /// Touch version of MouseLeftDownAction. It tests UI under the specific finger via fingerId
        /// and sends the ground hit to HexWorld.ClickAt.
        /// </summary>
        public bool TouchDownAction(Touch touch)
        {
            Ray ray;
            RaycastHit hit;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = touch.position;

            ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);
           
            // The same pending move or embark exception as the mouse handler, so a tap over UI can
            // still target a hex.
            if (!HexWorld.instance.bMoveStart && !HexWorld.instance.bEmbarkStart)
            {
                if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                {
                    return true;
                }
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return HexWorld.instance.ClickAt(hit.point.x, hit.point.z);
            }
           
            return false;
        }
        
        /// <summary>
        /// Touch version of the double click. The UI under the finger consumes it, otherwise the
        /// tooltip opens at the touch's screen position.
        /// </summary>
        public bool TouchDoubleAction(Touch touch)
        {
            Ray ray;
            RaycastHit hit;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = touch.position;
            ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);

            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                _hexWorld.ShowHexTooltip(pointerEventData.position.x, pointerEventData.position.y, hit);
            }

            return false;
        }

        /// <summary>
        /// Consumes the long press only when it lands on UI. A ground hit triggers nothing, and
        /// false is returned.
        /// </summary>
        public bool TouchLongPressedAction(Touch touch)
        {
            Ray ray;
            RaycastHit hit;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = touch.position;

            ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
            }
          
            return false;
        }
        #endregion

        #region Tutorial
        /// <summary>
        /// Set in Start to the last instance that started.
        /// </summary>
        public static CameraTutorialHelper instance;

        /// <summary>
        /// Steps are addressed by position. currentTutorialId is the list index, so the literal ids
        /// in RunTutorialStep and CheckTutorial refer to fixed list positions, and reordering the
        /// list changes which step those checks apply to.
        /// </summary>
        public List<TutorialStep> tutorialSteps;
        public TutorialStep currentTutorialStep;
        public GameObject uiTutorial2DObject;
        
        public GameObject uiTutorial3DObject;

        private HexWorld _hexWorld;

        /// <summary>
        /// The 3D helper places a bubble at a world position. The 2D helper anchors a panel to UI
        /// elements or screen coordinates.
        /// </summary>
        public UITutorial3DHelper uiTutorial3DHelper;
        public UITutorial2DHelper uiTutorial2DHelper;

        /// <summary>
        /// Index of the running step. It can be set directly before calling RunNextTutorialStep to
        /// jump: setting 17 and then advancing runs step 18.
        /// </summary>
        public int currentTutorialId;
        /// <summary>
        /// Copied from each step as it starts. The two-finger branch of Update reads it.
        /// </summary>
        public bool canMoveCamera;

        /// <summary>
        /// Time.time when a timed step started. CheckTutorial advances after timeToWait seconds
        /// from here.
        /// </summary>
        public float startTime;

        /// <summary>
        /// Set after the first tutorial exception and never cleared in this code. Update does
        /// nothing while it is set.
        /// </summary>
        public bool tutorialCrashed;

        /// <summary>
        /// Starts the tutorial from step 0. tutorialSteps needs at least one entry and the player
        /// at least one unit, or the indexing throws. It translates every message, takes touch
        /// input away from CameraHelper and then shows the first step.
        /// </summary>
        public void InitTutorial()
        {
            UpdateTranslations();
            CameraHelper.instance.ReleaseEasyTouch();

            currentTutorialId = 0;
            currentTutorialStep = tutorialSteps[0];
            // The first step always targets the player's first unit, whatever the step data says.
            currentTutorialStep.targetUnit = Global.userPlayer.units[0];
            canMoveCamera = currentTutorialStep.canMoveCamera;
            RunTutorialStep();

            // Set after the first step runs. Update's touch handling checks for this World state.
            DalreLor.MyCiv.Global.gameState = DalreLor.MyCiv.Global.GameStateEnum.World;
        }

        /// <summary>
        /// Advances one step and hides both overlays first. The new step then starts with only its
        /// own hint visible. Past the last step, the tutorial ends.
        /// </summary>
        public void RunNextTutorialStep()
        {
            currentTutorialId++;

            // Each step turns its overlay back on itself, so hiding both here avoids a stale hint.
            uiTutorial3DObject.SetActive(false);
            uiTutorial2DObject.SetActive(false);

            if (currentTutorialId < tutorialSteps.Count)
            {
                currentTutorialStep = tutorialSteps[currentTutorialId];
                canMoveCamera = currentTutorialStep.canMoveCamera;
                RunTutorialStep();
            }
            else
            {
                EndTutorial();
            }
        }

        /// <summary>
        /// Hands the camera back to CameraHelper. Clearing currentTutorialStep makes CheckTutorial
        /// a no-op, and disabling this component stops its Update altogether.
        /// </summary>
        public void EndTutorial()
        {
            currentTutorialStep = null;

            gameObject.GetComponent<CameraHelper>().enabled = true;
            enabled = false;

            CameraHelper.instance.InitEasyTouch();
        }

        /// <summary>
        /// Steps back one index after hiding the overlays. At index 0 the id becomes −1, nothing is
        /// shown, and the next advance returns to step 0.
        /// </summary>
        public void RunPrevTutorialStep()
        {
            currentTutorialId--;
          

            uiTutorial3DObject.SetActive(false);
            uiTutorial2DObject.SetActive(false);

            if (currentTutorialId >= 0)
            {
                currentTutorialStep = tutorialSteps[currentTutorialId];
                canMoveCamera = currentTutorialStep.canMoveCamera;
                RunTutorialStep();
            }
        }

        /// <summary>
        /// Shows the hint for the current step and may start a camera glide. Steps 43 and 44 have
        /// extra guards, and step 43 can jump ahead. It runs once per step change, and
        /// CheckTutorial polls for completion afterward.
        /// </summary>
        public void RunTutorialStep()
        {
            // fromUnitId and fromCityId are 1-based into the player's units and cities. 0 means no
            // unit or city, so id 1 is units[0].
            if (currentTutorialStep.fromUnitId > 0)
            {
                currentTutorialStep.fromUnit = DalreLor.MyCiv.Global.userPlayer.units[currentTutorialStep.fromUnitId - 1];
            }

            if (currentTutorialStep.fromCityId > 0)
            {
                currentTutorialStep.fromCity = Global.userPlayer.cities[currentTutorialStep.fromCityId - 1];
            }

            // Step 43 is skipped when the first city owns no non-city hex with a Plain, Grassland,
            // Desert or Tundra biome.
            if (currentTutorialId == 43)
            {
                bool canImprove = false;
                // Looping between no improvment oriented hexs
                foreach (HexData h in Global.userPlayer.cities[0].ownedTerrains)
                {
                    if (h.city == null)
                    {
                        switch (h.biome)
                        {
                            case Shared.Hex.Generator.BiomeEnum.Plain:
                            case Shared.Hex.Generator.BiomeEnum.Grassland:
                            case Shared.Hex.Generator.BiomeEnum.Desert:
                            case Shared.Hex.Generator.BiomeEnum.Tundra:
                                canImprove = true;
                                break;
                        }
                    }
                }

                // He can't improve anything ... skip this part
                if (!canImprove)
                {
                    // Setting 46 and then advancing runs step 47. Steps 43 to 46 are bypassed
                    // entirely.
                    currentTutorialId = 46;
                    RunNextTutorialStep();
                    return;
                }
            }

            // While a glide is running, step 44 shows nothing.
            if (currentTutorialId == 44)
            {
                // wait until the unit stop
                if (_isMoving)
                {
                    return;
                }
            }
            switch (currentTutorialStep.action)
            {
                case TutorialActionEnum.SelectUnit:
                    if (!_isMoving)
                    {
                        // The bubble sits 40 units above the unit's main object. The camera glides
                        // toward its game object with a smoothing time of 0.1.
                        Vector3 position = currentTutorialStep.fromUnit.unityMainObject.transform.position;
                        position.y += 40;
                        uiTutorial3DHelper.ShowAtPosition(currentTutorialStep.message, true, position);
                        MovePositionToGameObjectSlowly(currentTutorialStep.fromUnit.unityGameObject, 0.1f);
                    }
                    break;
                case TutorialActionEnum.ShowMessage:
                case TutorialActionEnum.ChooseTechnology:
                case TutorialActionEnum.EndOfTurnWaitCreation:
                    // When a step names a unit action, its hint is anchored to the matching active
                    // button in the unit action panel. WaitOnUnit maps to the button named Cancel,
                    // and other actions use their enum name.
                    if (currentTutorialStep.unitAction != UnitActionEnum.None)
                    {
                        string actionName = string.Empty;
                        if (currentTutorialStep.unitAction == UnitActionEnum.WaitOnUnit)
                        {
                            actionName = "Cancel";
                        }
                        else
                        {
                            actionName = Enum.GetName(typeof(UnitActionEnum), currentTutorialStep.unitAction);
                        }

                        // Only the first active button with a matching name is used. If none is
                        // active, no hint appears.
                        for (int i = 0; i < HexWorld.instance.unitActionPanel.transform.childCount; i++)
                        {
                            GameObject go = HexWorld.instance.unitActionPanel.transform.GetChild(i).gameObject;

                            if (go.activeSelf && go.name == actionName)
                            {
                                uiTutorial2DHelper.Show(currentTutorialStep.message, go.transform as RectTransform, currentTutorialStep.messageDirection, true, false, false);
                                break;
                            }
                        }
                    }
                    else
                    {

                        // Step 46 shows nothing until its anchor object is active.
                        if (currentTutorialId == 46)
                        {
                            if (!currentTutorialStep.position2D.gameObject.activeSelf)
                            {
                                return;
                            }
                        }

                        // The boolean flags passed to Show differ between a timed step with an
                        // anchor, an untimed step with an anchor, and a step without an anchor.
                        if (currentTutorialStep.position2D != null)
                        {
                            if (currentTutorialStep.timeToWait > 0)
                            {
                                uiTutorial2DHelper.Show(currentTutorialStep.message, currentTutorialStep.position2D, currentTutorialStep.messageDirection, true, false, false);
                            }
                            else
                            {
                                uiTutorial2DHelper.Show(currentTutorialStep.message, currentTutorialStep.position2D, currentTutorialStep.messageDirection, false, true, false);
                            }
                        }
                        else
                        {
                            // A step without an anchor is shown at the fixed screen point (512,
                            // 384).
                            uiTutorial2DHelper.Show(currentTutorialStep.message, new Vector2(512, 384), currentTutorialStep.messageDirection, true, false, true);
                        }
                    }

                    // The timer starts only for timed steps. CheckTutorial compares startTime plus
                    // timeToWait against Time.time.
                    if (currentTutorialStep.timeToWait > 0)
                    {
                        startTime = Time.time;
                    }
                    break;

                // Finds the active unit action button the same way as above, WaitOnUnit included,
                // and places the panel beside it.
                case TutorialActionEnum.SelectUnitAction:
                    string actionName2 = string.Empty;
                    if (currentTutorialStep.unitAction == UnitActionEnum.WaitOnUnit)
                    {
                        actionName2 = "Cancel";
                    }
                    else
                    {
                        actionName2 = Enum.GetName(typeof(UnitActionEnum), currentTutorialStep.unitAction);
                    }

                    for (int i = 0; i < HexWorld.instance.unitActionPanel.transform.childCount; i++)
                    {
                        GameObject childGo = HexWorld.instance.unitActionPanel.transform.GetChild(i).gameObject;

                        if (childGo.activeSelf && childGo.name == actionName2)
                        {
                            Vector2 rectPosition = (childGo.transform as RectTransform).anchoredPosition;
                            // x ignores the button's own x: with a panel width of 300, x = 170 +
                            // 150 = 320. y is the button's anchored y plus 40.
                            rectPosition.x = 170 + (uiTutorial2DHelper.panel.transform as RectTransform).sizeDelta.x/2;
                            rectPosition.y += 40;
                            uiTutorial2DHelper.Show(currentTutorialStep.message, rectPosition, currentTutorialStep.messageDirection, false, true, false);
                            break;
                        }
                    }

                    break;
                case TutorialActionEnum.ClickOnNotification:
                    int childCount = HexWorld.instance.notificationHelper.gridNotification.transform.childCount;
                    // Points at a city-queue-empty notification whose city already has the step's
                    // building, or whose city hex already holds the step's unit type.
                    if (currentTutorialStep.buildingToConstruct != BuildingTypeEnum.None || currentTutorialStep.unitToConstruct != UnitTypeEnum.None)
                    {
                        for (int i = 0; i < childCount; i++)
                        {
                            GameObject go = HexWorld.instance.notificationHelper.gridNotification.transform.GetChild(i).gameObject;
                            UINotificationButton notificationButton = go.GetComponent<UINotificationButton>();
                            // Each child of the notification grid is assumed to carry a
                            // UINotificationButton.
                            if (notificationButton.type == DalreLor.Shared.Game.NotificationTypeEnum.CityConstructionQueueEmpty)
                            {
                                if (currentTutorialStep.buildingToConstruct != BuildingTypeEnum.None)
                                {
                                    if (notificationButton.city.buildings.Exists(b => b.type.type == currentTutorialStep.buildingToConstruct))
                                    {
                                        uiTutorial2DHelper.Show(currentTutorialStep.message, go.transform as RectTransform, currentTutorialStep.messageDirection, false, true, false);
                                        // This break ends the notification loop, so only the first
                                        // matching notification gets the hint.
                                        break;
                                    }
                                }
                                else
                                {
                                    if (notificationButton.city.cityHexData.units.Exists(u => u.type.type == currentTutorialStep.unitToConstruct))
                                    {
                                        uiTutorial2DHelper.Show(currentTutorialStep.message, go.transform as RectTransform, currentTutorialStep.messageDirection, false, true, false);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Polled every frame through Update. It checks whether the player did what the current
        /// step asks and then advances, steps back or jumps by setting currentTutorialId. Any
        /// exception it throws reaches Update's crash handler.
        /// </summary>
        public void CheckTutorial()
        {
            if (currentTutorialStep != null)
            {
                switch (currentTutorialStep.action)
                {
                    // Advances once the step's unit is selected. If nothing is selected, the
                    // bubble is re-shown each frame. If another unit is selected, the bubble is
                    // re-shown only outside a glide.
                    case TutorialActionEnum.SelectUnit:
                        if (HexWorld.instance.unitSelected != null)
                        {
                            if (HexWorld.instance.unitSelected == currentTutorialStep.fromUnit)
                            {
                                RunNextTutorialStep();
                            }
                            else if (!_isMoving)
                            {
                                Vector3 position = currentTutorialStep.fromUnit.unityMainObject.transform.position;
                                position.y += 40;
                                uiTutorial3DHelper.ShowAtPosition(currentTutorialStep.message, true, position);
                            }
                        }
                        else
                        {
                            Vector3 position = currentTutorialStep.fromUnit.unityMainObject.transform.position;
                            position.y += 40;
                            uiTutorial3DHelper.ShowAtPosition(currentTutorialStep.message, true, position);
                        }
                        break;
                    // A timed step advances purely on time. An untimed one waits on the checks
                    // below, and an untimed step that matches none of them never advances.
                    case TutorialActionEnum.ShowMessage:
                        if (currentTutorialStep.timeToWait > 0)
                        {
                            if (Time.time > startTime + currentTutorialStep.timeToWait)
                            {
                                RunNextTutorialStep();
                            }
                        }
                        else
                        {
                            // City steps: while the city screen is closed, the camera glides to
                            // the city and the player is told to enter. Once it is open, the
                            // bubble is hidden and each step id has its own condition.
                            if (currentTutorialStep.fromCity != null)
                            {
                                if (!HexWorld.instance.inCityUIObject.activeSelf)
                                {
                                    Vector3 position = currentTutorialStep.fromCity.unityCityObject.transform.position;
                                    position.y += 40;
                                    MovePositionToGameObjectSlowly(currentTutorialStep.fromCity.unityCityObject, 0.1f);
                                    uiTutorial3DHelper.ShowAtPosition(HexWorld.instance.translationManager.GetTranslation("Click on city's name to enter"), true, position); 
                                }
                                else
                                {
                                    uiTutorial3DObject.SetActive(false);

                                    // Step 18 advances when the building tab is on and the
                                    // selected building matches the step.
                                    if (currentTutorialId == 18)
                                    {
                                        if (HexWorld.instance._inCityUIHelper.toggleBuildingConstruction.isOn
                                            && HexWorld.instance._inCityUIHelper.buildingConstructSelected != null
                                            && HexWorld.instance._inCityUIHelper.buildingConstructSelected.type == currentTutorialStep.buildingToConstruct)
                                        {
                                            RunNextTutorialStep();
                                        }
                                    }
                                    else if (currentTutorialId == 19)
                                    {
                                        // Step 19 returns to 18 if the building tab is turned off.
                                        // It advances only when the selected city is actually
                                        // constructing the chosen building.
                                        if (!HexWorld.instance._inCityUIHelper.toggleBuildingConstruction.isOn)
                                        {
                                            RunPrevTutorialStep();
                                        }
                                        else if (HexWorld.instance._inCityUIHelper.buildingConstructSelected != null
                                            && HexWorld.instance._inCityUIHelper.buildingConstructSelected.type == currentTutorialStep.buildingToConstruct
                                            && HexWorld.instance.citySelected.buildingInConstruction != null
                                            && HexWorld.instance.citySelected.buildingInConstruction.type == currentTutorialStep.buildingToConstruct)
                                        {
                                            RunNextTutorialStep();
                                        }
                                    }
                                    else if (currentTutorialId == 38)
                                    {
                                        // Steps 38 and 39 mirror 18 and 19 for unit production.
                                        if (HexWorld.instance._inCityUIHelper.toggleUnitConstruction.isOn
                                          && HexWorld.instance._inCityUIHelper.unitConstructSelected != null
                                          && HexWorld.instance._inCityUIHelper.unitConstructSelected.type == currentTutorialStep.unitToConstruct)
                                        {
                                            RunNextTutorialStep();
                                        }
                                    }
                                    else if (currentTutorialId == 39)
                                    {
                                        if (!HexWorld.instance._inCityUIHelper.toggleUnitConstruction.isOn)
                                        {
                                            RunPrevTutorialStep();
                                        }
                                        else if (HexWorld.instance._inCityUIHelper.unitConstructSelected != null
                                            && HexWorld.instance._inCityUIHelper.unitConstructSelected.type == currentTutorialStep.unitToConstruct
                                            && HexWorld.instance.citySelected.unitInConstruction != null
                                            && HexWorld.instance.citySelected.unitInConstruction.type == currentTutorialStep.unitToConstruct)
                                        {
                                            RunNextTutorialStep();
                                        }
                                    }
                                }
                            }
                            else if (currentTutorialId == 21)
                            {
                                // Step 21 is a check. With a city selected, it goes back to step
                                // 18 unless a Monument is in construction, and with a Monument it
                                // waits. With no city selected, it advances.
                                if (HexWorld.instance.citySelected != null)
                                {
                                    if (HexWorld.instance.citySelected.buildingInConstruction == null)
                                    {
                                        // Jump by index: 17 plus the advance runs step 18.
                                        currentTutorialId = 17;
                                        RunNextTutorialStep();
                                        return;
                                    }
                                    else
                                    {
                                        if (HexWorld.instance.citySelected.buildingInConstruction.type != BuildingTypeEnum.Monument)
                                        {
                                            currentTutorialId = 17;
                                            RunNextTutorialStep();
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    RunNextTutorialStep();
                                }
                            }
                            else if (currentTutorialId == 32)
                            {
                                // Step 32 waits for the technology screen to open, and step 35
                                // waits for it to close.
                                if (HexWorld.instance.technologyUIObject.activeSelf)
                                {
                                    RunNextTutorialStep();
                                }
                            }
                            else if (currentTutorialId == 35)
                            {
                                if (!HexWorld.instance.technologyUIObject.activeSelf)
                                {
                                    RunNextTutorialStep();
                                }
                            }
                            else if (currentTutorialId == 40)
                            {
                                // Step 40 with the city screen closed: if the first city isn't
                                // building the step's unit, the city prompt is shown again.
                                // Otherwise the step advances.
                                if (!HexWorld.instance.inCityUIObject.activeSelf)
                                {
                                    if (Global.userPlayer.cities[0].unitInConstruction == null || Global.userPlayer.cities[0].unitInConstruction.type != currentTutorialStep.unitToConstruct)
                                    {
                                        Vector3 position = currentTutorialStep.fromCity.unityCityObject.transform.position;
                                        position.y += 40;
                                        MovePositionToGameObjectSlowly(currentTutorialStep.fromCity.unityCityObject, 0.1f);
                                        uiTutorial3DHelper.ShowAtPosition(HexWorld.instance.translationManager.GetTranslation("Click on city's name to enter"), true, position);
                                    }
                                    else
                                    {
                                        RunNextTutorialStep();
                                    }
                                }
                                else
                                {
                                    if (HexWorld.instance.citySelected.unitInConstruction == null || HexWorld.instance.citySelected.unitInConstruction.type != currentTutorialStep.unitToConstruct)
                                    {
                                        // With the city screen open but the wrong or no unit
                                        // queued, the tutorial returns to step 38.
                                        currentTutorialId = 37;
                                        RunNextTutorialStep();
                                        return;
                                    }

                                }
                            }
                            else if (currentTutorialId == 46)
                            {
                                // Step 46 advances once the improvement screen is closed.
                                if (!HexWorld.instance.uiImprovementObject.activeSelf)
                                {
                                    RunNextTutorialStep();
                                }
                            }
                        }
                        break;
                    // If the step's unit isn't selected, a settler gets a bubble. A settler whose
                    // main object is gone makes the tutorial advance, and any other unit type
                    // steps back. Only the correct selection hides the bubble.
                    case TutorialActionEnum.SelectUnitAction:
                        if (HexWorld.instance.unitSelected == null || HexWorld.instance.unitSelected != currentTutorialStep.fromUnit)
                        {
                            if (currentTutorialStep.fromUnit.type.type == UnitTypeEnum.Settler)
                            {
                                if (currentTutorialStep.fromUnit.unityMainObject != null)
                                {
                                    Vector3 position = currentTutorialStep.fromUnit.unityMainObject.transform.position;
                                    position.y += 40;
                                    uiTutorial3DHelper.ShowAtPosition(currentTutorialStep.message, true, position);
                                }
                                else
                                {
                                    // The unit isn't here anymore
                                    RunNextTutorialStep();
                                    return;
                                }
                            }
                            else
                            {
                                // Returning here skips the id-specific checks below for this
                                // frame.
                                RunPrevTutorialStep();
                                return;
                            }
                        }
                        else
                        {
                            uiTutorial3DObject.SetActive(false);
                        }

                        // Step 43 hides the 2D hint once a move order starts. It advances when the
                        // selected unit has fewer than 2 move points left, and it steps back if
                        // the unit is deselected.
                        if (currentTutorialId == 43)
                        {
                            if (HexWorld.instance.unitSelected != null)
                            {
                                if (HexWorld.instance.bMoveStart)
                                {
                                    uiTutorial2DObject.SetActive(false);
                                }
                                if (HexWorld.instance.unitSelected.currentMovePoints < 2)
                                {
                                    RunNextTutorialStep();
                                }
                            }
                            else
                            {
                                RunPrevTutorialStep();
                            }
                        }
                        else if (currentTutorialId == 45)
                        {
                           
                            // Step 45 steps back on deselection and advances when the improvement
                            // screen opens.
                            if (HexWorld.instance.unitSelected == null)
                            {
                                RunPrevTutorialStep();
                            }
                            else
                            {
                                if (HexWorld.instance.uiImprovementObject.activeSelf)
                                {
                                    RunNextTutorialStep();
                                }
                            }
                        }
                        
                        break;
                    // Advances once the technology screen is open and a research other than None
                    // is selected. Closing the screen at step 34 jumps back to step 32.
                    case TutorialActionEnum.ChooseTechnology:
                        if (HexWorld.instance.technologyUIObject.activeSelf)
                        {
                            if (HexWorld.instance.technologyUIHelper.selectedSearch != null 
                                && HexWorld.instance.technologyUIHelper.selectedSearch.type !=TechnologyTypeEnum.None)
                            {
                                RunNextTutorialStep();
                            }
                        }
                        else
                        {
                            if (currentTutorialId == 34)
                            {
                                currentTutorialId = 31;
                                RunNextTutorialStep();
                                return;
                            }
                              
                        }
                        break;
                    // Outside the end-of-turn phase, the step advances when the first city is not
                    // set to produce a unit and already has the target building. Failing that, a
                    // target unit on the city hex also advances it.
                    case TutorialActionEnum.EndOfTurnWaitCreation:
                        if (!HexWorld.instance.isEndOfTurn)
                        {
                            DalreLor.Shared.Game.City city = Global.userPlayer.cities[0];
                            if (city.constructType != ConstructTypeEnum.Unit)
                            {
                                if (currentTutorialStep.buildingToConstruct != BuildingTypeEnum.None)
                                {
                                    if (city.buildings.Exists(b => b.type.type == currentTutorialStep.buildingToConstruct))
                                    {
                                        RunNextTutorialStep();
                                    }
                                }
                                else
                                {
                                    if (currentTutorialStep.unitToConstruct != UnitTypeEnum.None)
                                    {
                                        if (city.cityHexData.units.Exists(u => u.type.type == currentTutorialStep.unitToConstruct))
                                        {
                                            RunNextTutorialStep();
                                        }
                                    }
                                }
                            }
                        }

                        // Step 41 hides its 2D hint while the technology screen is open and shows
                        // it again afterward.
                        if (currentTutorialId == 41)
                        {
                            if (HexWorld.instance.technologyUIObject.activeSelf)
                            {
                                uiTutorial2DObject.SetActive(false);
                            }
                            else
                            {
                                uiTutorial2DObject.SetActive(true);
                            }
                        }
                        break;
                    // With a target building, the step advances once the step's city is the
                    // selected city.
                    case TutorialActionEnum.ClickOnNotification:
                        if (currentTutorialStep.buildingToConstruct != BuildingTypeEnum.None)
                        {
                            if (HexWorld.instance.citySelected != null && currentTutorialStep.fromCity == HexWorld.instance.citySelected)
                            {
                                RunNextTutorialStep();
                            }
                        }
                        else if (currentTutorialStep.unitToConstruct != UnitTypeEnum.None)
                        {
                        }
                        break;
                }
            }
       }
        #endregion
    }
}
