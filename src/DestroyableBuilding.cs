using UnityEngine;

public class DestroyableBuilding : InteractiveObjectBase
{
	public Transform AttackPoint;

	public bool CanBeAttackedByEnemy;

	public float Health = 0;
	public float MaxHealth = 100;

	public float HealthPercent
	{
		get
		{
			// Example: Health 30 and MaxHealth 120 give 25.
			return Health / MaxHealth * 100;
		}
	}

	public bool IsDestroyed { get; protected set; }

	public float MissingHealth
	{
		get { return MaxHealth - Health; }
	}
	public float MissingHealthInPercent
	{
		get { return 100 - HealthPercent; }
	}
	public bool HaveFullHp
	{
		get { return HealthPercent >= 100; }
	}

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		return false;
	}

	/// <summary>
	/// Example: MaxHealth 200, Health 50 and a value of 80 give -30, which is -15% and clamps to 0,
	/// so the building is destroyed.
	/// </summary>
	public virtual void LowerHealth(float value)
	{
		Health -= value;
		UpdateHealthPercent(Health / MaxHealth * 100);
	}

	public virtual void UpdateHealthPercent(float value)
	{
		value = Mathf.Clamp(value, 0, 100);

		Health = value / 100 * MaxHealth;

		if (Building != null)
		{
			StaticTagFinder.TodoManager.OnBuildingHealthChanged(Building.BuildingId);
		}
		
		if(Health <= 0)
		{
			SetBuildingDestroyed();
			BreakWork();
		}
	}

	public virtual void SetBuildingDestroyed()
	{
		IsDestroyed = true;
		gameObject.SetActive(false);

		if (Building != null)
		{
			for (int i = 0; i < Building.InteractiveObjects.Count; i++)
			{
				if (Building.InteractiveObjects[i] != this)
				{
					Building.InteractiveObjects[i].IsHidden = true;
				}
			}
			// Prefers the model's simple workpoint and falls back to the model's own transform.
			if (Building.BuildingModel.GetSimpleWorkpoint != null)
			{
				_transform = Building.BuildingModel.GetSimpleWorkpoint;
				WorkPoint = Building.BuildingModel.GetSimpleWorkpoint;
			}
			else
			{
				_transform = Building.BuildingModel.transform;
				WorkPoint = Building.BuildingModel.transform;
			}
			WorkPoints = Building.BuildingModel.WorkPoints;

		}
	}
	public virtual void SetBuildingRepaired()
	{
		Health = MaxHealth;
		IsDestroyed = false;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Any ignores value and means damaged at all. Exactly compares floats for equality. Other
	/// relations return false.
	/// </summary>
	public bool CheckHealthPercent(RelationshipOfOrder relationshipOfOrder, float value)
	{
		if (relationshipOfOrder == RelationshipOfOrder.Any)
		{
			return HealthPercent < 100;
		}
		if (relationshipOfOrder == RelationshipOfOrder.Exactly)
		{
			return HealthPercent == value;
		}
		if (relationshipOfOrder == RelationshipOfOrder.HigherThanOrExactly)
		{
			return HealthPercent >= value;
		}
		if (relationshipOfOrder == RelationshipOfOrder.LowerThan)
		{
			return HealthPercent < value;
		}
		return false;
	}
}
