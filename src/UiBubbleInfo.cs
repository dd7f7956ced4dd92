using UnityEngine;

/// <summary>
/// Everything a speech bubble needs to show one line: where it sits, who says it, the text and how
/// long it stays. Exactly one of AiSpeech and WhosSpeaking is set, and that one is told when the
/// bubble ends.
/// </summary>
public class UiBubbleInfo
{
	public Transform WhereToCenter;
	public Transform WhereToStick;
	public AiSpeech AiSpeech;
	public CharacterSpeech WhosSpeaking;
	public SpeechType SpeechType;
	public string TextToSay;
	/// <summary>
	/// Seconds the bubble stays before it fades.
	/// </summary>
	public float BubbleLifeSpan;
}
