using UnityEngine;
using ZenneTra.Logic;

/// <summary>
/// The cone half way along a connection's curve, pointing from the connection's source (inSocket) to its target (outSocket).
/// It is what the user clicks to select a connection, and it owns the connection's curve and pipe.
/// </summary>
public class Cone : MonoBehaviour
{
	public Socket inSocket;
	public Socket outSocket;
	public CurvySpline spline;
	public SplinePathMeshBuilder pipe;

	private bool _isSelect;

	public bool isSelect
	{
		get { return _isSelect; }
		set
		{
			_isSelect = value;
			// The material is reset on every set, even when the value has not changed.
			if (_isSelect)
			{
				SetMaterialSelected();
			}
			else
			{
				SetMaterialUnselected();
			}
		}
	}

	public static Cone CreateCone(Socket inSocket, Socket outSocket, CurvySpline spline, SplinePathMeshBuilder pipe)
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		Cone cone = Instantiate(flowCreator.conePrefab).GetComponent<Cone>();
		cone.name = FlowCreator.coneName;
		cone.transform.SetParent(flowCreator.cones, false);
		cone.inSocket = inSocket;
		cone.outSocket = outSocket;
		cone.spline = spline;
		cone.pipe = pipe;
		// A cone with no source socket gets no material, because the material depends on
		// inSocket's type.
		if (inSocket != null)
		{
			cone.SetMaterialUnselected();
		}
		return cone;
	}

	public static Cone FindConeBetweenSockets(Socket a, Socket b)
	{
		// Both directions are checked: a to b through a's out cones, then b to a through a's in
		// cones.
		foreach (Cone cone in a.outCones)
		{
			if (cone.outSocket == b)
			{
				return cone;
			}
		}
		foreach (Cone cone in a.inCones)
		{
			if (cone.inSocket == b)
			{
				return cone;
			}
		}
		return null;
	}

	public void PositionOnSpline()
	{
		// 0.5 is the middle of the curve; the cone's up axis is turned along the tangent there.
		transform.position = spline.Interpolate(0.5f);
		transform.rotation = Quaternion.FromToRotation(Vector3.up, spline.GetTangent(0.5f));
	}

	// The look of a connection being dragged: valid (1), invalid (-1) or not over a socket (0); gives the material for its pipe
	public Material SetMaterial(int isConnectionAvailable, bool isFlow)
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		Material material;
		if (isConnectionAvailable > 0)
		{
			material = flowCreator.splineMaterialValid;
		}
		else if (isConnectionAvailable < 0)
		{
			material = flowCreator.splineMaterialInvalid;
		}
		else
		{
			material = isFlow ? flowCreator.splineMaterialFlowSelected : flowCreator.splineMaterialVariableSelected;
		}
		SetMaterial(material);
		return material;
	}

	public void SetMaterial(Material material)
	{
		GetComponent<MeshRenderer>().material = material;
	}

	public void SetMaterialSelected()
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		// The material follows the source socket's type, so inSocket must be set.
		SetConnectionMaterial(inSocket.info.type == SocketType.Flow ? flowCreator.splineMaterialFlowSelected : flowCreator.splineMaterialVariableSelected);
	}

	public void SetMaterialUnselected()
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		SetConnectionMaterial(inSocket.info.type == SocketType.Flow ? flowCreator.splineMaterialFlow : flowCreator.splineMaterialVariable);
	}

	void SetConnectionMaterial(Material material)
	{
		SetMaterial(material);
		// Cone and pipe get the same material, so both show the same state.
		pipe.GetComponent<MeshRenderer>().material = material;
	}

	// Removes the connection from its two sockets, with its curve, pipe and cone
	public void DeleteConnection()
	{
		// outCones, outConnections and outConnectionSplines are parallel lists; the cone's index
		// removes the matching entry from each, so they must stay in step. The cone must be in
		// both sockets' lists, because an index of -1 makes RemoveAt throw.
		int index = inSocket.outCones.IndexOf(this);
		inSocket.outCones.RemoveAt(index);
		inSocket.outConnections.RemoveAt(index);
		inSocket.outConnectionSplines.RemoveAt(index);

		// inCones and inConnections are parallel lists in the same way.
		index = outSocket.inCones.IndexOf(this);
		outSocket.inCones.RemoveAt(index);
		outSocket.inConnections.RemoveAt(index);

		// The cone owns its pipe and curve, so they are destroyed with it.
		Destroy(pipe.gameObject);
		spline.Destroy();
		Destroy(gameObject);
	}
}
