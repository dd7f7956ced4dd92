/// <summary>
/// Answers whether battle music should be increased.
/// </summary>
public interface IProxyHelper
{
	bool ShouldIncreaseBattleMusic();
}
