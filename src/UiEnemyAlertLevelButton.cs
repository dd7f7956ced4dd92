/*
 * A toggle button for one alert level, whose state lives in the enemy data's AlertLevels array and
 * is shown by sprites. Awake prepares two sprite states that differ only in the highlighted
 * sprite. SetButtonAndSpriteState picks one by the stored flag, and a level that is on also uses
 * the pressed sprite as its idle image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEnemyAlertLevelButton : MonoBehaviour
{
    public TextMeshProUGUI ButtonText;
    public Button Button;
    public Sprite DefaultSprite;
    public Sprite DefaultHighlightedSprite;
    public Sprite SelectedHighlightedSprite;
    public Sprite PressedSprite;
    public Sprite DisabledSprite;

    private EnemyBaseData _enemyBaseData;
    private int _level;
    private UiEnemyAlertLevel _controller;

    private SpriteState _defaultSpriteState;
    private SpriteState _selectedSpriteState;


    private void Awake()
    {
        _defaultSpriteState = new SpriteState
        {
            highlightedSprite = DefaultHighlightedSprite,
            pressedSprite = PressedSprite,
            disabledSprite = DisabledSprite
        };

        _selectedSpriteState = new SpriteState
        {
            highlightedSprite = SelectedHighlightedSprite,
            pressedSprite = PressedSprite,
            disabledSprite = DisabledSprite
        };
    }

    public void Init(int level, EnemyBaseData enemyBaseData, UiEnemyAlertLevel controller)
    {
        ButtonText.text = level.ToString();
        _enemyBaseData = enemyBaseData;
        _controller = controller;
        _level = level;

        SetButtonAndSpriteState();
    }

    private void SetButtonAndSpriteState()
    {
        if (_enemyBaseData.AlertLevels[_level])
        {
            Button.spriteState = _selectedSpriteState;
            // Shows the pressed sprite at rest so an active level looks held down.
            Button.image.sprite = PressedSprite;
        }
        else
        {
            Button.spriteState = _defaultSpriteState;
            Button.image.sprite = DefaultSprite;
        }
    }

    public void OnClick()
    {
        // Flips the flag in the shared data, then the controller rebuilds all buttons; Unity
        // defers Destroy to frame end, so this instance still restyles itself below.
        _enemyBaseData.AlertLevels[_level] = !_enemyBaseData.AlertLevels[_level];
        _controller.RefreshButtons();
        SetButtonAndSpriteState();
    }
}
