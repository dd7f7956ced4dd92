/// <summary>
/// Pairs an interruptable activity type with the emotion type it receives.
/// </summary>
public interface IEquipmentUser
{
	CharacterInterruptableActivityType MyType { get; }
	CharacterEmotionActivityType ReceivedEmotion { get; }
}
