using UnityEngine;

public abstract class CamControl_Base : MonoBehaviour
{
   public Transform Target; // The cameras transform

   public virtual bool IsActive
   {
      // Once dragging, input stays live even if the mouse leaves the stage.
      get { return SceneEditorModule.instance.IsCurrentActiveState() && 
            (StageManager.instance.isMouseInsideStage || IsDragging) &&
            !PopupManager.instance.isAnyPopupOpen;  
      }
   }
   public bool IsDragging
   {
      // Right button held, except while a toolset item is being dragged.
      get { return Input.GetMouseButton(1) && 
            !StageManager.instance.isDraggingToolsetItem; 
      }
   }

   protected abstract void Update();

   // Mouse Input Properties
   public float ZoomDollySpeed = 0.3f; // Speed multiplier for mouse-wheel forward/back dolly.
}

class CamControl_Flight : CamControl_Base
{
   // Keyboard Input Properties
   public float FlightSpeed = 2f; // Speed of movements per second.
   public float BoostMultiplier = 2f; // Speed multiplier when boosting.

   public KeyCode BoostKey = KeyCode.LeftShift; // Button to increase speed while held.

   public KeyCode ForwardKey = KeyCode.W; // Button  to fly the camera forwards.
   public KeyCode BackwardKey = KeyCode.S; // Button to fly the camear backwards.
   public KeyCode LeftKey = KeyCode.A; // Button to fly the camera left.
   public KeyCode RightKey = KeyCode.D; // Button to fly the camera right.
   public KeyCode UpKey = KeyCode.E; // Button to vertically fly the camera upwards.
   public KeyCode DownKey = KeyCode.Q; // Button to vertically fly the camera downards.

   /// <summary>
   /// Scroll dolly runs whenever the camera is active, but keyboard flight also needs the right
   /// mouse button held. With FlightSpeed 2 and BoostMultiplier 2, each held axis moves 4 units per
   /// second.
   /// </summary>
   protected override void Update()
   {
      if (!IsActive) // Allow accepting user inputs
      {
         return;
      }
      // Zooming/Dollying handled as separate if intentionally.
      float zoomDelta = Input.GetAxis("Mouse ScrollWheel");
      // Only the sign of the scroll delta is used, so a delta of 0.1 or 0.5 both move
      // ZoomDollySpeed (0.3) units.
      if (Mathf.Abs(zoomDelta) > Mathf.Epsilon)
      {
         // Not scaled by Time.deltaTime, so this is a fixed step per frame with nonzero scroll.
         Target.position += Target.forward * ZoomDollySpeed * Mathf.Sign(zoomDelta);
      }

      // Require RMB to drag cameras' transforms.
      if (!Input.GetMouseButton(1)) 
      {
         // The dolly above has already been applied by this point, so scrolling works without the
         // right button.
         return;
      }     

      // Transform Movement
      Vector3 moveDirection = Vector3.zero;
      // Opposite keys cancel each other. Combined axes add, so forward plus right moves about 1.41
      // times FlightSpeed.
      if (Input.GetKey(ForwardKey))
      {
         moveDirection += Target.forward; // Skip normalisation for speed invariance.
      }
      if (Input.GetKey(BackwardKey))
      {
         moveDirection -= Target.forward; // Subtraction for back.
      }
      if (Input.GetKey(RightKey))
      {
         moveDirection += Target.right;
      }
      if (Input.GetKey(LeftKey))
      {
         moveDirection -= Target.right;
      }
      if (Input.GetKey(UpKey))
      {
         moveDirection += Target.up;
      }
      if (Input.GetKey(DownKey))
      {
         moveDirection -= Target.up;
      }
      
      // Boost Key
      moveDirection *= FlightSpeed*Time.deltaTime*(Input.GetKey(BoostKey) ? BoostMultiplier : 1f);
      
      // Move the cameras' transforms.
      Target.position += moveDirection;
   }
}
