/*
 * A subclass of UiTodoElement that adds no members or behaviour.
 */
using UnityEngine;

public class UiTodoQuestElement : UiTodoElement
{

}
