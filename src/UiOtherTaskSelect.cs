using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class UiOtherTaskSelect : MonoBehaviour
{
	public TMP_Dropdown UiDropdown;
	private UiTodoRequirementEditWindow _controller;
	private TodoRequirement _todoRequirement;
	private TodoElement _todoElement;
	private int _taskId;
	private int _taskIndex;
	private int _listIndex;
	/// <summary>
	/// -1 marks task mode; any other value means this row edits a layer entry.
	/// </summary>
	private int _layerIndex = -1;
	/// <summary>
	/// Parallel to the dropdown options: entry i is the id or layer shown as option i.
	/// </summary>
	private List<int> _idsOnDropdown = new List<int>();
	private UiRequirementEditWindow _textEventNodeController;
	private NodeData _nodeData;
	private NodeRequirement _nodeRequirement;
	private UiTodoElementEdit _todoElementController;
	private TodoElement _parentTask;
	private TodoElement _childTask;

	public void Init(UiRequirementEditWindow controller, NodeData nodeData, NodeRequirement nodeRequirement, int taskId,int taskIndex)
	{
		_textEventNodeController = controller;
		_nodeData = nodeData;
		_nodeRequirement = nodeRequirement;
		_taskId = taskId;
		_taskIndex = taskIndex;
		InitDropdownInTextEventRequirement();
	}

	public void Init(UiTodoRequirementEditWindow controller, TodoElement todoElement, TodoRequirement todoRequirement,int taskId,int taskIndex)
	{
		_taskIndex = taskIndex;
		_taskId = taskId;
		_controller = controller;
		_todoRequirement = todoRequirement;
		_todoElement = todoElement;
		InitTaskListDropdown();
	}
	
	public void Init(UiTodoElementEdit controller, TodoElement parentTask, TodoElement childTask, int taskIndex)
	{
		_todoElementController = controller;
		_parentTask = parentTask;
		_childTask = childTask;
		_taskIndex = taskIndex;
		// Child-task rows take the current id from the child itself, so childTask must be
		// non-null.
		_taskId = _childTask.Id;
		InitDropdownInTaskChildsEdit();
	}
	
	public void Init(UiTodoRequirementEditWindow controller, TodoElement todoElement, TodoRequirement todoRequirement,int layerIndex,int listIndex, bool setLayer)
	{
		_layerIndex = layerIndex;
		_listIndex = listIndex;
		_controller = controller;
		_todoRequirement = todoRequirement;
		_todoElement = todoElement;
		InitLayerDropdown();
	}
	
	public void Init(UiRequirementEditWindow controller, NodeData nodeData, NodeRequirement nodeRequirement, int layerIndex,int listIndex,bool setLayer)
	{
		_layerIndex = layerIndex;
		_listIndex = listIndex;
		_textEventNodeController = controller;
		_nodeData = nodeData;
		_nodeRequirement = nodeRequirement;
		InitLayerDropdown();
	}
	
	/// <summary>
	/// RemoveAll drops every occurrence of the value, so duplicate entries go together with this
	/// one.
	/// </summary>
	public void DeleteTaskClick()
	{
		if (_nodeRequirement != null)
		{
			if (_layerIndex != -1)
			{
				_nodeRequirement.OtherTasks.RemoveAll(x => x == _layerIndex);
				_textEventNodeController.RefreshOtherTasks();
			}
			else
			{
				_nodeRequirement.OtherTasks.RemoveAll(x => x == _taskId);
				_textEventNodeController.RefreshOtherTasks();
			}
		}
		else if (_todoRequirement != null)
		{
			if (_layerIndex != -1)
			{
				_todoRequirement.OtherTasks.RemoveAll(x => x == _layerIndex); 
				_controller.RefreshOtherTasks();
			}
			else
			{
				_todoRequirement.OtherTasks.RemoveAll(x => x == _taskId); 
				_controller.RefreshOtherTasks();
			}
		}
		else if (_todoElementController != null)
		{
			// Child-task mode only applies when neither requirement is set, as the checks above
			// come first.
			_parentTask.ChildTasks.RemoveAll(x => x == _taskId);
			_todoElementController.SetParentOptions();
		}
	}

	private void InitLayerDropdown()
	{
		_idsOnDropdown.Clear();
		// Seeds the current layer so it stays selectable even though OtherTasks already contains
		// it.
		_idsOnDropdown.Add(_layerIndex);
		
		// Layers 0 to 4 are offered when not already used in the requirement. Example: OtherTasks
		// [1, 3] with _layerIndex 3 gives 3, then 0, 2, 4, sorted to [0, 2, 3, 4], and option 2 is
		// selected.
		for (int i = 0; i < 5; i++)
		{
			if (_nodeRequirement != null && !_nodeRequirement.OtherTasks.Contains(i))
			{
				_idsOnDropdown.Add(i);
			}
			else if (_todoRequirement != null && !_todoRequirement.OtherTasks.Contains(i))
			{
				_idsOnDropdown.Add(i);
			}
		}

		_idsOnDropdown.Sort((x, y) => x - y);
		
		var dropdownOptions = new List<TMP_Dropdown.OptionData>();
		for (int i = 0; i < _idsOnDropdown.Count; i++)
		{
			var ddData = new TMP_Dropdown.OptionData {text = string.Format("Layer {0}",_idsOnDropdown[i])};
			dropdownOptions.Add(ddData);
		}
		UiDropdown.ClearOptions();
		UiDropdown.AddOptions(dropdownOptions);
		UiDropdown.value = _idsOnDropdown.IndexOf(_layerIndex);
		// Listeners are replaced so repeated Init calls on the same row leave a single handler.
		UiDropdown.onValueChanged.RemoveAllListeners();
		UiDropdown.onValueChanged.AddListener(x =>
		{
			SelectLayer(x);
		});
	}

	private void InitDropdownInTaskChildsEdit()
	{
		// Lists every task with no filtering, each labelled with its id in brackets followed by
		// the translated message.
		_idsOnDropdown.Clear();
		var dropdownOptions = new List<TMP_Dropdown.OptionData>();
		var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
		for (int i = 0; i < tasks.Count; i++)
		{
			var ddData = new TMP_Dropdown.OptionData {text = string.Format("[{0}]{1}", tasks[i].Id, LanguageManager.Translate(tasks[i].Message))};
			dropdownOptions.Add(ddData);
			_idsOnDropdown.Add(tasks[i].Id);
		}
		UiDropdown.ClearOptions();
		UiDropdown.AddOptions(dropdownOptions);
		// When the current id matches no task, the dropdown's selection is left as it is.
		var taskData = tasks.Find(x => x.Id == _taskId);
		if(taskData != null)
			UiDropdown.value = _idsOnDropdown.IndexOf(_taskId);
		UiDropdown.onValueChanged.RemoveAllListeners();
		UiDropdown.onValueChanged.AddListener(x =>
		{
			SelectTask(x);
		});
	}

	private void InitDropdownInTextEventRequirement()
	{
		_idsOnDropdown.Clear();
		var dropdownOptions = new List<TMP_Dropdown.OptionData>();
		var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
		for (int i = 0; i < tasks.Count; i++)
		{
			var ddData = new TMP_Dropdown.OptionData {text = string.Format("[{0}]{1}", tasks[i].Id, LanguageManager.Translate(tasks[i].Message))};
			dropdownOptions.Add(ddData);
			_idsOnDropdown.Add(tasks[i].Id);
		}
		UiDropdown.ClearOptions();
		UiDropdown.AddOptions(dropdownOptions);
		var taskData = tasks.Find(x => x.Id == _taskId);
		if(taskData != null)
			UiDropdown.value = _idsOnDropdown.IndexOf(_taskId);
		UiDropdown.onValueChanged.RemoveAllListeners();
		UiDropdown.onValueChanged.AddListener(x =>
		{
			SelectTask(x);
		});
	}
	
	private void InitTextEventDropdown()
	{
		_idsOnDropdown.Clear();
		var dropdownOptions = new List<TMP_Dropdown.OptionData>();
		var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
		for (int i = 0; i < tasks.Count; i++)
		{
			// Skips the task that owns the requirement and tasks already in OtherTasks, but keeps
			// this row's current id so it remains selectable; _todoRequirement must be set.
			if(_todoElement == null || tasks[i].Id != _todoElement.Id)
			{
				if (!_todoRequirement.OtherTasks.Contains(tasks[i].Id) || tasks[i].Id == _taskId)
				{
					var ddData = new TMP_Dropdown.OptionData {text = string.Format("[{0}]{1}", tasks[i].Id, LanguageManager.Translate(tasks[i].Message))};
					dropdownOptions.Add(ddData);
					_idsOnDropdown.Add(tasks[i].Id);
				}
			}
		}
		UiDropdown.ClearOptions();
		UiDropdown.AddOptions(dropdownOptions);
		var taskData = tasks.Find(x => x.Id == _taskId);
		if(taskData != null)
			UiDropdown.value = _idsOnDropdown.IndexOf(_taskId);
		UiDropdown.onValueChanged.RemoveAllListeners();
		UiDropdown.onValueChanged.AddListener(x =>
		{
			SelectTask(x);
		});
	}
	
	private void InitTaskListDropdown()
	{
		_idsOnDropdown.Clear();
		var dropdownOptions = new List<TMP_Dropdown.OptionData>();
		var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
		for (int i = 0; i < tasks.Count; i++)
		{
			// Same filter: the owning task is never offered, and tasks already in OtherTasks only
			// appear when they are this row's current id.
			if(_todoElement == null || tasks[i].Id != _todoElement.Id)
			{
				if (!_todoRequirement.OtherTasks.Contains(tasks[i].Id) || tasks[i].Id == _taskId)
				{
					var ddData = new TMP_Dropdown.OptionData {text = string.Format("[{0}]{1}", tasks[i].Id, LanguageManager.Translate(tasks[i].Message))};
					dropdownOptions.Add(ddData);
					_idsOnDropdown.Add(tasks[i].Id);
				}
			}
		}
		UiDropdown.ClearOptions();
		UiDropdown.AddOptions(dropdownOptions);
		var taskData = tasks.Find(x => x.Id == _taskId);
		if(taskData != null)
			UiDropdown.value = _idsOnDropdown.IndexOf(_taskId);
		UiDropdown.onValueChanged.RemoveAllListeners();
		UiDropdown.onValueChanged.AddListener(x =>
		{
			SelectTask(x);
		});
	}
	
	private void SelectLayer(int value)
	{
		if (_nodeRequirement != null)
		{
			// _listIndex is this row's slot in OtherTasks; the value written is the layer number,
			// not the option index.
			_nodeRequirement.OtherTasks[_listIndex] = _idsOnDropdown[value];
			_textEventNodeController.RefreshOtherTasks();
		}
		else if (_todoRequirement != null)
		{
			_todoRequirement.OtherTasks[_listIndex] = _idsOnDropdown[value];
			_controller.RefreshOtherTasks();
		}
	}

	private void SelectTask(int value)
	{
		if (_nodeRequirement != null)
		{
			// Writes the task id, not the option index, into this row's slot.
			_nodeRequirement.OtherTasks[_taskIndex] = _idsOnDropdown[value];
			_textEventNodeController.RefreshOtherTasks();
		}
		else if (_todoRequirement != null)
		{
			_todoRequirement.OtherTasks[_taskIndex] = _idsOnDropdown[value];
			_controller.RefreshOtherTasks();
		}
		else if (_todoElementController != null)
		{
			_parentTask.ChildTasks[_taskIndex] = _idsOnDropdown[value];
			_todoElementController.SetParentOptions();
		}
	}
}
