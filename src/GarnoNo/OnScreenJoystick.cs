/*
 * Turns a held left mouse button into a two-axis stick reading each frame while IsJoystickEnabled
 * is set. A press moves the base and head to the pointer. Dragging sets Horizontal and Vertical
 * from the pointer's offset, scaled by MovementRange. Release hands the last raw reading to a
 * decay toward zero. The base and head images are shown only while the button is held.
 */
using UnityEngine;
using UnityEngine.UI;
namespace GarnoNo
{
    /// <summary>
    /// A virtual joystick that follows your mouse and is displayed on the screen.
    /// </summary>
    public class OnScreenJoystick : MonoBehaviour
    {
        /// <summary>
        /// When false, Update skips all processing, so the outputs and visibility keep whatever
        /// values they last had.
        /// </summary>
        public bool IsJoystickEnabled = true;
        
        public float MovementRange = 50f;
        [Range( 1f, 5f )] public float JoystickFollowRate = 1.5f;
        public Image JoystickHead;
        public Vector2 StartPosition;
        public Vector2 LastReading = Vector2.zero;
        public float SmoothingSpeed = 1f;
        public bool IsJoystickActive;
        public bool IsSmoothing;
        public float HorizontalRaw, VerticalRaw;
        public float Horizontal, Vertical;
        private RectTransform _rt;
        private RectTransform rt
        {
            get
            {
                if (_rt == null)
                {
                    _rt = GetComponent<RectTransform>();
                }
                return _rt;
            }
        }
        
        // Use this for initialization
        void Start()
        {
        }
        
        // Update is called once per frame
        void Update()
        {
            if (IsJoystickEnabled)
            {
                ProcessJoystick();
            }
        }

        void ProcessJoystick()
        {
            if (Input.GetMouseButtonDown( 0 ))
            {
                IsJoystickActive = true;
                HandleInput();
            }
            // The release check follows the press check. LastReading keeps the final raw reading
            // so HandleSmoothing can ease Horizontal and Vertical to zero, while the raw axes drop
            // to zero at once.
            if (!Input.GetMouseButton( 0 ) && IsJoystickActive)
            {
                IsJoystickActive = false;
                IsSmoothing = true;
                LastReading = new Vector2( HorizontalRaw, VerticalRaw );
                HorizontalRaw = VerticalRaw = 0;
            }
            if (IsJoystickActive)
            {
                HandleJoystickHead();
            }
            else
            {
                HandleSmoothing();
            }
            Image image = GetComponent<Image>();
            var isVisible = IsJoystickActive;
            JoystickHead.enabled = isVisible;
            image.enabled = isVisible;
        }

        void HandleSmoothing()
        {
            if (IsSmoothing)
            {
                LastReading = Vector2.Lerp( LastReading, Vector2.zero, TimeManager.PlayerDeltaTime * SmoothingSpeed );
                // Lerp only approaches zero, so the reading snaps to zero and smoothing stops once
                // both axes are under 0.01.
                if (Mathf.Abs( LastReading.x ) < .01f && Mathf.Abs( LastReading.y ) < .01f)
                {
                    IsSmoothing = false;
                    LastReading = Vector2.zero;
                }

                Horizontal = LastReading.x;
                Vertical = LastReading.y;
            }
        }

        void HandleJoystickHead()
        {
            float maxMovementSqrRange = MovementRange * MovementRange;

            Vector2 joystickPosition = Input.mousePosition.xy();
            Vector2 joystickReading = joystickPosition - StartPosition;
            Vector2 direction = joystickReading.normalized;
            // Beyond MovementRange the head is clamped to the rim and the output stays unit
            // length. Beyond MovementRange times JoystickFollowRate the base itself slides after
            // the pointer. With 50 and 1.5, a pointer 100 away moves the base 25 toward it,
            // leaving it 75 away.
            if (joystickReading.sqrMagnitude > maxMovementSqrRange)
            {
                if (joystickReading.sqrMagnitude > maxMovementSqrRange * JoystickFollowRate * JoystickFollowRate)
                {
                    Vector2 followVector = direction * (joystickReading.magnitude - MovementRange * JoystickFollowRate);
                    rt.position += followVector.xy0();
                    StartPosition = rt.position;
                }
                joystickReading = direction * MovementRange;
            }
            else
            {
                // Inside the range the output scales linearly, so a pointer 25 right of start with
                // range 50 gives Horizontal 0.5.
                direction *= joystickReading.magnitude / MovementRange;
            }
            HorizontalRaw = Horizontal = direction.x;
            VerticalRaw = Vertical = direction.y;
            JoystickHead.transform.localPosition = joystickReading;
        }

        void HandleInput()
        {
            // Base, head and StartPosition all jump to the press point, so the first reading is
            // zero.
            Vector3 startPosition = Input.mousePosition;
            JoystickHead.transform.position = startPosition;
            rt.position = startPosition;
            StartPosition = startPosition;
        }
    }
}
