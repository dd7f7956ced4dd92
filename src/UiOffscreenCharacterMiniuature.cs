/*
 * Off-screen marker for one character. UpdatePosition hides it when the character is not playable,
 * when the game mode is scavenge or night choices, or when the character is on screen. Otherwise
 * it shows the marker and clamps the character's projected screen point to the border, with a
 * margin scaled by the canvas. Unstuck, which the controller calls on overlap, first finds which
 * border or corner the marker lies against, then slides it one step along that border. A click
 * selects the character and centers the camera on it. Until Init runs, UpdatePosition and Unstuck
 * do nothing.
 */
using Elvivia.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class UiOffscreenCharacterMiniuature : UiBaseObject
{
    public RectTransform RectTransform;
    public RectTransform OverlapCollider;
    public RectTransform ScreenOffset;
    public Edge Edge { get; private set; }
    public Character Character { get; private set; }
    public Image CharacterPortrait;

    float _distanceTolerance = 6;
    float _screenOffset = 25;

    Canvas _canvas;
    Camera _camera;
    bool _isInitialized;

    public void Init(Character character)
    {
        Character = character;
        CharacterPortrait.sprite = character.Avatar;
        _canvas = UiManager.Instance.Canvas;
        _camera = StaticTagFinder.CameraMain;
        _isInitialized = true;
    }

    public void UpdatePosition()
    {
        if (_isInitialized)
        {
            // Playability and game mode are checked first, so in blocked modes the marker stays
            // hidden even for off-screen characters.
            if ((Character.IsPlayable == false) || IsBlockedInGameMode())
            {
                WantToBeActive = false;
                ChangeActivity();
            }
            else if (Character != null)
            {
                Vector3 positionOnScreen = _camera.WorldToScreenPoint(Character.transform.position);
                if (CameraUtility.IsPositionOnScreen(positionOnScreen))
                {
                    WantToBeActive = false;
                    ChangeActivity();
                }
                else
                {
                    WantToBeActive = true;
                    ChangeActivity();

                    Vector2 wordlScreenPointProjected = CameraUtility.WorldToScreenPointProjected(_camera, Character.transform.position);
                    // The margin is 25 canvas units, e.g. 50 px at scale 2.
                    transform.position = CameraUtility.ScreenPointEdgeClamp(wordlScreenPointProjected, _screenOffset * _canvas.scaleFactor);
                }
            }
            else
            {
                WantToBeActive = false;
                ChangeActivity();
            }
        }
    }

    private bool IsBlockedInGameMode()
    {
        return StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) || StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices);
    }

    public void Unstuck(float distanceToMove)
    {
        if (_isInitialized)
        {
            SetEdge();

            // Bottom moves left, left moves up, top moves right and right moves down, so repeated
            // pushes travel clockwise around the screen; each corner pushes onto the next edge
            // that way, e.g. the left-top corner moves right along the top.
            switch (Edge)
            {
                case Edge.None:
                    break;
                case Edge.Bottom:
                    transform.position = transform.position + Vector3.left * distanceToMove;
                    break;
                case Edge.Left:
                    transform.position = transform.position + Vector3.up * distanceToMove;
                    break;
                case Edge.Top:
                    transform.position = transform.position + Vector3.right * distanceToMove;
                    break;
                case Edge.Right:
                    transform.position = transform.position + Vector3.down * distanceToMove;
                    break;
                case Edge.LeftTopCorner:
                    transform.position = transform.position + Vector3.right * distanceToMove;
                    break;
                case Edge.LeftBottomCorner:
                    transform.position = transform.position + Vector3.up * distanceToMove;
                    break;
                case Edge.RightBottomCorner:
                    transform.position = transform.position + Vector3.left * distanceToMove;
                    break;
                case Edge.RightTopCorner:
                    transform.position = transform.position + Vector3.down * distanceToMove;
                    break;
                default:
                    break;
            }
        }
    }

    private void SetEdge()
    {
        // The tolerance is 6 canvas units in screen pixels, e.g. 12 px at scale 2.
        float distanceTolerance = _distanceTolerance;
        distanceTolerance = distanceTolerance * _canvas.scaleFactor;

        // Each distance takes half the marker's rect and the ScreenOffset rect's size off the gap
        // between the marker's position and that screen edge: x = 50, width 40, offset width 10
        // gives 50 − 20 − 10 = 20, not under 12, so not Left.
        float distanceFromLeft = this.transform.position.x - this.RectTransform.rect.width / 2 - ScreenOffset.rect.width;
        float distanceFromRight = Screen.width - this.transform.position.x - this.RectTransform.rect.width / 2 - ScreenOffset.rect.width;
        float distanceFromTop = Screen.height - this.transform.position.y - this.RectTransform.rect.height / 2 - ScreenOffset.rect.height;
        float distanceFromBottom = this.transform.position.y - this.RectTransform.rect.height / 2 - ScreenOffset.rect.height;

        // Left is tested first, then top, right and bottom, so both left corners come from the
        // left branch, top-right from the top branch and bottom-right from the right branch; if no
        // distance is under the tolerance, Edge is not assigned and keeps its value from the last
        // call.
        if (distanceFromLeft < distanceTolerance)
        {
            if (distanceFromTop < distanceTolerance)
            {
                Edge = Edge.LeftTopCorner;
                return;
            }
            else if (distanceFromBottom < distanceTolerance)
            {
                Edge = Edge.LeftBottomCorner;
                return;
            }
            else
            {
                Edge = Edge.Left;
                return;
            }
        }
        else if (distanceFromTop < distanceTolerance)
        {
            if (distanceFromRight < distanceTolerance)
            {
                Edge = Edge.RightTopCorner;
                return;
            }
            else
            {
                Edge = Edge.Top;
                return;
            }
        }
        else if (distanceFromRight < distanceTolerance)
        {
            if (distanceFromBottom < distanceTolerance)
            {
                Edge = Edge.RightBottomCorner;
                return;
            }
            else
            {
                Edge = Edge.Right;
                return;
            }
        }
        else if (distanceFromBottom < distanceTolerance)
        {
            Edge = Edge.Bottom;
            return;
        }
    }

    public void MiniatureClick()
    {
        if (Character != null)
        {
            StaticTagFinder.UnitsManager.TryToSelectUnit(Character, true);
            StaticTagFinder.CameraSystem.CenterOnPosition(Character.Transform.position);
        }
    }
}
