/*
 * Shares the cone setup of EnemyFOV: a ray count from ViewAngle and Resolution, cached directions
 * snapped to the step, and a compute buffer of angle and distance pairs pushed through a
 * MaterialPropertyBlock by a coroutine in play mode. Its DrawFieldOfView casts no rays. It writes
 * the radius, half the larger of the x and z world scales, as every entry's distance in world
 * units, and it sets PlayerIsVisible to false on each pass. There is no Awake, so the mask without
 * the player layer is built only in OnValidate.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class PlayerInHearingRange : MonoBehaviour
{
	[StructLayout(LayoutKind.Sequential)]
	public struct AngleDistanceBuffer
	{
		public float Angle;

		public float Distance;
	}

	public const int AngleDistanceBufferSize = 8;

	[Range(1f, 360f)]
	public float ViewAngle = 55f;

	[Range(0.02f, 4f)]
	public float Resolution = 1f;

	public LayerMask ObstacleMask;

	public float RayCastUpdateDelay = 0.015f;

	private float _previousRayCastUpdateDelay = float.MinValue;

	private Vector3 _angleInfo = default(Vector3);

	private LayerMask _obstacleMaskWithoutPlayer;

	private RaycastHit[] _hits = new RaycastHit[50];

	[HideInInspector]
	public int PlayerLayer;

	private MeshRenderer _meshR;

	private ComputeBuffer _angleDistanceBuffer;

	private AngleDistanceBuffer[] _angleDistanceBufferArray;

	private MaterialPropertyBlock _propertyBlock;

	private WaitForSeconds _rayCastUpdateDelayWait;

	private Coroutine _updateFOVCoroutine;

	private int _previousPointCount;

	private float _editorLastUpdateTime;

	private Vector3[] _cachedDirections;

	private bool _dataNeedsRecaching;

	private float _previousViewAngle;

	private float _previousGlobalRotationStep;

	private Color _firstColor;

	private Color _secondColor;

	public bool PlayerIsVisible { get; private set; }

	/// <summary>
	/// Same count rule: 55 degrees at Resolution 1 gives 56 rays, and any count below 3 is raised
	/// to 3.
	/// </summary>
	public int GetPointCount()
	{
		int pointCount = Mathf.RoundToInt(ViewAngle * Resolution) + 1;
		if (pointCount < 3)
		{
			pointCount = 3;
		}
		return pointCount;
	}

	/// <summary>
	/// Frees the old buffer, rebuilds the arrays and the property block, and reapplies the stored
	/// colors to the new block. _meshR must already be set.
	/// </summary>
	private void RecreateArrays(int pointCount)
	{
		if (_angleDistanceBuffer != null)
		{
			_angleDistanceBuffer.Release();
		}
		if (pointCount > 0)
		{
			_propertyBlock = new MaterialPropertyBlock();
			_angleDistanceBuffer = new ComputeBuffer(pointCount, AngleDistanceBufferSize);
			_cachedDirections = new Vector3[pointCount];
			_angleDistanceBufferArray = new AngleDistanceBuffer[pointCount];
			_angleDistanceBuffer.SetData(_angleDistanceBufferArray);
			_propertyBlock.SetBuffer("_AngleDistanceBuffer", _angleDistanceBuffer);
			_propertyBlock.SetFloat("_AngleDistanceBufferSize", pointCount);
			_meshR.SetPropertyBlock(_propertyBlock);
			_dataNeedsRecaching = true;
			SetFirstColor(_firstColor);
			SetSecondColor(_secondColor);
		}
		else
		{
			_angleDistanceBuffer = null;
		}
	}

	/// <summary>
	/// Builds the wait object at start unless the delay equals the last recorded one, then redraws
	/// and waits in a loop until stopped.
	/// </summary>
	private IEnumerator UpdateFOV()
	{
		if (RayCastUpdateDelay != _previousRayCastUpdateDelay)
		{
			_rayCastUpdateDelayWait = new WaitForSeconds(RayCastUpdateDelay);
		}
		while (true)
		{
			DrawFieldOfView();
			yield return _rayCastUpdateDelayWait;
		}
	}

	private void OnEnable()
	{
		// Fetched before RecreateArrays, which applies the property block to this renderer.
		_meshR = GetComponent<MeshRenderer>();
		int pointCount = GetPointCount();
		_previousPointCount = pointCount;
		RecreateArrays(pointCount);
		if (Application.isPlaying)
		{
			if (_updateFOVCoroutine != null)
			{
				StopCoroutine(_updateFOVCoroutine);
				_updateFOVCoroutine = null;
			}
			_updateFOVCoroutine = StartCoroutine(UpdateFOV());
		}
	}

	/// <summary>
	/// Frees the GPU buffer and stops the loop; OnEnable rebuilds both.
	/// </summary>
	private void OnDisable()
	{
		if (_angleDistanceBuffer != null)
		{
			_angleDistanceBuffer.Release();
		}
		if (_updateFOVCoroutine != null)
		{
			StopCoroutine(_updateFOVCoroutine);
			_updateFOVCoroutine = null;
		}
	}

	/// <summary>
	/// Redraws at most once per RayCastUpdateDelay of real time.
	/// </summary>
	private void UpdateEditor()
	{
		if (Time.realtimeSinceStartup > _editorLastUpdateTime + RayCastUpdateDelay)
		{
			_editorLastUpdateTime = Time.realtimeSinceStartup;
			DrawFieldOfView();
		}
	}

	/// <summary>
	/// Clamps inspector values to the ranges the drawing code assumes, then rebuilds the mask
	/// without the player layer.
	/// </summary>
	private void OnValidate()
	{
		if (ViewAngle < 1f)
		{
			ViewAngle = 1f;
		}
		if (ViewAngle > 360f)
		{
			ViewAngle = 360f;
		}
		if (Resolution < 0.02f)
		{
			Resolution = 0.02f;
		}
		else if (Resolution > 4f)
		{
			Resolution = 4f;
		}
		if (RayCastUpdateDelay < 0f)
		{
			RayCastUpdateDelay = 0f;
		}
		_obstacleMaskWithoutPlayer = (LayerMask)(ObstacleMask.value & ~(1 << PlayerLayer));
	}

	/// <summary>
	/// The color is stored first so that RecreateArrays can reapply it to a new property block.
	/// </summary>
	public void SetFirstColor(Color color)
	{
		_firstColor = color;
		_propertyBlock.SetColor("_FirstColor", color);
	}

	public void SetSecondColor(Color color)
	{
		_secondColor = color;
		_propertyBlock.SetColor("_SecondColor", color);
	}

	/// <summary>
	/// Clamps to 0..1 before passing the value to the shader; unlike EnemyFOV, the value is not
	/// kept.
	/// </summary>
	public void SetSecondColorDistance(float distance)
	{
		if (distance < 0f)
		{
			distance = 0f;
		}
		else if (distance > 1f)
		{
			distance = 1f;
		}
		_propertyBlock.SetFloat("_SecondColorDistance", distance);
	}

	private void DrawFieldOfView()
	{
		float yaw = base.transform.rotation.eulerAngles.y;
		int pointCount = GetPointCount();
		if (_previousPointCount != pointCount || _angleDistanceBuffer == null)
		{
			_previousPointCount = pointCount;
			RecreateArrays(pointCount);
		}
		if (_previousViewAngle != ViewAngle)
		{
			_previousViewAngle = ViewAngle;
			_dataNeedsRecaching = true;
		}
		float angleStep = ViewAngle / (pointCount - 1);
		// Snaps the start angle to a whole step, truncating toward zero: yaw 100 with ViewAngle 55
		// and step 1 gives 72.5, truncated to 72.
		float startAngle = (int)((yaw - ViewAngle * 0.5f) / angleStep) * angleStep;
		if (_previousGlobalRotationStep != startAngle)
		{
			_previousGlobalRotationStep = startAngle;
			_dataNeedsRecaching = true;
		}
		if (_dataNeedsRecaching)
		{
			_dataNeedsRecaching = false;
			for (int i = 0; i < pointCount; i++)
			{
				float angle = angleStep * i;
				angle += startAngle;
				// Wraps into 0..360: 370 becomes 10 and -5 becomes 355.
				if (angle >= 360f)
				{
					angle %= 360f;
				}
				if (angle < 0f)
				{
					angle += 360f;
				}
				_cachedDirections[i] = DirFromAngle(angle);
				_angleDistanceBufferArray[i].Angle = angle;
			}
			_angleInfo.x = _angleDistanceBufferArray[0].Angle;
			_angleInfo.y = _angleDistanceBufferArray[pointCount - 1].Angle;
			_angleInfo.z = angleStep;
		}
		Vector3 lossyScale = base.transform.lossyScale;
		float radius = Mathf.Max(lossyScale.z, lossyScale.x) * 0.5f;
		if (_angleDistanceBuffer != null)
		{
			PlayerIsVisible = false;
			for (int j = 0; j < pointCount; j++)
			{
				// Every entry gets the same, unnormalized radius: 3 for a scale of 6 on x and 2 on
				// z.
				_angleDistanceBufferArray[j].Distance = radius;
			}
			_angleDistanceBuffer.SetData(_angleDistanceBufferArray);
			_propertyBlock.SetVector("_AngleInfo", _angleInfo);
			_meshR.SetPropertyBlock(_propertyBlock);
		}
	}

	/// <summary>
	/// Returns the first obstacle's distance, or the full radius on a miss. If the first hit is on
	/// the player layer, it sets playerIsVisible and measures again with the player excluded.
	/// Trigger colliders follow the physics default here.
	/// </summary>
	private float ViewCast(int pointIndex, float viewRadius, out bool playerIsVisible)
	{
		playerIsVisible = false;
		RaycastHit hitInfo;
		Vector3 position = base.transform.position;
		if (Physics.Raycast(position, _cachedDirections[pointIndex], out hitInfo, viewRadius, ObstacleMask))
		{
			if (hitInfo.collider.gameObject.layer == PlayerLayer)
			{
				playerIsVisible = true;
				if (Physics.Raycast(position, _cachedDirections[pointIndex], out hitInfo, viewRadius, _obstacleMaskWithoutPlayer))
				{
					return hitInfo.distance;
				}
				return viewRadius;
			}
			return hitInfo.distance;
		}
		return viewRadius;
	}

	/// <summary>
	/// Angle 0 maps to +z and 90 to +x on the horizontal plane.
	/// </summary>
	public Vector3 DirFromAngle(float angleInDegrees)
	{
		return new Vector3(Mathf.Sin(angleInDegrees * ((float)System.Math.PI / 180f)), 0f, Mathf.Cos(angleInDegrees * ((float)System.Math.PI / 180f)));
	}
}
