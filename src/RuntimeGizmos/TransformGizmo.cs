// Stand-in for the runtime transform gizmo package's RuntimeGizmos.TransformGizmo, as the editor uses
// it (it lives here rather than with the other stand-ins because its members take the editor's own
// types). Nothing is drawn and no handle is dragged: it keeps its settings and its targets, the
// selected speakers, and answers from them which rotation axis they all allow and where the pivot is.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeGizmos
{
	/// <summary>
	/// Move, rotate and scale handles for the speakers selected in the editor.
	/// </summary>
	public class TransformGizmo : MonoBehaviour
	{
		public TransformType transformType = TransformType.Move;
		public TransformSpace space = TransformSpace.Global;
		public TransformPivot pivot = TransformPivot.Pivot;
		public ScaleType scaleType = ScaleType.FromPoint;

		/// <summary>Where the handles stand, set by SetPivotPoint.</summary>
		public Vector3 pivotPoint;

		readonly List<ObjectSpeaker> _targets = new List<ObjectSpeaker>();

		/// <summary>Speakers handled without being shown in the scene (nav cubes picked in a window).</summary>
		readonly List<ObjectSpeaker> _notShownTargets = new List<ObjectSpeaker>();

		public void AddObjectSpeaker(ObjectSpeaker speaker)
		{
			if (speaker != null && !_targets.Contains(speaker))
			{
				_targets.Add(speaker);
				SetPivotPoint();
			}
		}

		public void RemoveObjectSpeaker(ObjectSpeaker speaker)
		{
			if (_targets.Remove(speaker))
			{
				SetPivotPoint();
			}
		}

		public void AddNotShownSpeaker(ObjectSpeaker speaker)
		{
			if (speaker != null && !_notShownTargets.Contains(speaker))
			{
				_notShownTargets.Add(speaker);
				SetPivotPoint();
			}
		}

		public void RemoveNotShownSpeaker(ObjectSpeaker speaker)
		{
			if (_notShownTargets.Remove(speaker))
			{
				SetPivotPoint();
			}
		}

		/// <summary>
		/// Drops every target that is not a nav cube.
		/// </summary>
		public void ClearNonNavCubesTargets()
		{
			_targets.RemoveAll(t => !(t is NavcubeSpeaker));
			_notShownTargets.RemoveAll(t => !(t is NavcubeSpeaker));
			SetPivotPoint();
		}

		/// <summary>
		/// Turns the gizmo on or off (while a window blocks the editor).
		/// </summary>
		public void ChangeScriptState(bool state)
		{
			enabled = state;
		}

		/// <summary>
		/// Pivot: the first target's position; Center: the middle of all targets' positions.
		/// </summary>
		public void SetPivotPoint()
		{
			List<ObjectSpeaker> all = AllTargets();
			if (all.Count == 0)
			{
				return;
			}
			if (pivot == TransformPivot.Pivot)
			{
				pivotPoint = all[0].transform.position;
				return;
			}
			Vector3 sum = Vector3.zero;
			for (int i = 0; i < all.Count; i++)
			{
				sum += all[i].transform.position;
			}
			pivotPoint = sum / all.Count;
		}

		/// <summary>
		/// The rotation axis every target allows: Any when all allow any axis, one axis when they
		/// agree on it, None when they disagree or there is no target.
		/// </summary>
		public Axis GetAvailableRotateAxis()
		{
			List<ObjectSpeaker> all = AllTargets();
			if (all.Count == 0)
			{
				return Axis.None;
			}
			Axis result = Axis.Any;
			for (int i = 0; i < all.Count; i++)
			{
				Axis axis = all[i].AvailableRotateAxis;
				if (axis == Axis.Any)
				{
					continue;
				}
				if (result == Axis.Any)
				{
					result = axis;
				}
				else if (result != axis)
				{
					return Axis.None;
				}
			}
			return result;
		}

		List<ObjectSpeaker> AllTargets()
		{
			_targets.RemoveAll(t => t == null);
			_notShownTargets.RemoveAll(t => t == null);
			List<ObjectSpeaker> all = new List<ObjectSpeaker>(_targets);
			all.AddRange(_notShownTargets);
			return all;
		}
	}
}
