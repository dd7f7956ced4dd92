/*
 * Shows a translated question and, on Confirm, runs the stored action and then hides itself. With
 * no action stored, Confirm does nothing and the window stays open.
 */
using System;
using TMPro;
using UnityEngine;

public class UiOptionsConfirmation : MonoBehaviour
{
    public TextMeshProUGUI Question;

    Action _onConfirmed;
    
    
    public void ShowWindow(string tag, Action onConfirmed)
    {
        gameObject.SetActive(true);
        Question.text = LanguageManager.Translate(tag);
        _onConfirmed = onConfirmed;
    }
    
    public void Confirm()
    {
        if (_onConfirmed != null)
        {
            _onConfirmed();
            Close();
        }
    }
    
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
