/*
 * Tracks enemy patrol agents by id, answers flat range and line-of-sight queries over them, and
 * caches each agent's squared distance to the scavenger character. Registering an agent also
 * registers it with the static behavioral state machine, and unregistering removes it there. The
 * distance cache is refreshed by a load balancer tick that is attached when a scavenge starts and
 * detached when it ends. Until the first tick after it registers, GetDistanceToPlayer returns
 * int.MaxValue for an agent.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiManager : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
	private Dictionary<int, EnemyPatrolFight> _agents = new Dictionary<int, EnemyPatrolFight>();

	private Dictionary<int, int> _squeredDistances = new Dictionary<int, int>();

	private int _loadBalancerId = -1;

	public void RegisterAgent(EnemyPatrolFight agent)
	{
		// A duplicate id keeps the first agent and is not registered with the state machine again.
		if (_agents.TryAdd(agent.Id, agent))
		{
			BehavioralStateMachine.RegisterAgent(agent);
		}
		_squeredDistances.TryAdd(agent.Id, int.MaxValue);
	}

	public void UnregisterAgent(EnemyPatrolFight agent)
	{
		if (UnregisterAgent(agent.Id))
		{
			BehavioralStateMachine.UnregisterAgent(agent.Id);
		}
		_squeredDistances.Remove(agent.Id);
	}

	private bool UnregisterAgent(int agentId)
	{
		return _agents.Remove(agentId);
	}

	public EnemyPatrolFight GetAgent(int agentId)
	{
		_agents.TryGetValue(agentId, out var agent);
		return agent;
	}

	public void GetAgentsInRangeFlat(Vector3 origion, int range, int[] agentIds, out int agentsCount)
	{
		// agentsCount ends as the index of the last filled slot: -1 when nothing matched, 2 when
		// three ids were written.
		agentsCount = -1;
		int squeredRange = range * range;
		foreach (KeyValuePair<int, EnemyPatrolFight> agent in _agents)
		{
			// Each axis difference is truncated to int before squaring, and y is ignored; e.g. dx
			// 3.9 and dz -4.2 become 3 and -4, giving 25, which passes for range 6 (36) but not
			// range 5 (25).
			int sqrxDiff = (int)(agent.Value.MyTransform.position.x - origion.x);
			int sqrzDiff = (int)(agent.Value.MyTransform.position.z - origion.z);
			// Once agentIds is full the loop keeps running but writes nothing more.
			if (sqrxDiff * sqrxDiff + sqrzDiff * sqrzDiff < squeredRange && agentsCount < agentIds.Length - 1)
			{
				agentIds[++agentsCount] = agent.Key;
			}
		}
	}

	public void GetAgentsThatCanBeSeenInRangeFlat(Vector3 origion, int range, int[] agentIds, out int agentsCount)
	{
		agentsCount = -1;
		int squeredRange = range * range;
		foreach (KeyValuePair<int, EnemyPatrolFight> agent in _agents)
		{
			int sqrxDiff = (int)(agent.Value.MyTransform.position.x - origion.x);
			int sqrzDiff = (int)(agent.Value.MyTransform.position.z - origion.z);
			if (sqrxDiff * sqrxDiff + sqrzDiff * sqrzDiff < squeredRange && agentsCount < agentIds.Length - 1)
			{
				Vector3 eyeLevel = Vector3.up * 8f;
				RaycastHit hit;
				// The ray starts 8 units above origin and points at the agent's position; the id
				// is added only when the ray hits something on the TerrainAndModels layers within
				// range.
				if (Physics.Raycast(origion + eyeLevel, agent.Value.MyTransform.position - (origion + eyeLevel), out hit, range, MaskConstans.TerrainAndModels))
				{
					agentIds[++agentsCount] = agent.Key;
				}
			}
		}
	}

	private void Start()
	{
		StaticTagFinder.ScavengeManager.OnScavengeStarted += AddLoadBalancerTick;
		StaticTagFinder.ScavengeManager.OnScavengeEnded += RemoveLoadBalancerTick;
	}

	private void OnDestroy()
	{
		// Unity's bool conversion skips unsubscribing when the manager has already been destroyed.
		if ((bool)StaticTagFinder.ScavengeManager)
		{
			StaticTagFinder.ScavengeManager.OnScavengeStarted -= AddLoadBalancerTick;
			StaticTagFinder.ScavengeManager.OnScavengeEnded -= RemoveLoadBalancerTick;
		}
	}

	public void UpdateTick()
	{
		Transform player = StaticTagFinder.ScavengeManager.ScavengerCharacter.transform;
		foreach (KeyValuePair<int, EnemyPatrolFight> agent in _agents)
		{
			_squeredDistances[agent.Key] = (int)(agent.Value.transform.position - player.position).sqrMagnitude;
		}
	}

	public virtual void AddLoadBalancerTick()
	{
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	public virtual void RemoveLoadBalancerTick()
	{
		if (_loadBalancerId >= 0)
		{
			LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
		}
	}

	public int GetDistanceToPlayer(int id)
	{
		// Throws KeyNotFoundException for an id that was never registered or has been
		// unregistered.
		return _squeredDistances[id];
	}
}
