using UnityEngine;

/// <summary>
/// The background's two colours, blended from those shown now to the next ones and set on its
/// material each frame.
/// </summary>
public class GradientBackground : MonoBehaviour
{
    public Material material;
    public Color leftColor = Color.white;
    public Color rightColor = Color.blue;

    private Color fromLeft, fromRight, toLeft, toRight;
    private float duration;
    private float passedTime;

    public void SetNextColors(Color left, Color right, float duration_)
    {
        fromLeft = leftColor;
        fromRight = rightColor;
        toLeft = left;
        toRight = right;
        duration = duration_;
        passedTime = 0;
    }

    void Update()
    {
        passedTime += Time.deltaTime;
        leftColor = Color.Lerp(fromLeft, toLeft, passedTime / duration);
        rightColor = Color.Lerp(fromRight, toRight, passedTime / duration);
        material.SetColor("_LeftColor", leftColor);
        material.SetColor("_RightColor", rightColor);
    }
}
