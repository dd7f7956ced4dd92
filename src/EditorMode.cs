/*
 * Editor modes as bit flags. None is 1 rather than 0, so FREE_LOOK is SceneEditor | None, which is
 * 9.
 */
using System;

[Flags]
public enum EditorMode
{
    None = 1,
    CharacterEditor = 2,
    Character3DEditor = 4,
    SceneEditor = 8,
    ItemsAndCraftingEditor = 16,
    TextEventsEditor = 32,
    TodoEditor = 64,
    BastionEditor = 128,
    GeneralSettings = 256,
    FREE_LOOK = SceneEditor | None
}
