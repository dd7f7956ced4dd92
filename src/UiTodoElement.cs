using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UiTodoElement : MonoBehaviour
{
    public Color DefaultTextColor;
    public Color CompletedTextColor;

    public Image CheckboxBackgroundImage;
    public Image CheckboxImage;

    public Image BackgroundImage;
    public TMPro.TextMeshProUGUI Text;
    public RectTransform Offset;
    public RectTransform ChildsHolder;
    public UiTodoElement UiChildTaskPrefab;
    public LayoutElement LayoutElement;

    /// <summary>
    /// Kept in lockstep with _currentChildTasks: entry i of each list refers to the same child, and
    /// both lists grow and shrink together.
    /// </summary>
    List<UiTodoElement> _uiChildTasks = new List<UiTodoElement>();
    List<TodoElement> _currentChildTasks = new List<TodoElement>();

    /// <summary>
    /// Times are in seconds. The fade coroutine and its tweens run on real time, while the slide-in
    /// duration is scaled by TimeController.
    /// </summary>
    float _initWaitTimeBeforeFade = 0.1f;
    float _parentTaskBeforeFadeDelay = 0.3f;
    float _fadeOutTime = 1.5f;
    float _moveRightTime = 1.5f;

    /// <summary>
    /// These are anchored positions for Offset: rows slide from x = -700 to 0, and child rows slide
    /// to -13.
    /// </summary>
    Vector2 _endPos = new Vector2(0f, 0f);
    Vector2 _childEndPos = new Vector2(-13f, 0f);
    Vector2 _startPos = new Vector2(-700f, 0f);

    float _checkboxFillTime = 0.5f;

    float _movingUpTime = 0.3f;

    /// <summary>
    /// Set while FadeAnimationCoroutine runs. It blocks a second fade, and it tells OnDisable that
    /// the coroutine was cut off.
    /// </summary>
    private bool _coroutineRunning = false;
    private bool _movingRight = false;
    private bool _destroyOnFadeEnds;

    private string _newMessage;
    private bool _isHiddenFromCoroutine;
    private bool _isHiddenByGameMode;

    private TodoElement _task;
    private bool _isChecked;
    private float _layoutElementMinHeight;

    /// <summary>
    /// Records whether the item list and inventory type have been read for the current task; Init
    /// resets it when the task changes.
    /// </summary>
    private bool _itemDescriptionDataSet;
    private RequirementInventoryType _reqInventoryType;
    private List<ItemInfo> _reqItems;

    private void Awake()
    {
        Offset.anchoredPosition = _startPos;
        // Cached as the start height of the collapse tween in the fade coroutine.
        _layoutElementMinHeight = LayoutElement.minHeight;
    }

    void OnDisable()
    {
        // Disabling stops a MonoBehaviour's coroutines, so an interrupted fade is finished here.
        // Otherwise _coroutineRunning would stay true and block every later fade.
        if (_coroutineRunning)
        {
            OnFadeEnds();
        }
    }

    /// <summary>
    /// A row stays active until its checkbox is set, which happens on completion or when a fade
    /// starts.
    /// </summary>
    public bool IsActive()
    {
        return !_isChecked;
    }

    /// <summary>
    /// Compares the translated message with the on-screen text and picks one transition. Text going
    /// blank fades the row out, a blank row getting text is shown and slides in, and blank to blank
    /// stays hidden. Any non-blank change is then written to the text, and child rows are refreshed
    /// last.
    /// </summary>
    public void Init(TodoElement task, int newSibilingIndex = -1)
    {
        // A different task may have other requirements, so its item data is read again.
        if(task != _task)
        {
            _itemDescriptionDataSet = false;
        }
        _task = task;
        string newMessage = _task.HasItemDescription ? $"{LanguageManager.Translate(task.Message)}{GetItemDescriptionIfPossible()}" : LanguageManager.Translate(task.Message);
        _newMessage = newMessage;

        bool isTextCurrentlyEmpty = string.IsNullOrEmpty(Text.text) || Text.text.IsNullOrWhiteSpace();
        bool isTextNewEmpty = string.IsNullOrEmpty(newMessage) || newMessage.IsNullOrWhiteSpace();
        bool isNewTextDifferent = IsNewTextDifferent(_newMessage);
        //Text exists, need to hide
        if (isTextNewEmpty && !isTextCurrentlyEmpty)
        {
            StartFadeAnimation();
        }
        //Text doesnt exist and needs to display
        else if (isNewTextDifferent && isTextCurrentlyEmpty)
        {
            // The index is applied only when a hidden row is being shown, so a visible row keeps
            // its place; -1 means leave it.
            if (newSibilingIndex != -1)
            {
                transform.SetSiblingIndex(newSibilingIndex);
            }
            ChangeCoroutineVisibility(true);
            SetTextAlphaToVisible();
            Text.text = _newMessage;
            StartMovingRight();
        }
        else if (isTextCurrentlyEmpty && isTextNewEmpty)
        {
            Text.text = _newMessage;
            ChangeCoroutineVisibility(false);
        }
        //Text is already displayed but new quest message needs to be displayed after current message
        if (isNewTextDifferent && !isTextNewEmpty)
        {
            Text.text = _newMessage;
        }
        InitChildTasks();
    }


    /// <summary>
    /// Returns "Name [have/need]" per required item, separated by commas and ending in a space,
    /// e.g. "Wood [2/5], Stone [0/3] ". The items come from the first deactivation requirement of
    /// type ItemOwned whose Condition is true, and that lookup is read once per task.
    /// </summary>
    string GetItemDescriptionIfPossible()
    {
        if (_task.HasItemDescription)
        {
            if (!_itemDescriptionDataSet)
            {
                for (int i = 0; i < _task.DeactivationRequirements.Count; i++)
                {
                    TodoRequirement deactRequirement = _task.DeactivationRequirements[i];
                    if (deactRequirement.TodoRequirementType == TodoRequirementType.ItemOwned && deactRequirement.Condition)
                    {
                        _reqItems = deactRequirement.Resources;
                        _reqInventoryType = deactRequirement.RequirementInventoryType;
                        break;
                    }
                }
                _itemDescriptionDataSet = true;
            }

            StringBuilder sb = new StringBuilder();

            // For this type the backpack counts only in SCAVENGE mode with a scavenger present;
            // otherwise null is passed in its place.
            if(_reqInventoryType == RequirementInventoryType.CommonInventoryAndBackpack)
            {
                Inventory commonInventory = StaticTagFinder.CommonInventory.Inventory;
                Inventory backpack = null;
                if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
                {
                    backpack = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;
                }
                for (int i = 0; i < _reqItems.Count; i++)
                {
                    ItemInfo item = _reqItems[i];
                    Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(item.Id);
                    if (itemRef != null)
                    {
                        // Outside CASTLE mode with this option set, "have" is the combined count
                        // minus the common-inventory amount. "Need" is what the common inventory
                        // still lacks, clamped to the range 0 to Amount: needing 5 with 2 in
                        // common gives 3, and needing 5 with 7 in common gives 0.
                        if (_task.ReduceMaxAmountByCommonInventoryItemsAmount && !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
                        {
                            int backpackItemAmount = backpack != null ? backpack.GetAmountOfItemsWithId(item.Id) : 0;
                            int commonInventoryAmount = commonInventory.GetAmountOfItemsWithId(item.Id);
                            int currentlyNotDeliveredScavengeItems = StaticTagFinder.InventoryManager.GetAmountOfItemFromInventories(item.Id, commonInventory, backpack) - commonInventoryAmount;
                            sb.AppendFormat("{0} [{1}/{2}]{3} ", LanguageManager.Translate(itemRef.Name), currentlyNotDeliveredScavengeItems, Mathf.Clamp(item.Amount - commonInventoryAmount, 0, item.Amount), i < _reqItems.Count - 1 ? "," : string.Empty);
                        }
                        else
                        {
                            sb.AppendFormat("{0} [{1}/{2}]{3} ", LanguageManager.Translate(itemRef.Name), StaticTagFinder.InventoryManager.GetAmountOfItemFromInventories(item.Id, commonInventory, backpack), item.Amount, i < _reqItems.Count - 1 ? "," : string.Empty);
                        }
                    }
                }
                return sb.ToString();
            }

            // Other types read one inventory chosen by InventoryManager. Unknown items, or a null
            // inventory, add no entry, while the comma still depends only on the item's index.
            Inventory inventory = StaticTagFinder.InventoryManager.GetInventoryBasedOnRequirementType(_reqInventoryType);
            for (int i = 0; i < _reqItems.Count; i++)
            {
                ItemInfo item = _reqItems[i];
                Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(item.Id);
                if (itemRef != null && inventory != null)
                {
                    sb.AppendFormat("{0} [{1}/{2}]{3} ", LanguageManager.Translate(itemRef.Name), inventory.GetAmountOfItemsWithId(item.Id), item.Amount, i < _reqItems.Count - 1 ? "," : string.Empty);
                }
            }
            return sb.ToString();
        }
        return string.Empty;
    }

    void StartMovingRight()
    {
        // A slide already running is not restarted, so repeated Init calls don't jump the row back
        // to x = -700.
        if (!_movingRight)
        {
            // The 1.5 s slide is multiplied by the value TimeController returns, so a value of 2
            // makes it last 3 s.
            float multipliedTime = TimeController.GetTimeScale(TimeController.CurrentTimeScaleUnpausedGame);
            _movingRight = true;
            LeanTween.value(gameObject, _startPos, _task.IsChild ? _childEndPos : _endPos, _moveRightTime * multipliedTime)
            .setOnUpdate((Vector2 vec) =>
            {
                Offset.anchoredPosition = vec;
            }).setEase(LeanTweenType.easeOutQuint)
            .setOnComplete(OnMovingRightEnd);
        }
    }

    void OnMovingRightEnd()
    {
        _movingRight = false;
    }

    /// <summary>
    /// The lists are equal only with the same length and the same Ids in the same order; a
    /// reordering counts as a change.
    /// </summary>
    bool CompareTwoTaskCollections(List<TodoElement> first, List<TodoElement> second)
    {
        if (first.Count != second.Count)
        {
            return false;
        }
        for (int i = 0; i < first.Count; i++)
        {
            if (first[i].Id != second[i].Id)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds a parent's child rows from its ChildTasks ids, in that order. Only children that
    /// are active or completed are kept, and ids missing from AllTasks are skipped. Rows are reused
    /// by index, new ones are appended, and surplus rows are faded out and destroyed.
    /// </summary>
    void InitChildTasks()
    {
        List<int> completedTasks = StaticTagFinder.TodoManager.CompletedTasks;

        // Non-parent tasks have no children, and a one-time parent that is already completed keeps
        // its rows unchanged.
        if (!_task.ParentTask || (_task.OneTimeTask && completedTasks.Exists(x => x == _task.Id)))
        {
            return;
        }

        List<TodoElement> activeTasks = StaticTagFinder.TodoManager.ActiveTasks;
        List<TodoElement> tasksToDisplay = new List<TodoElement>();

        for (int i = 0; i < _task.ChildTasks.Count; i++)
        {
            TodoElement childTask = StaticTagFinder.TodoManager.AllTasks.Find(x => x.Id == _task.ChildTasks[i]);
            if (childTask != null)
            {
                if (activeTasks.Contains(childTask) || completedTasks.Exists(x => x == childTask.Id))
                {
                    tasksToDisplay.Add(childTask);
                }
            }
        }

        // With the same children, only completion state is refreshed, and rows with item
        // descriptions are re-initialised so their counts update. The equal lengths let i index
        // both lists.
        if (CompareTwoTaskCollections(_currentChildTasks, tasksToDisplay))
        {
            for (int i = 0; i < _uiChildTasks.Count; i++)
            {
                if (completedTasks.Exists(x => x == tasksToDisplay[i].Id))
                {
                    SetChildTaskAsCompleted(_uiChildTasks[i]);
                }
                else
                {
                    SetChildTaskAsUncompleted(_uiChildTasks[i]);
                }
                if (tasksToDisplay[i].HasItemDescription)
                {
                    _uiChildTasks[i].Init(tasksToDisplay[i]);
                }
            }
            return;
        }

        for (int i = 0; i < tasksToDisplay.Count; i++)
        {
            if (i < _currentChildTasks.Count)
            {
                // A reused slot is re-initialised when it now holds another task, or when its item
                // counts may have changed.
                if (_currentChildTasks[i].Id != tasksToDisplay[i].Id || tasksToDisplay[i].HasItemDescription)
                {
                    _uiChildTasks[i].Init(tasksToDisplay[i]);
                    _currentChildTasks[i] = tasksToDisplay[i];
                }
            }
            else
            {
                UiTodoElement newUi = Instantiate(UiChildTaskPrefab, ChildsHolder);
                newUi.Init(tasksToDisplay[i]);
                _uiChildTasks.Add(newUi);
                _currentChildTasks.Add(tasksToDisplay[i]);
            }

            if (completedTasks.Exists(x => x == tasksToDisplay[i].Id))
            {
                SetChildTaskAsCompleted(_uiChildTasks[i]);
            }
            else
            {
                SetChildTaskAsUncompleted(_uiChildTasks[i]);
            }
        }
        // Surplus rows are removed from the end backwards so lower indexes stay valid; with 5 rows
        // and 3 to display, i takes the values 4 then 3.
        if (_uiChildTasks.Count > tasksToDisplay.Count)
        {
            for (int i = _uiChildTasks.Count; i-- > tasksToDisplay.Count; /**/)
            {
                _uiChildTasks[i].StartFadeAnimation(true);
                _currentChildTasks.RemoveAt(i);
                _uiChildTasks.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns the distinct Ids of unchecked child rows whose task is not a completed one-time
    /// task; for a non-parent task the list is empty.
    /// </summary>
    public List<int> GetActiveChilds()
    {
        List<int> activeChildrens = new List<int>();
        if (_task.ParentTask)
        {
            for (int i = 0; i < _uiChildTasks.Count; i++)
            {
                UiTodoElement uiChild = _uiChildTasks[i];
                if (uiChild.IsActive() && !_currentChildTasks[i].OneTimeTaskCompleted && !activeChildrens.Contains(_currentChildTasks[i].Id))
                {
                    activeChildrens.Add(_currentChildTasks[i].Id);
                }
            }
        }

        return activeChildrens;
    }

    void SetChildTaskAsUncompleted(UiTodoElement uiChild)
    {
        uiChild.SetAsUncompleted();
    }

    void SetChildTaskAsCompleted(UiTodoElement uiChild)
    {
        uiChild.SetAsCompleted();
        if (_task.ParentTask && StaticTagFinder.TodoManager.ActiveTasks.Contains(_task))
        {
            List<int> completedTasks = StaticTagFinder.TodoManager.CompletedTasks;

            bool aparentTaskCompleted = true;
            for (int i = 0; i < _task.ChildTasks.Count; i++)
            {
                if (!completedTasks.Exists(x => x == _task.ChildTasks[i]))
                {
                    aparentTaskCompleted = false;
                    break;
                }
            }

            if (aparentTaskCompleted)
            {
                StaticTagFinder.TodoManager.ForceCompleteParentTask(_task.Id);
                for (int i = 0; i < _uiChildTasks.Count; i++)
                {
                    _uiChildTasks[i].StartFadeAnimation();
                }
                StartFadeAnimation(true);
            }
        }
    }

    public void SetAsUncompleted()
    {
        // A struck-through row no longer matches the rebuilt message, so Init writes the plain
        // text back.
        Init(_task);
        Text.color = DefaultTextColor;
        SetCheckBox(false);
    }

    public void SetAsCompleted()
    {
        // The "<s>" rich-text tag makes TextMeshPro strike the text through, while _newMessage
        // itself stays plain.
        Text.text = $"<s>{_newMessage}";
        Text.color = CompletedTextColor;
        SetCheckBox(true);
    }

    public bool IsNewTextDifferent(string newText)
    {
        return newText != Text.text;
    }

    void ChangeCoroutineVisibility(bool state)
    {
        _isHiddenFromCoroutine = !state;
        RefreshVisibility();
    }

    public void ChangeGameModeVisibility(bool state)
    {
        _isHiddenByGameMode = !state;
        RefreshVisibility();
    }

    /// <summary>
    /// Example: a row hidden by game mode stays inactive even after Init clears the fade flag.
    /// </summary>
    public void RefreshVisibility()
    {
        bool targetVisibility = !_isHiddenByGameMode && !_isHiddenFromCoroutine;
        gameObject.SetActive(targetVisibility);
    }

    /// <summary>
    /// An inactive row cannot run a coroutine, so it skips the animation and finishes at once,
    /// either destroyed or reset as requested.
    /// </summary>
    public void StartFadeAnimation(bool destroyOnFadeEnds = false, float additionalDelay = 0f)
    {
        if (!_coroutineRunning)
        {
            SetCheckBox(true);
            _destroyOnFadeEnds = destroyOnFadeEnds;
            if (gameObject.activeInHierarchy)
            {
                _coroutineRunning = true;
                StartCoroutine(FadeAnimationCoroutine());
            }
            else
            {
                OnFadeEnds();
            }
        }
    }
     
    /// <summary>
    /// Fades background, checkbox and text to transparent, shrinks the layout height to 0, then
    /// rebuilds the parent layout. For a parent row the waits are 0.1 + 0.3 = 0.4 s and 1.5 - 0.3 =
    /// 1.2 s, so the collapse starts 0.3 s before the fade ends. Other rows wait 0.1 s and 1.5 s.
    /// </summary>
    IEnumerator FadeAnimationCoroutine()
    {
        yield return new WaitForSecondsRealtime(_initWaitTimeBeforeFade + (_task.ParentTask ? _parentTaskBeforeFadeDelay : 0f));
        LeanTween.alpha(BackgroundImage.transform as RectTransform, 0f, _fadeOutTime).setIgnoreTimeScale(true);
        LeanTween.alpha(CheckboxImage.transform as RectTransform, 0f, _fadeOutTime).setIgnoreTimeScale(true);
        LeanTween.alpha(CheckboxBackgroundImage.transform as RectTransform, 0f, _fadeOutTime).setIgnoreTimeScale(true);
        Text.LeanAlphaText(0f, _fadeOutTime).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(_fadeOutTime - (_task.ParentTask ? _parentTaskBeforeFadeDelay : 0f));

        LeanTween.value(gameObject, _layoutElementMinHeight, 0f, _movingUpTime).setOnUpdate((float val) =>
        {
            LayoutElement.minHeight = val;
        }).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuint);

        yield return new WaitForSecondsRealtime(_movingUpTime);

        // Recalculates the parent layout with the collapsed height now instead of at the next
        // layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);

        OnFadeEnds();
    }

    /// <summary>
    /// Either destroys the row or resets it to a hidden, reusable state with empty, opaque text and
    /// an unchecked box, ready for a later Init.
    /// </summary>
    private void OnFadeEnds()
    {
        if (_destroyOnFadeEnds)
        {
            Destroy(gameObject);
        }
        else
        {
            ChangeCoroutineVisibility(false);
            _coroutineRunning = false;
            Text.text = string.Empty;
            SetTextAlphaToVisible();
            SetCheckBox(false);
        }
    }

    /// <summary>
    /// The fill animates from 0 to 1 only on a change from unchecked to checked, with a 0.3 s delay
    /// for parent rows; unchecking just hides the image.
    /// </summary>
    void SetCheckBox(bool isChecked)
    {
        CheckboxImage.gameObject.SetActive(isChecked);
        if (isChecked && !_isChecked)
        {
            CheckboxImage.fillAmount = 0f;
            LeanTween.value(gameObject, 0f, 1f, _checkboxFillTime).setOnUpdate((float val) =>
            {
                CheckboxImage.fillAmount = val;
            }).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInCubic).setDelay(_task.ParentTask ? _parentTaskBeforeFadeDelay : 0f);
        }
        _isChecked = isChecked;
    }

    void SetTextAlphaToVisible()
    {
        Text.color = PrineRel.Tools.UpdateAlpha(Text.color, 1f);
    }
}
