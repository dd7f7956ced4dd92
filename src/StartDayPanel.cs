/*
 * Full-screen day banner: ShowPanel shows it opaque and input-blocking with the animator off,
 * StartHidingPanel releases input and starts the animator, and HidePanel deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartDayPanel : MonoBehaviour
{
    public Image Background;
    public Animator Animator;
    public Text DayInfo;

    public void ShowPanel(string textToDisplay)
    {
        Background.raycastTarget = true;
        Background.color = Color.black;
        Animator.enabled = false;
        DayInfo.text = textToDisplay;
        DayInfo.color = Color.white;
        gameObject.SetActive(true);
    }

    public void StartHidingPanel()
    {
        Background.raycastTarget = false;
        Animator.enabled = true;
    }

    public void HidePanel()
    {
        gameObject.SetActive(false); 
    }


    
}
