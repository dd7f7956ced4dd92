/*
 * Item subclass that only adds a constructor building it from an existing Item through the base
 * constructor.
 */
using System;

[Serializable]
public class NewEditorItem : Item
{
    public NewEditorItem(Item item) : base(item) { }
}
