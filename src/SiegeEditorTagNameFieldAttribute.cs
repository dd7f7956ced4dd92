/*
 * Stores a tag and exposes Name, which runs LanguageManager.Translate on the tag at every read
 * rather than once at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorTagNameFieldAttribute : Attribute
{
    private string tag_;

    public SiegeEditorTagNameFieldAttribute(string tag)
    {
        tag_ = tag;
    }

    public string Name
    {
        get
        {
            return LanguageManager.Translate(tag_);
        }
        private set { tag_ = value; }
    }
}
