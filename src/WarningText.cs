/*
 * Each time it is enabled, fades the text from red to clear over three seconds, then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningText : MonoBehaviour
{
    public Text text;

    void OnEnable()
    {
        StartCoroutine(Timer.StartTimer(3f, tick => {
            // The product scales alpha too: at 1.5 seconds the colour is (0.5, 0, 0, 0.5).
            text.color = Color.red * (1 - tick / 3f);
        }, () => {
            gameObject.SetActive(false);
        }));
    }

    public void SetText(string text)
    {
        this.text.text = text;
    }
}
