/*
 * Frame-rate overlay. Update smooths the frame time and shows the rounded-up rate in the first
 * text. Start caps the rate at 30, and ChangeFps applies a typed cap and shows it in the second
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDebug : MonoBehaviour
{

    public Text Text;
    public Text Text2;
    public float deltaTime = 0.0f;

    public void Clear()
    {
        Text.text = string.Empty;
    }

    public void AddLine(string text)
    {
        Text.text += $"{text}\n";
    }
    // Update is called once per frame
    void Update()
    {
        // Moving average with weight 0.1: a stored 0.02 s and a 0.04 s frame give 0.022 s, shown
        // as ceil(45.45) = 46 fps; starting from 0, early readings are high until the average
        // settles.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        Text.text = string.Format("fps: {0}", Mathf.Ceil(fps));
    }

    void Start()
    {
        Application.targetFrameRate = 30;
        Text2.text = string.Format("cap: {0}", Application.targetFrameRate);
    }

    public void ChangeFps(string input)
    {
        int i;
        // Input that is not a whole number leaves the cap unchanged.
        if (int.TryParse(input, out i))
        {
            Application.targetFrameRate = i;
            Text2.text = string.Format("cap: {0}", Application.targetFrameRate);
        }
    }
}
