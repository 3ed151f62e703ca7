using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ZenneTra.Logic
{
	/// <summary>
	/// A socket of a node in the logic editor: a flow in or out, a selector (a named flow out) or an attribute with its value.
	/// It sits on a pivot that turns it around its node, and keeps the connections that run from it and into it.
	/// A connection runs from its source (a flow out, an out or variable attribute) to its target (a flow in, an in or variable attribute).
	/// </summary>
	public class Socket : MonoBehaviour
	{
		#region values
		/// <summary>
		/// A socket's value, kept in the text form that is saved and shown.
		/// </summary>
		public abstract class AttributeData
		{
			public abstract string GetValue();
			// False when the text is no value of this kind (the value is left as it was)
			public abstract bool SetValue(string value);
			// Back to the value of an empty entry
			public abstract void ResetValue();
		}

		public class NumberData : AttributeData
		{
			public float number;
			public NumberData(float number) { this.number = number; }
			/// <summary>
			/// The invariant culture writes "1.5" on every machine, so saved numbers read back
			/// anywhere.
			/// </summary>
			public override string GetValue() { return number.ToString(CultureInfo.InvariantCulture); }
			public override bool SetValue(string value) { return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number); }
			public override void ResetValue() { number = 0f; }
		}

		public class TextData : AttributeData
		{
			public string text;
			public TextData(string text) { this.text = text; }
			public override string GetValue() { return text; }
			public override bool SetValue(string value) { text = value; return true; }
			public override void ResetValue() { text = string.Empty; }
		}

		public class FlagData : AttributeData
		{
			public bool flag;
			public FlagData(bool flag) { this.flag = flag; }
			/// <summary>
			/// Writes "True" or "False". bool.TryParse reads either case.
			/// </summary>
			public override string GetValue() { return flag.ToString(); }
			public override bool SetValue(string value) { return bool.TryParse(value, out flag); }
			public override void ResetValue() { flag = false; }
		}

		public class ObjectData : AttributeData
		{
			public Guid objectGuid;
			public ObjectData(Guid objectGuid) { this.objectGuid = objectGuid; }
			public override string GetValue() { return objectGuid.ToString(); }
			public override bool SetValue(string value) { return Guid.TryParse(value, out objectGuid); }
			public override void ResetValue() { objectGuid = Guid.Empty; }
		}

		public class VectorData : AttributeData
		{
			public Vector3 vector;
			public VectorData(Vector3 vector) { this.vector = vector; }
			/// <summary>
			/// Written as "(1, 2.5, 0)", the form ParseNumbers reads back.
			/// </summary>
			public override string GetValue() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", vector.x, vector.y, vector.z); }
			public override bool SetValue(string value)
			{
				float[] v = ParseNumbers(value, 3);
				if (v == null) return false;
				vector = new Vector3(v[0], v[1], v[2]);
				return true;
			}
			public override void ResetValue() { vector = Vector3.zero; }
		}

		public class ColorData : AttributeData
		{
			public Color color;
			public ColorData(Color color) { this.color = color; }
			public override string GetValue() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", color.r, color.g, color.b, color.a); }
			public override bool SetValue(string value)
			{
				float[] v = ParseNumbers(value, 4);
				if (v == null) return false;
				color = new Color(v[0], v[1], v[2], v[3]);
				return true;
			}
			public override void ResetValue() { color = Color.clear; }
		}

		// The id of an asset of the asset library
		public class AssetData : AttributeData
		{
			public string assetId;
			public AssetData(string assetId) { this.assetId = assetId; }
			public override string GetValue() { return assetId; }
			public override bool SetValue(string value) { assetId = value; return true; }
			public override void ResetValue() { assetId = string.Empty; }
		}

		// One of the values of the option list (metadata) that the socket's parameter names
		public class OptionsData : AttributeData
		{
			public string option;
			/// <summary>
			/// Null until set, and while null any text is taken. CreateAttribute sets none.
			/// </summary>
			public NodeLibraryEnumerable metadata;
			public OptionsData(string option) { this.option = option; }
			public override string GetValue() { return option; }
			public override bool SetValue(string value)
			{
				if (metadata != null && !metadata.GetValues().Contains(value)) return false;
				option = value;
				return true;
			}
			/// <summary>
			/// With a list, resets to the list's first value. Without one, resets to empty.
			/// </summary>
			public override void ResetValue() { option = metadata != null && metadata.GetValues().Count > 0 ? metadata.GetValues()[0] : string.Empty; }
		}

		// A value of any of the library's option lists
		public class EnumerableData : AttributeData
		{
			public string value;
			public EnumerableData(string value) { this.value = value; }
			public override string GetValue() { return value; }
			public override bool SetValue(string value) { this.value = value; return true; }
			public override void ResetValue() { value = string.Empty; }
		}

		// Reads "(a, b, c...)" into count numbers, or null
		static float[] ParseNumbers(string value, int count)
		{
			// "(1, 2.5, 0)" and "1,2.5,0" both give 1, 2.5, 0. NumberStyles.Float allows the
			// spaces. A wrong count or a non-number gives null.
			string[] parts = value.Trim().TrimStart('(').TrimEnd(')').Split(',');
			if (parts.Length != count) return null;
			float[] numbers = new float[count];
			for (int i = 0; i < count; i++)
			{
				if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])) return null;
			}
			return numbers;
		}

		// The value of an attribute of the given type read from its saved text; an empty text gives the type's empty value
		public static AttributeData CreateAttribute(string value, SocketType type)
		{
			AttributeData data;
			switch (type)
			{
				case SocketType.Attribute_Number: data = new NumberData(0f); break;
				case SocketType.Attribute_Text: data = new TextData(string.Empty); break;
				case SocketType.Attribute_Flag: data = new FlagData(false); break;
				case SocketType.Attribute_Object: data = new ObjectData(Guid.Empty); break;
				case SocketType.Attribute_Vector: data = new VectorData(Vector3.zero); break;
				case SocketType.Attribute_Color: data = new ColorData(Color.clear); break;
				case SocketType.Attribute_Asset: data = new AssetData(string.Empty); break;
				case SocketType.Attribute_Options: data = new OptionsData(string.Empty); break;
				case SocketType.Attribute_Enumerable: data = new EnumerableData(string.Empty); break;
				// Flow, Connection and Attribute sockets carry no value.
				default: throw new ArgumentException("A " + type + " socket carries no value");
			}
			// Bad text throws FormatException rather than loading the empty value in its place.
			if (!string.IsNullOrEmpty(value) && !data.SetValue(value))
			{
				throw new FormatException("'" + value + "' is no " + type + " value");
			}
			return data;
		}
		#endregion

		public AttributeInfo info;
		public SelectorInfo selector = new SelectorInfo { name = string.Empty, toolTip = string.Empty };
		public AttributeData data;
		public Guid guid;
		public float angle;

		public Transform origin;
		public TextMesh label;

		/// <summary>
		/// ConnectTo adds to outConnections, outCones and outConnectionSplines together, and to the
		/// target's inConnections and inCones.
		/// </summary>
		public List<Socket> inConnections = new List<Socket>();
		public List<Socket> outConnections = new List<Socket>();
		public List<Cone> inCones = new List<Cone>();
		public List<Cone> outCones = new List<Cone>();
		public List<SplinePathMeshBuilder> outConnectionSplines = new List<SplinePathMeshBuilder>();

		// The control point that follows this socket while a new connection is dragged from it
		public CurvySplineSegment activeSplineSegment;
		/// <summary>
		/// True while the socket is being turned around its node.
		/// </summary>
		public bool isDragAngle;

		private Node _node;
		private bool _showValue;
		private bool _isTouchDown;
		private Vector3 _touchDownPosition;

		public Node GetNode()
		{
			return _node;
		}

		internal void Setup(Node node, AttributeInfo socketInfo, float socketAngle)
		{
			_node = node;
			info = socketInfo;
			// Each setup makes a new guid, so a saved guid has to be set after this.
			guid = Guid.NewGuid();
			name = FlowCreator.socketName;
			// The socket's parent is its pivot. Turning the pivot moves the socket around the
			// node.
			transform.parent.name = FlowCreator.socketPivotName;
			SetAngle(socketAngle);
		}

		#region angle
		public void SetAngle(float socketAngle)
		{
			angle = socketAngle;
			transform.parent.localRotation = Quaternion.Euler(0f, 0f, angle);
		}

		// Turns the socket to the angle, on the node's steps
		public void UpdateAngle(float socketAngle)
		{
			// Snaps to whole steps. With a step of 15, 37 degrees becomes 30.
			SetAngle(Mathf.RoundToInt(socketAngle / Node.socketRotationStep) * Node.socketRotationStep);
		}

		// Turns the socket around its node towards the pointer
		public void DragForAngle()
		{
			isDragAngle = true;
			Vector3 pointer = LogicModule.inst.logicCamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
			Vector3 direction = pointer - _node.transform.position;
			// Atan2 gives -180 to 180 degrees, with 0 pointing along +x from the node's centre.
			UpdateAngle(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
			// Curves follow during the drag. Cones are refreshed only in DragForAngleEnd.
			_node.UpdateConnectedSplines();
		}

		public void DragForAngleEnd()
		{
			isDragAngle = false;
			LogicModule.inst.flowCreator.RefreshAllCones();
		}
		#endregion

		#region label
		public string GetAttributeValue()
		{
			// A connected attribute shows its first source's value, followed back along the chain.
			// A flow socket shows its own value.
			if (inConnections.Count > 0 && info.type != SocketType.Flow)
			{
				return inConnections[0].GetAttributeValue();
			}
			return data == null ? string.Empty : data.GetValue();
		}

		public void SetLabelText()
		{
			// A flow socket is labelled by its selector name. An attribute uses DisplayName, or
			// its name when that is empty.
			string socketName = info.type == SocketType.Flow ? selector.name : (string.IsNullOrEmpty(info.DisplayName) ? info.name : info.DisplayName);
			label.text = _showValue && data != null ? socketName + "\n" + GetAttributeValue() : socketName;
		}

		public void ShowAttributeValue(bool show)
		{
			_showValue = show;
			SetLabelText();
		}

		// A socket that depends on another one's value is shown only while that value is chosen
		public void ToggleActiveByDpendency(bool active)
		{
			gameObject.SetActive(active);
		}
		#endregion

		#region connections
		// Whether another connection may start or end here: a flow out and an in attribute take only one
		public bool ConnectionIsAvailable()
		{
			if (info.type == SocketType.Flow)
			{
				// A flow in takes any number of connections and a flow out only one. An out or
				// variable attribute feeds any number, and an in attribute takes one.
				return info.direction == SocketDirection.In || outConnections.Count == 0;
			}
			return info.direction != SocketDirection.In || inConnections.Count == 0;
		}

		// Whether a connection dragged from this socket (its end at targetSegment) can be made with the other socket
		public bool IsCanConnect(Socket other, CurvySplineSegment targetSegment)
		{
			if (targetSegment == null || other == null || other.GetNode() == _node)
			{
				return false;
			}

			Socket source = SourceOf(this, other);
			Socket target = source == this ? other : this;
			// Only one connection per pair, whichever way it runs.
			if (source.outConnections.Contains(target) || target.outConnections.Contains(source))
			{
				return false;
			}

			if (info.type == SocketType.Flow || other.info.type == SocketType.Flow)
			{
				return info.type == other.info.type && source.info.direction == SocketDirection.Out && target.info.direction == SocketDirection.In && source.ConnectionIsAvailable();
			}

			bool sameKind = info.type == other.info.type && (info.type != SocketType.Attribute_Asset || info.parameter == other.info.parameter);
			// Options and enumerable sockets connect to each other, including options sockets with
			// different lists.
			bool optionKind = (info.type == SocketType.Attribute_Options || info.type == SocketType.Attribute_Enumerable) && (other.info.type == SocketType.Attribute_Options || other.info.type == SocketType.Attribute_Enumerable);
			return (sameKind || optionKind) && source.info.direction != SocketDirection.In && target.info.direction != SocketDirection.Out && target.ConnectionIsAvailable();
		}

		// An in socket takes from the other, an out socket gives to it; between two variables the connection runs from the first
		static Socket SourceOf(Socket a, Socket b)
		{
			// For In with Out, or Variable with Out, b is the source. For Variable with In, a is
			// the source. For two variables, a is. Out with Out gives a, and IsCanConnect then
			// rejects the pair because the target is Out.
			if (a.info.direction == SocketDirection.In || (a.info.direction == SocketDirection.Variable && b.info.direction == SocketDirection.Out))
			{
				return b;
			}
			return a;
		}

		/// <summary>
		/// Checks only for this exact connection already existing. The rules in IsCanConnect are
		/// not applied here.
		/// </summary>
		public void ConnectTo(Socket other)
		{
			Socket source = SourceOf(this, other);
			Socket target = source == this ? other : this;
			if (source.outConnections.Contains(target))
			{
				return;
			}

			FlowCreator flowCreator = LogicModule.inst.flowCreator;
			CurvySpline spline = CurvySpline.Create();
			spline.Interpolation = CurvyInterpolation.Bezier;
			spline.transform.parent = flowCreator.curves;
			// Two control points, one for each end.
			spline.Add().transform.localScale = flowCreator.splineScale;
			spline.Add().transform.localScale = flowCreator.splineScale;

			SplinePathMeshBuilder pipe = SplinePathMeshBuilder.Create();
			pipe.transform.parent = flowCreator.curves;
			pipe.ScaleModifier = SplinePathMeshBuilder.MeshScaleModifier.ControlPoint;
			pipe.Spline = spline;
			// Flow connections and value connections get different materials.
			pipe.GetComponent<MeshRenderer>().material = source.info.type == SocketType.Flow ? flowCreator.splineMaterialFlow : flowCreator.splineMaterialVariable;

			Cone cone = Cone.CreateCone(source, target, spline, pipe);
			source.outConnections.Add(target);
			source.outCones.Add(cone);
			source.outConnectionSplines.Add(pipe);
			target.inConnections.Add(source);
			target.inCones.Add(cone);
			// Both sockets' lists are filled before the curve is laid.
			UpdateSpline(cone);

			if (Toolbox.showAttributeValues)
			{
				// The target may now show its source's value instead of its own.
				target.GetNode().UpdateAttributeValues();
			}
		}

		// Lays a connection's curve from its source's origin to its target's, with the cone half way
		internal static void UpdateSpline(Cone cone)
		{
			List<CurvySplineSegment> points = cone.spline.ControlPoints;
			points[0].Position = cone.inSocket.origin.position;
			points[points.Count - 1].Position = cone.outSocket.origin.position;
			SwitchCurveSide(points[points.Count - 1], points[0]);
			cone.PositionOnSpline();
		}

		// Turns the ends of a connection's curve to face along it, from the source's end to the target's
		public static void SwitchCurveSide(CurvySplineSegment targetEnd, CurvySplineSegment sourceEnd)
		{
			// Both ends get the same rotation, with local +x running from the source end to the
			// target end.
			Quaternion along = Quaternion.FromToRotation(Vector3.right, targetEnd.Position - sourceEnd.Position);
			targetEnd.transform.rotation = along;
			sourceEnd.transform.rotation = along;
		}
		#endregion

		#region input
		public bool isTouchDown
		{
			get { return _isTouchDown; }
			set
			{
				// Setting the same state again does nothing, so a repeated release cannot open the
				// editor twice.
				if (_isTouchDown == value)
				{
					return;
				}
				_isTouchDown = value;
				// A press records where it happened. A release within clickTolerance of it counts
				// as a click, and squares are compared to avoid a square root.
				if (value)
				{
					_touchDownPosition = Input.mousePosition;
				}
				else if ((Input.mousePosition - _touchDownPosition).sqrMagnitude < Node.clickTolerance * Node.clickTolerance)
				{
					OpenForEdit();
				}
			}
		}

		// A click on a value that is not taken from a connection opens the value's editor
		void OpenForEdit()
		{
			// Out attributes, and values fed by a connection, are not edited here.
			if (data == null || info.direction == SocketDirection.Out || inConnections.Count > 0)
			{
				return;
			}

			LogicCamera logicCamera = LogicModule.inst.logicCamera;
			switch (info.type)
			{
				case SocketType.Attribute_Flag: _node.OpenInput(logicCamera.InputTogglePrefab, this); break;
				case SocketType.Attribute_Vector: _node.OpenInput(logicCamera.InputVectorPrefab, this); break;
				case SocketType.Attribute_Object: _node.OpenInput(logicCamera.InputObjectPrefab, this); break;
				case SocketType.Attribute_Asset: _node.OpenInput(logicCamera.InputAssetPrefab, this); break;
				case SocketType.Attribute_Options: _node.OpenInput(logicCamera.InputOptionsPrefab, this); break;
				case SocketType.Attribute_Enumerable: _node.OpenInput(logicCamera.InputEnumerablePrefab, this); break;
				case SocketType.Attribute_Color: _node.OpenInput(logicCamera.InputColorPrefab, this); break;
				// Numbers, text and any other type use the text input.
				default: _node.OpenInput(logicCamera.InputTextPrefab, this); break;
			}
		}
		#endregion

		internal SocketData SaveSocketData()
		{
			SocketData socketData = new SocketData();
			socketData.guid = guid;
			socketData.attributeName = info.name;
			// A flow socket saves its selector name instead, or null when it has none.
			socketData.data = data != null ? data.GetValue() : (string.IsNullOrEmpty(selector.name) ? null : selector.name);
			socketData.angle = angle;
			// Each connection is saved at both ends. The source lists the target in outGuids, and
			// the target lists the source in inGuids.
			foreach (Socket socket in inConnections)
			{
				socketData.inGuids.Add(socket.guid);
			}
			foreach (Socket socket in outConnections)
			{
				socketData.outGuids.Add(socket.guid);
			}
			return socketData;
		}

		// Removes the socket with its connections
		internal void Remove()
		{
			// Loops over copies so that the lists may change while connections are deleted.
			foreach (Cone cone in new List<Cone>(inCones))
			{
				cone.DeleteConnection();
			}
			foreach (Cone cone in new List<Cone>(outCones))
			{
				cone.DeleteConnection();
			}
			// Destroys the pivot, which takes the socket with it.
			Destroy(transform.parent.gameObject);
		}
	}
}
