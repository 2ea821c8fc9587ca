/*
 * Coroutines that blend a color from its start value to a target with Color.Lerp over scaled frame
 * time. Each frame writes the blend to a material's "_Color", an Image or a callback, and at the
 * end the exact target is set and the optional callback runs. The loop test is i < fadeTime, so a
 * time of 0 skips the loop and applies the target at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MyColorTween
{
	public delegate void SetColor(Color color);
    public static IEnumerator FadeFromTo(Material mat, Color targetColor, float fadeTime = 1.5f, UnityAction call = null)
	{
		Color originalColor = mat.color;
		Color fadedColor = originalColor;
		for (float i = 0; i < fadeTime; i += Time.deltaTime)
		{
			fadedColor = Color.Lerp(originalColor, targetColor, i / fadeTime);
			mat.SetColor("_Color", fadedColor);
			yield return null;
		}
		mat.SetColor("_Color", targetColor);
        if (call != null)
		{
			call();
		}

	}
	/// <summary>
	/// A callback cannot be read back, so the caller supplies the start color; FadingObject passes
	/// GetObjectColor().
	/// </summary>
	public static IEnumerator FadeFromTo(SetColor func, Color targetColor, Color originalColor, float fadeTime = 1.5f, UnityAction call = null)
	{
        Color fadedColor = originalColor;
        for (float i = 0; i < fadeTime; i += Time.deltaTime)
        {
            fadedColor = Color.Lerp(originalColor, targetColor, i / fadeTime);
            func(fadedColor);
            yield return null;
        }
        func(targetColor);
        if (call != null)
        {
            call();
        }

    }

    public static IEnumerator FadeFromTo(Image img, Color targetColor, float fadeTime = 1.5f, UnityAction call = null)
	{
		Color originalColor = img.color;
		Color fadedColor = originalColor;
		for (float i = 0; i < fadeTime; i += Time.deltaTime)
		{
			fadedColor = Color.Lerp(originalColor, targetColor, i / fadeTime);
			img.color = fadedColor;
			yield return null;
		}
		img.color = targetColor;
		if (call != null)
		{
			call();
		}
	}

}
