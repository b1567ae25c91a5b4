/*
 * Shows a full-screen rectangle of one colour whose alpha rises from 0 to 1 over fadeOutTime. It
 * then asks for the level load and lets the alpha fall back to 0 over fadeInTime. LoadLevel makes
 * the object, marks it to survive the load and starts Fade, which drives alpha each frame while
 * OnGUI draws it. When the fade ends, the object destroys itself.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a level behind an overlay: fades the colour in, loads, fades it out, then destroys itself.
/// Its GameObject is kept across the load.
/// </summary>
public class AutoFade : MonoBehaviour
{
    private Color color;
    private float alpha;

    public static void LoadLevel(string level, float fadeOutTime, float fadeInTime, Color color)
    {
        GameObject go = new GameObject("AutoFade");
        DontDestroyOnLoad(go);
        AutoFade fade = go.AddComponent<AutoFade>();
        fade.color = color;
        fade.StartCoroutine(fade.Fade(level, fadeOutTime, fadeInTime));
    }

    IEnumerator Fade(string level, float fadeOutTime, float fadeInTime)
    {
        float passedTime = 0;
        // With a fade time of zero the loop is skipped, so no division by zero happens and alpha
        // jumps straight to its end value.
        while (passedTime < fadeOutTime)
        {
            passedTime += Time.deltaTime;
            alpha = Mathf.Clamp(passedTime / fadeOutTime, 0, 1);
            yield return null;
        }
        alpha = 1;
        Application.LoadLevel(level);
        yield return null;

        passedTime = 0;
        while (passedTime < fadeInTime)
        {
            passedTime += Time.deltaTime;
            alpha = 1 - Mathf.Clamp(passedTime / fadeInTime, 0, 1);
            yield return null;
        }
        Destroy(gameObject);
    }

    void OnGUI()
    {
        GUI.color = new Color(color.r, color.g, color.b, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
    }
}
