/// <summary>
/// Contract for an agent run by an AiStateMachine. The agent exposes its machine, its agent type
/// and its Id. It gets init, per-update, enter and exit calls for each state, where enter and exit
/// are also given the neighbouring state. It is also told of global state changes with the previous
/// and next state.
/// </summary>
public interface IBSMAgent
{
    AiStateMachine		AiStates { get;}      
    BSMAgentType		AgentType{get;}
	int					Id { get; }
	bool				BSM_Init	(AiState state, AiState currentState);
	void				BSM_OnUpdate(AiState state);
	void				BSM_OnEnter (AiState state, AiState previousState);
	void				BSM_OnExit	(AiState state, AiState nextState);
	void				GlobalStateChange(AiState previous, AiState next);
}
