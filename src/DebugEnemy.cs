/*
 * Draws per-enemy debug overlays, but only in the editor or with the console command-line
 * argument. Inspector booleans act as one-shot triggers that reset themselves. Debug collects
 * every EnemyAi in the scene, DebugStates attaches a label and sight-range circles to each
 * collected enemy, and ClearMe destroys all overlays and forgets the enemies. Each frame, the
 * label of every living tracked enemy is rewritten with its action and sight values, and Clear
 * also runs when a scavenge ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugEnemy : MonoBehaviour
{
	public bool Debug;

	public bool DebugStates;

	public bool ClearMe;

	/// <summary>
	/// Inspector colors are copied by value into the circle settings in Start, so later edits do
	/// not reach the settings or existing circles.
	/// </summary>
	public Color TrueSight;

	public Color MaxRange;

	public Color FarNight;

	public Color CloseNight;

	public Color FarSide;

	public Color CloseSide;

	public Color FarBack;

	public Color CloseBack;

	/// <summary>
	/// Label settings keyed by overlay type; only AgroLabel is defined.
	/// </summary>
	private Dictionary<EnemyDebugCircleTypes, EnemyDebugLabelValuesCollection> _labels;

	/// <summary>
	/// Circle settings keyed by overlay type; they are built in Start only under the editor or
	/// console condition, which Update also checks before using them.
	/// </summary>
	private Dictionary<EnemyDebugCircleTypes, EnemyDebugCircleValuesCollection> _noAgroCircles;

	/// <summary>
	/// Tracked enemies keyed by the EnemyAi's GetHashCode, so collecting again skips ones already
	/// held.
	/// </summary>
	private Dictionary<int, EnemyDebugValues> _enemies;

	public DebugEnemy()
	{
		_labels = new Dictionary<EnemyDebugCircleTypes, EnemyDebugLabelValuesCollection>
		{
			{
				EnemyDebugCircleTypes.AgroLabel,
				new EnemyDebugLabelValuesCollection
				{
					Offset = new Vector3(0f, 20f),
					Bold = true
				}
			}
		};
		_enemies = new Dictionary<int, EnemyDebugValues>();
	}

	private void Start()
	{
		if (Application.isEditor || CommandLineArgs.HasArg(CommandLineArgs.Console))
		{
			int farSidesAngle = 80;
			// With an 80 degree side arc this is (int)(135 - 40) = 95, so both clockwise side
			// circles start at 95 degrees and span 80.
			int closeSidesStartingAngle = (int)(135.0 - farSidesAngle / 2.0);
			_noAgroCircles = new Dictionary<EnemyDebugCircleTypes, EnemyDebugCircleValuesCollection>
			{
				{
					EnemyDebugCircleTypes.TrueSight,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 0,
						Angle = 360,
						Offset = new Vector3(0f, 2.5f),
						Color = TrueSight
					}
				},
				{
					EnemyDebugCircleTypes.MaxRange,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 0,
						Angle = 360,
						Offset = new Vector3(0f, 2.5f),
						Color = MaxRange
					}
				},
				{
					EnemyDebugCircleTypes.FarFront,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 0,
						Angle = 110,
						Offset = new Vector3(0f, 2.5f),
						Color = FarNight
					}
				},
				{
					EnemyDebugCircleTypes.CloseFront,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 0,
						Angle = 110,
						Offset = new Vector3(0f, 2.5f),
						Color = CloseNight
					}
				},
				{
					EnemyDebugCircleTypes.FarSideClockwise,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = closeSidesStartingAngle,
						Angle = farSidesAngle,
						Offset = new Vector3(0f, 2.5f),
						Color = FarSide
					}
				},
				{
					EnemyDebugCircleTypes.CloseSideClockwise,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = closeSidesStartingAngle,
						Angle = farSidesAngle,
						Offset = new Vector3(0f, 2.5f),
						Color = CloseSide
					}
				},
				{
					EnemyDebugCircleTypes.FarSideCounterClockwise,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 255,
						Angle = farSidesAngle,
						Offset = new Vector3(0f, 2.5f),
						Color = FarSide
					}
				},
				{
					EnemyDebugCircleTypes.CloseSideCounterClockwise,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 255,
						Angle = farSidesAngle,
						Offset = new Vector3(0f, 2.5f),
						Color = CloseSide
					}
				},
				{
					EnemyDebugCircleTypes.FarBack,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 180,
						Angle = 90,
						Offset = new Vector3(0f, 2.5f),
						Color = FarBack
					}
				},
				{
					EnemyDebugCircleTypes.CloseBack,
					new EnemyDebugCircleValuesCollection
					{
						StartAngle = 180,
						Angle = 90,
						Offset = new Vector3(0f, 2.5f),
						Color = CloseBack
					}
				}
			};
			StaticTagFinder.ScavengeManager.OnScavengeEnded += Clear;
		}
	}

	private void Update()
	{
		if (!Application.isEditor && !CommandLineArgs.HasArg(CommandLineArgs.Console))
		{
			return;
		}
		if (Debug)
		{
			// Resetting the flag makes each tick of the checkbox collect only once.
			Debug = false;
			EnemyAi[] sceneEnemies = FindObjectsOfType<EnemyAi>();
			foreach (EnemyAi ai in sceneEnemies)
			{
				if (!_enemies.ContainsKey(ai.GetHashCode()))
				{
					_enemies.Add(ai.GetHashCode(), new EnemyDebugValues
					{
						EnemyAi = ai
					});
				}
			}
		}
		if (DebugStates)
		{
			DebugStates = false;
			SetNoAgroCirclesRanges();
			foreach (KeyValuePair<int, EnemyDebugValues> enemy in _enemies)
			{
				// A fresh child at the enemy's origin holds this pass's overlays, so they move and
				// turn with the enemy.
				GameObject parent = new GameObject();
				parent.transform.parent = enemy.Value.EnemyAi.transform;
				parent.transform.localPosition = Vector3.zero;
				parent.transform.localRotation = Quaternion.identity;
				foreach (KeyValuePair<EnemyDebugCircleTypes, EnemyDebugLabelValuesCollection> label in _labels)
				{
					// Existing entries are kept, so repeating DebugStates adds only missing
					// overlays.
					if (!enemy.Value.Debugs.ContainsKey(label.Key))
					{
						EnemyDebugLabelValuesCollection labelValues = label.Value;
						GameObject debug = UiDebugStickLabel.Instance.AddText(labelValues.Value, parent, Color.red, labelValues.Offset, 20, labelValues.Bold);
						enemy.Value.Debugs.Add(label.Key, debug);
					}
				}
				foreach (KeyValuePair<EnemyDebugCircleTypes, EnemyDebugCircleValuesCollection> circle in _noAgroCircles)
				{
					if (!enemy.Value.Debugs.ContainsKey(circle.Key))
					{
						EnemyDebugCircleValuesCollection circleValues = circle.Value;
						GameObject circleDebug = UiDebugStickLabel.Instance.DrawCircleAroundObject(parent.transform, circleValues.Range, circleValues.StartAngle, circleValues.Angle, circleValues.Color, circleValues.Offset);
						enemy.Value.Debugs.Add(circle.Key, circleDebug);
					}
				}
			}
		}
		foreach (KeyValuePair<int, EnemyDebugValues> values in _enemies)
		{
			// Destroyed enemies convert to false and are skipped, but they stay tracked until
			// Clear.
			if ((bool)values.Value.EnemyAi)
			{
				// Each tracked enemy needs its AgroLabel entry from DebugStates and must be an
				// EnemyPatrolFight, or the cast throws; the tp line shows the square root of the
				// stored squared distance, e.g. 400 shows 20.
				UiDebugStickLabel.Instance.EditText(values.Value.Debugs[EnemyDebugCircleTypes.AgroLabel].gameObject.GetInstanceID(), values.Value.EnemyAi.AiStateMachine.Action + "\n see: " + ((EnemyPatrolFight)values.Value.EnemyAi)._seePlayer + "\n lp: " + ((EnemyPatrolFight)values.Value.EnemyAi)._distanceToLastOpponentLocation + "\n tp: " + Mathf.Sqrt(((EnemyPatrolFight)values.Value.EnemyAi)._squeredDistanceToPlayer) + "\n ID: " + ((EnemyPatrolFight)values.Value.EnemyAi).Id);
			}
		}
		if (ClearMe)
		{
			ClearMe = false;
			Clear();
		}
	}

	private void SetNoAgroCirclesRanges()
	{
		// Only the eight directional circles take ranges from EnemyController here; the clockwise
		// and counter-clockwise side circles share the same far and close ranges.
		_noAgroCircles[EnemyDebugCircleTypes.FarFront].Range = StaticTagFinder.EnemyController.FarFrontSight;
		_noAgroCircles[EnemyDebugCircleTypes.CloseFront].Range = StaticTagFinder.EnemyController.CloseFrontSight;
		_noAgroCircles[EnemyDebugCircleTypes.FarSideClockwise].Range = StaticTagFinder.EnemyController.FarSidesSight;
		_noAgroCircles[EnemyDebugCircleTypes.CloseSideClockwise].Range = StaticTagFinder.EnemyController.CloseSidesSight;
		_noAgroCircles[EnemyDebugCircleTypes.FarSideCounterClockwise].Range = StaticTagFinder.EnemyController.FarSidesSight;
		_noAgroCircles[EnemyDebugCircleTypes.CloseSideCounterClockwise].Range = StaticTagFinder.EnemyController.CloseSidesSight;
		_noAgroCircles[EnemyDebugCircleTypes.FarBack].Range = StaticTagFinder.EnemyController.FarBackSight;
		_noAgroCircles[EnemyDebugCircleTypes.CloseBack].Range = StaticTagFinder.EnemyController.CloseBackSight;
	}

	public void Clear()
	{
		// Overlays are gathered first and then destroyed, and the enemy list is emptied, so a
		// later Debug trigger collects from scratch.
		List<GameObject> debugs = new List<GameObject>();
		foreach (KeyValuePair<int, EnemyDebugValues> value in _enemies)
		{
			foreach (KeyValuePair<EnemyDebugCircleTypes, GameObject> debug in value.Value.Debugs)
			{
				debugs.Add(debug.Value);
			}
		}
		for (int i = 0; i < debugs.Count; i++)
		{
			UnityEngine.Object.Destroy(debugs[i]);
		}
		_enemies.Clear();
	}
}
