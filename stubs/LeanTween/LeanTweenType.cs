// Replacement for the LeanTween library's LeanTweenType: the easing curves that the game's tweens
// ask for (linear as the default), each evaluated by LTDescr.Ease.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInCubic,
    easeInQuart,
    easeOutQuart,
    easeOutQuint,
    easeInExpo,
    easeOutExpo,
    easeInCirc,
}
