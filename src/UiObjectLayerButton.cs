/*
 * Layer toggle button with two modes: after InitSelectCurrentLayerButton it shows and switches the
 * editor's active layer, after Init it shows and switches one object's membership in a layer
 * through the options controller. SetButtonAndSpriteState makes an "on" button look held down with
 * PressedSprite and the selected highlight, and an "off" one with the default sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiObjectLayerButton : MonoBehaviour
{
	public TextMeshProUGUI ButtonText;
	public Button Button;
	public Sprite DefaultSprite;
	public Sprite DefaultHighlightedSprite;
	public Sprite SelectedHighlightedSprite;
	public Sprite PressedSprite;
	public Sprite DisabledSprite;
	private ObjectSpeaker _objSpeaker;
	private int _layer;
	private UiBaseEditorObjectsOptions _controller;
	private SpriteState _defaultSpriteState;
	private SpriteState _selectedSpriteState;
	private UiEditorLayerSelect _currentLayerSelectController;
	private bool _selectCurrentLayerMode;

	/// <summary>
	/// Both states share the pressed and disabled sprites and differ only in the highlighted
	/// sprite, so hovering also reflects whether the layer is on.
	/// </summary>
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

	public void InitSelectCurrentLayerButton(int layer,UiEditorLayerSelect controller)
	{
		// The mode flag is only ever set here and never cleared, so a button first set up this way
		// stays in this mode.
		_selectCurrentLayerMode = true;
		ButtonText.text = layer.ToString();
		_currentLayerSelectController = controller;
		_layer = layer;
		SetButtonAndSpriteState();
	}

	public void Init(int layer, ObjectSpeaker objSpeaker, UiBaseEditorObjectsOptions controller)
	{
		ButtonText.text = layer.ToString();
		_objSpeaker = objSpeaker;
		_controller = controller;
		_layer = layer;
		SetButtonAndSpriteState();
	}
	
	public void SetButtonAndSpriteState()
	{
		if (_selectCurrentLayerMode == true)
		{
			if (EditorSTF.LayerEditorController.IsLayerActive(_layer))
			{
				Button.spriteState = _selectedSpriteState;
				Button.image.sprite = PressedSprite;
			}
			else
			{
				Button.spriteState = _defaultSpriteState;
				Button.image.sprite = DefaultSprite;
			}
		}
		else
		{
			// In object mode _objSpeaker must be set, so Init has to run before this.
			if (_objSpeaker.IsOnLayer(_layer))
			{
				Button.spriteState = _selectedSpriteState;
				Button.image.sprite = PressedSprite;
			}
			else
			{
				Button.spriteState = _defaultSpriteState;
				Button.image.sprite = DefaultSprite;
			}
		}
	}

	public void OnClick()
	{
		if (_selectCurrentLayerMode == true)
		{
			EditorSTF.LayerEditorController.SwitchOnLayer(_layer);
			return;
		}
		
		_controller.SwitchObjectLayer(_objSpeaker, _layer);
		// Refreshes every layer button so their sprites reflect the new layer state.
		_controller.UpdateLayerButtons();
	}
}
