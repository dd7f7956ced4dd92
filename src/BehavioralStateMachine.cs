/*
 * Chooses a behavior state for each registered agent from a priority-ordered array per agent type
 * and runs the agent's state callbacks. Each agent's current state is stored as an index into that
 * array. On Invoke, the first state in array order whose BSM_Init accepts it wins, so earlier
 * entries take priority.
 */
using System.Collections.Generic;

public static class BehavioralStateMachine
{
	private static Dictionary<BSMAgentType, AiState[]> _bsms;

	private static Dictionary<int, int> _aiCurrentStates;

	public static void RegisterAgent(IBSMAgent agent)
	{
		if (!_aiCurrentStates.ContainsKey(agent.Id))
		{
			// New agents start at the last entry; for CityEnemy that is index 12, Idle.
			_aiCurrentStates.Add(agent.Id, _bsms[agent.AgentType].Length - 1);
		}
	}

	public static void UnregisterAgent(int agentId)
	{
		_aiCurrentStates.Remove(agentId);
	}

	public static void Invoke(IBSMAgent agent)
	{
		if (_aiCurrentStates.TryGetValue(agent.Id, out var currentStateIndx))
		{
			int nextStateIndx = -1;
			AiState[] currentStates = _bsms[agent.AgentType];
			// BSM_Init gets the candidate and the current state; e.g. with current Idle (12) and
			// the first true at Chasing (3), index 3 is selected.
			while (++nextStateIndx < currentStates.Length && !agent.BSM_Init(currentStates[nextStateIndx], currentStates[currentStateIndx]))
			{
			}
			// Exit, global change, stored index and enter run in this order only on a change;
			// update and action run on every call.
			if (nextStateIndx != currentStateIndx)
			{
				agent.BSM_OnExit(currentStates[currentStateIndx], currentStates[nextStateIndx]);
				agent.GlobalStateChange(currentStates[currentStateIndx], currentStates[nextStateIndx]);
				_aiCurrentStates[agent.Id] = nextStateIndx;
				agent.BSM_OnEnter(currentStates[nextStateIndx], currentStates[currentStateIndx]);
			}
			agent.BSM_OnUpdate(currentStates[nextStateIndx]);
			agent.AiStates.SetAction(currentStates[nextStateIndx]);
		}
	}

	static BehavioralStateMachine()
	{
		_bsms = new Dictionary<BSMAgentType, AiState[]>
		{
			{
				BSMAgentType.CityEnemy,
				new AiState[13]
				{
					AiState.AssassinationStun,
					AiState.Attacking,
					AiState.BowFight,
					AiState.Chasing,
					AiState.NightFollow,
					AiState.GoingToCaller,
					AiState.CallingHelp,
					AiState.PatrollingSearchpoints,
					AiState.HearedSomething,
					AiState.MovingToLastOpponentLocation_WITH_Aggro,
					AiState.WaitingBeforeNoAggroMove,
					AiState.MovingToLastOpponentLocation_NO_Aggro,
					AiState.Idle
				}
			}
		};
		_aiCurrentStates = new Dictionary<int, int>();
	}
}
