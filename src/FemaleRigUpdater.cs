using System.Collections.Generic;
using UnityEngine;
public class FemaleRigUpdater : MonoBehaviour
{
	public List<string> BonesName;
	public List<Transform> BonesToBeUpdated;
	public List<Vector3> OffsetValues;

	public CharacterEquipment Eq;

	// Weapon fix adjustments: Rotation
	public Quaternion WeaponRotationFix = Quaternion.identity;

	// Weapon fix adjustments: Position
	public Vector3 WeaponPositionFix = Vector3.zero;

	public Transform WeaponBone;

	/// <summary>
	/// Paired by index with AllDefaultBoneNames, so both lists must keep the same order and length.
	/// </summary>
	public List<Vector3> AllDefaultPositions = new List<Vector3>()
	 {
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 0),
		new Vector3(-0.03874635f, 0f, -0.00050002f),
		new Vector3(-0.00650428f, 0f, -0.00000001f),
		new Vector3(-0.00650425f, 0f, 0f),
		new Vector3(-0.00744711f, 0f, -0.00000001f),
		new Vector3(-0.00356131f, -0.00212826f, -0.00036383f),
		new Vector3(-0.00435867f, -0.00000001f, 0f),
		new Vector3(-0.00996115f, 0f, 0f),
		new Vector3(-0.0095537f, 0.00000001f, 0.00000001f),
		new Vector3(-0.00300511f, 0.00083615f, -0.00092833f),
		new Vector3(-0.0008694f, -0.00095547f, -0.0007383f),
		new Vector3(-0.00128994f, 0f, 0f),
		new Vector3(-0.00275222f, -0.00131152f, -0.0001964f),
		new Vector3(-0.00136598f, 0f, 0f),
		new Vector3(-0.00256771f, 0.00046131f, 0.0002189f),
		new Vector3(-0.0014022f, 0f, 0f),
		new Vector3(-0.00356131f, 0.00212826f, -0.00036383f),
		new Vector3(-0.00435869f, 0f, 0f),
		new Vector3(-0.00996124f, 0f, 0f),
		new Vector3(-0.00955365f, 0f, 0f),
		new Vector3(-0.00284384f, -0.00086272f, -0.00128009f),
		new Vector3(-0.00086929f, 0.00095542f, -0.00073833f),
		new Vector3(-0.00128992f, 0f, 0f),
		new Vector3(-0.00275212f, 0.00131148f, -0.00019642f),
		new Vector3(-0.00136598f, 0f, 0f),
		new Vector3(-0.00256772f, -0.00046131f, 0.00021888f),
		new Vector3(-0.00140221f, 0f, 0f),
		new Vector3(-0.00769944f, 0f, 0f),
		new Vector3(-0.00298145f, 0f, 0f),
		new Vector3(-0.00939072f, 0f, -0.00465268f),
		new Vector3(0.00070795f, -0.0242551f, -0.00042564f),
		new Vector3(-0.00676562f, -0.00306885f, 0.00017332f),
		new Vector3(-0.0139161f, 0f, 0f),
		new Vector3(-0.01498133f, 0f, 0.00000008f),
		new Vector3(-0.00592453f, 0f, -0.00000001f),
		new Vector3(-0.00676562f, 0.00306885f, 0.00017332f),
		new Vector3(-0.01391628f, 0f, 0f),
		new Vector3(-0.01498127f, -0.00000001f, 0.00000007f),
		new Vector3(-0.00592452f, 0.00000001f, -0.00000001f)
	 };

	public List<string> AllDefaultBoneNames = new List<string>()
	{
		"rig_01",
		"baza",
		"Bone",
		"Bone_001",
		"Bone_003",
		"Bone_004",
		"bark_L",
		"ramie_L",
		"przedramie_L",
		"dlon_L",
		"bron_hand_L",
		"kciuk_1_L",
		"kciuk_2_L",
		"palec_1_1_L",
		"palec_1_2_L",
		"palec_3_1_L",
		"palec_3_2_L",
		"bark_R",
		"ramie_R",
		"przedramie_R",
		"dlon_R",
		"bron_hand_R",
		"kciuk_1_R",
		"kciuk_2_R",
		"palec_1_1_R",
		"palec_1_2_R",
		"palec_3_1_R",
		"palec_3_2_R",
		"szyja",
		"glowa",
		"glowa_pioro",
		"bron_L",
		"udo_L",
		"lydka_L",
		"stopa_L",
		"stopa_palce_L",
		"udo_R",
		"lydka_R",
		"stopa_R",
		"stopa_palce_R",
	};

	public void ResetToDefaultPositions()
	{
		for (int i = 0; i < BonesToBeUpdated.Count; i++)
		{
			for (int j = 0; j < AllDefaultBoneNames.Count; j++)
			{
				// BonesName is indexed like BonesToBeUpdated and must be at least as long. The
				// first matching name wins.
				if(BonesName[i] == AllDefaultBoneNames[j])
				{
					BonesToBeUpdated[i].localPosition = AllDefaultPositions[j];
					break;
				}
			}
		}
	}

	public void Update()
	{
		if (Eq == null) {
			return;
		}

		// Rigs are expensive, and especially updating rigs while they are not in view is VERY expensive. Do not update rig in such situations.
		if (Eq.FakeSmr == null || Eq.FakeSmr.isVisible) {
			// If animating with physics, do not update here
			if(Eq.Animator.updateMode == AnimatorUpdateMode.AnimatePhysics) {
				// In physics mode the reset happens in FixedUpdate, so a second reset here is
				// skipped.
				return;
			}

			// Ping rig settings update
			ResetToDefaultPositions();
		}
	}

	public void FixedUpdate()
	{
		if (Eq == null) {
			return;
		}

		// Rigs are expensive, and especially updating rigs while they are not in view is VERY expensive. Do not update rig in such situations.
		if (Eq.FakeSmr == null || Eq.FakeSmr.isVisible) {
			_updated = true;
			// If animating with physics, update in the fixed step
			if(Eq.Animator.updateMode == AnimatorUpdateMode.AnimatePhysics) {
				// Ping rig settings update
				ResetToDefaultPositions();
			}
		}
	}

	private bool _updated = false;
	public void LateUpdate()
	{
		if(Eq == null) {
			return;
		}

		// Rigs are expensive, and especially updating rigs while they are not in view is VERY expensive. Do not update rig in such situations.
		if (Eq.FakeSmr == null || Eq.FakeSmr.isVisible) {
			// If not animating with physics, mark as updated since the reset happens every frame
			if(Eq.Animator.updateMode != AnimatorUpdateMode.AnimatePhysics) {
				_updated = true;
			}

			// In physics mode this runs only after a frame with at least one fixed step. Several
			// fixed steps still give one subtraction, because each reset restores the same
			// defaults.
			if(!_updated) {
				return;
			}

			_updated = false;

			// Resetting additions
			for (int i = 0; i < BonesToBeUpdated.Count; i++)
			{
				// Offsets are subtracted from whatever the reset left, so each subtraction must
				// follow a reset. A bone whose name matched no default is not reset and loses its
				// offset again on every pass. OffsetValues is indexed like BonesToBeUpdated and
				// must be at least as long.
				BonesToBeUpdated[i].localPosition = BonesToBeUpdated[i].localPosition - OffsetValues[i];
			}

			// Weapon fix
			if(WeaponBone != null)
			{
				// Right-multiplying turns the bone about its own axes. The position fix is
				// subtracted, not added.
				WeaponBone.localRotation = WeaponBone.localRotation * WeaponRotationFix;
				WeaponBone.localPosition = WeaponBone.localPosition - WeaponPositionFix;
			}
		}
	}

	private void OnDisable()
	{
		// Puts the listed bones back to their defaults so no subtracted offsets stay on them while
		// the component is off.
		ResetToDefaultPositions();
	}
}
