using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

/// <summary>
/// A class that simulates the tooltips found on desktop applications. Note that a collider
/// is required on every object that should have a tooltip.
/// </summary>
public class ToolTip : MonoBehaviour {
	
	public Text text; // Visual display of the tip in the scene (usually this object's text object)
	public Image image; // The image used as a backdrop to the text.
    public GameObject toolTip;
    private Transform hover; // The object hovered over.
	private Transform objectUnderTooltip; // The object we have set the tooltip to hover over
	private Vector3 showPosition; // The position the tooltip will show up. (usually the mouse position)
	public float showToolTipDelay = 0.5f; // Delay from hovering the mouse over an object to the tooltip appearing.
	public float offsetY;
	private float hoverStartTime;   // Time hovering started over an object.
	private Tooltip newToolTip;
	private bool toolTipVisible;
	public bool toolTipsDisabled;	// Master off switch for tooltips.
	RaycastHit rayHit = new RaycastHit();
	public RectTransform centerStage;   // We have two screens in this game, our logic screen and our workspace screen.
    // Because our tooltips only work on objects, clicking over the workspace screen would get us a tooltip for something
    // on the logic screen. Since these two screens operate concurrently, we need to make sure the mouse is inside the
    // logic screen before doing tooltips - the logic screen being the "centerStage" here....

	private void Start() {
        newToolTip = toolTip.GetComponent<Tooltip>();
		// Make sure our tooltip is initially hidden from view
        HideToolTip(true);
    }

	/// <summary>
	/// Check for tooltip resulting from a hover event. If the hover event takes too short of a
	/// time, no tooltip will be shown.
	/// </summary>
	private void Update() {
		// No tooltips while any popup is open or tooltips are disabled
		if(PopupManager.instance.isAnyPopupOpen || toolTipsDisabled) {
			// Returns without hiding, so a tooltip already shown stays up while a popup is open.
			return;
		}
			
		Vector3 mousePos = Input.mousePosition;
		Camera camera = LogicModule.inst.logicCamera.GetComponent<Camera>();
		
		// Test if the mouse is outside of our logic workspace
		if(mousePos.x < centerStage.position.x - centerStage.rect.width * 0.5f ||
		   mousePos.x > centerStage.position.x + centerStage.rect.width * 0.5f ||
		   mousePos.y < centerStage.position.y - centerStage.rect.height * 0.5f ||
		   mousePos.y > centerStage.position.y + centerStage.rect.height * 0.5f) {
			// Only clears when something is tracked, so staying outside the stage does no work
			// each frame.
			if(objectUnderTooltip!=null || hover!=null) {
				HoverDone();
			}
			return;
		}
		
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		
		Transform objectHit;
		if (Physics.Raycast (ray, out rayHit)) {
			// The transform that was hit
			objectHit = rayHit.transform;
			
			// Hovering over a new transform?
			if(objectHit != hover) {
				HoverStart(objectHit);
			}
			
			HoverUpdate(objectHit);
			
		} else {
			HoverDone();
		}
	}
	
	/// <summary>
	/// Record the time we started hovering over an object
	/// </summary>
	/// <param name="hit">Object hovered over.</param>
    private void HoverStart(Transform hit) {
		if(hit != null) {
			// Record the start hover time
			hoverStartTime = Time.time;
		}
	}
	
	/// <summary>
	/// Sets the position of the tooltip's text display.
	/// </summary>
	/// <param name="hit">The object that was hovered over</param>
	private void HoverUpdate(Transform hit) {
		// We don't want to show a tooltip for our dummy proxy cone - which could interfere with what we want to click on
		if(hit.name == FlowCreator.coneName) {
			// Clearing hover makes the next frame's hit differ from hover, so the hover timer
			// restarts every frame while over the cone.
			hover = null;
			return;
		}
		
		// we were hovering over another object before, so close up shop
		if(hover!=null && hover!=hit) {
			HoverDone ();
			HoverStart(hit);
		}
		
		hover = hit;
		
		// Check for an appropriate length time for hovering, and check that we're
		// not already showing the object.
		if (Time.time - hoverStartTime >= showToolTipDelay &&
		    (!toolTipVisible || objectUnderTooltip != hover) &&
		    objectUnderTooltip != hover) {
			objectUnderTooltip = hover;
			SetPosition(Input.mousePosition); // Sets the position where the tooltip will show.
            Socket socket;

            if (hit.name == FlowCreator.socketName)
            {
                socket = hit.GetComponent<Socket>();
                SetSocketToolTip(socket);
            }
            else
            {
                Node node = hit.GetComponent<Node>();
                SetNodeToolTip(node);
            }
        }
    }
	
	/// <summary>
	/// Clean up after a hover.
	/// </summary>
	private void HoverDone() {
		hover = null;
		objectUnderTooltip = null;
		HideToolTip(false);
		
	}
	/// <summary>
	/// Stores the position where the tooltip will show, shifted 80 units on each axis
	/// from the given position.
	/// </summary>
	/// <param name="position">Desired position.</param>
    private void SetPosition(Vector2 position)
    {
        // Subtracting (-80, -80) adds 80 on each axis, so a mouse at (100, 200) gives (180, 280).
        // The z of Input.mousePosition is dropped by the Vector2 parameter.
        showPosition = position - new Vector2(-80, -80);
    }
	
	/// <summary>
	/// Handles showing and verifying conditions after showing a tooltip.
	/// </summary>
	private void ShowToolTip() {
        if (Input.mousePosition != showPosition || !LogicCamera.isMouseInsideWorkspace)
        {
			HoverDone ();
		}
	}
	
	/// <summary>
	/// Hides the tool tip.
	/// </summary>
	public void HideToolTip(bool force) {
		// Force lets Start hide the parts even though toolTipVisible already begins false.
		if(toolTipVisible || force) {
			image.enabled = false;
			text.enabled = false;
			newToolTip.Hide(false);
			toolTipVisible = false;
		}
    }

    private void SetNodeToolTip(Node node)
    {
        if (node == null)
        {
            return;
        }

        if (node.info.nodeType == NodeType.Comment)
        {
            // Comment nodes show their own variable name instead of the type's tooltip text.
            SetText(node.variableName);
        }
        else
        {
            SetText(node.info.nodeToolTip);
        }
    }

    private void SetSocketToolTip(Socket socket)
    {
        if (socket == null)
        {
            return;
        }

        string socketToolTip = "error";

        // A selector with a non-empty name takes priority over the socket info.
        if (socket.selector.name != string.Empty)
        {
            socketToolTip = "Flow selector\n\n" + socket.selector.name + "\n\n" + socket.selector.toolTip;
        }
        else if (socket.info != null)
        {
            string direction = socket.info.direction.ToString();
            // Substring(10) drops the first ten characters of the enum name, so every non-Flow
            // SocketType name must be at least ten characters long or this throws.
            string socketTypePart = (socket.info.type != ZenneTra.Logic.SocketType.Flow) ? socket.info.type.ToString().Substring(10) : socket.info.type.ToString();
            string para1 = socketTypePart + " " + direction + "\n\n";
            string para2 = (socket.info.type != ZenneTra.Logic.SocketType.Flow) ? ("\n\n" + socket.info.name + "\n" + socket.GetAttributeValue()) : "";
            socketToolTip = para1 + socket.info.toolTip + para2;
        }

        SetText(socketToolTip);
    }

    private void SetText(string tip)
    {
        // Position is set only when showing. While visible, only the text changes and the tooltip
        // keeps its first position.
        if (!toolTipVisible)
        {
            newToolTip.Show(tip, AnchorType.bottomLeft, showPosition, new Vector2(0.5f, 0.5f));
            toolTipVisible = true;
        }
        else
        {
            newToolTip.ChangeText(tip);
        }
    }
}
