/*
 * Coroutines that drive an alpha value over time, through a callback, a material's "_Color" or an
 * Image's color. Each step maps elapsed time through MathHelperFunctions.MapRange and yields one
 * frame. After the loop each one sets the exact end value and then calls the optional callback,
 * because the last frame's time rarely lands on the end. The Material overloads keep the RGB read
 * at the start and change only alpha. The FadeOut overloads and FadeIn(Material) use unscaled
 * time, so they keep running when Time.timeScale is 0; the others use scaled Time.deltaTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MyAlphaTween
{
	public delegate void SetAlpha(float alpha);
    public static IEnumerator FadeFromTo(SetAlpha setAlpha, float startAlpha, float targetAlpha, float fadeTime = 1.5f, UnityAction call = null)
    {
        for (float i = 0; i <= fadeTime; i += Time.deltaTime)
        {
            float value;
            // Example: start 1, target 0.2, a quarter of the way through. The else branch gives
            // MapRange(0.75, 0.2, 1) = 0.8, which equals 1 - 0.8 * 0.25.
            if (startAlpha < targetAlpha)
            {
                value = MathHelperFunctions.MapRange(i / fadeTime, startAlpha, targetAlpha, 0, 1);
            }
            else
            {
                // The range goes from targetAlpha up to startAlpha, so the time runs backwards.
                value = MathHelperFunctions.MapRange(1 - i / fadeTime, targetAlpha, startAlpha, 0, 1);
            }
            setAlpha(value);
            yield return null;
        }
        setAlpha(targetAlpha);

        if (call != null)
        {
            call();
        }
    }
	public static IEnumerator FadeOut(Material mat, float fadeOutTime = 1, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1)
    {
        Color currentColor = mat.color;
        Color fadedColor = currentColor;
        fadedColor.a = maxAlpha;
        // i counts down from fadeOutTime, so i / fadeOutTime runs from 1 to 0 and alpha from
        // maxAlpha to minAlpha. With min 0.3, max 1 and a ratio of 0.4, alpha is 0.58.
        for (float i = fadeOutTime; i >= 0; i -= Time.unscaledDeltaTime)
        {
            fadedColor.a = MathHelperFunctions.MapRange(i / fadeOutTime, minAlpha, maxAlpha);
            mat.SetColor("_Color", fadedColor);
            yield return null;
        }
        fadedColor.a = minAlpha;
        mat.SetColor("_Color", fadedColor);
        if (call != null)
        {
            call();
        }
    }
    public static IEnumerator FadeOut(SetAlpha func, float fadeOutTime = 1, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1)
    {
        float alpha = maxAlpha;
        // The start value is applied as soon as the coroutine starts, before the loop's first
        // step.
        func(alpha);
        for (float i = fadeOutTime; i >= 0; i -= Time.unscaledDeltaTime)
        {
            alpha = MathHelperFunctions.MapRange(i / fadeOutTime, minAlpha, maxAlpha);
            func(alpha);
            yield return null;
        }
        func(minAlpha);
        if (call != null)
        {
            call();
        }
    }

    public static IEnumerator FadeIn(Material mat, float fadeInTime = 1.5f, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1)
	{
		Color currentColor = mat.color;
		Color fadedColor = currentColor;
		fadedColor.a = minAlpha;
		// A time of 0 makes the first step divide 0 by 0, giving NaN, before the exact maxAlpha is
		// set after the loop.
		for (float i = 0; i <= fadeInTime; i += Time.unscaledDeltaTime)
		{
			fadedColor.a = MathHelperFunctions.MapRange(i / fadeInTime, minAlpha, maxAlpha);
			mat.SetColor("_Color", fadedColor);
			yield return null;
		}
		fadedColor.a = maxAlpha;
		mat.SetColor("_Color", fadedColor);
		if (call != null)
		{
			call();
		}
    }
    public static IEnumerator FadeIn(Image image, float fadeInTime = 1.5f, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1)
    {
        Color currentColor = image.color;
        Color fadedColor = currentColor;
        fadedColor.a = minAlpha;
        for (float i = 0; i <= fadeInTime; i += Time.deltaTime)
        {
            fadedColor.a = MathHelperFunctions.MapRange(i / fadeInTime, minAlpha, maxAlpha);
            image.color = fadedColor;
            yield return null;
        }
        fadedColor.a = maxAlpha;
        image.color = fadedColor;
        if (call != null)
        {
            call();
        }
    }
    public static IEnumerator FadeIn(SetAlpha func, float fadeInTime = 1.5f, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1)
    {
        float alpha = minAlpha;
        // FadingObject.FadeIn relies on this first call, so its fades always begin from minAlpha
        // whatever the current alpha is.
        func(alpha);
        for (float i = 0; i <= fadeInTime; i += Time.deltaTime)
        {
            alpha = MathHelperFunctions.MapRange(i / fadeInTime, minAlpha, maxAlpha);
            func(alpha);
            yield return null;
        }
        func(maxAlpha);

        if (call != null)
        {
            call();
        }
    }

    /// <summary>
    /// Runs in two phases: up from minAlpha to maxAlpha, then down from maxAlpha to minAlphaEnd,
    /// which may differ from the starting minAlpha, for example 0 to 1 and then back to 0.5.
    /// </summary>
    public static IEnumerator FadeInOut(Material mat, float fadeInTime = 1.5f, float fadeOutTime = 1.5f, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1, float minAlphaEnd = 0)
	{
		Color currentColor = mat.color;
		Color fadedColor = currentColor;
		fadedColor.a = minAlpha;
		for (float i = 0; i <= fadeInTime; i += Time.deltaTime)
		{
			fadedColor.a = MathHelperFunctions.MapRange(i / fadeInTime, minAlpha, maxAlpha);
			mat.SetColor("_Color", fadedColor);
			yield return null;
		}
		for (float i = fadeOutTime; i >= 0; i -= Time.deltaTime)
		{
			fadedColor.a = MathHelperFunctions.MapRange(i / fadeOutTime, minAlphaEnd, maxAlpha);
			mat.SetColor("_Color", fadedColor);
			yield return null;
		}
        fadedColor.a = minAlphaEnd;
        mat.SetColor("_Color", fadedColor);
        if (call != null)
        {
            call();
        }
    }
	/// <summary>
	/// Same two phases through the callback. There is no call before the loop, but its first step
	/// maps to minAlpha anyway.
	/// </summary>
	public static IEnumerator FadeInOut(SetAlpha func, float fadeInTime = 1.5f, float fadeOutTime = 1, UnityAction call = null, float minAlpha = 0, float maxAlpha = 1, float minAlphaEnd = 0)
    {
        float alpha = minAlpha;
        for (float i = 0; i <= fadeInTime; i += Time.deltaTime)
        {
            alpha = MathHelperFunctions.MapRange(i / fadeInTime, minAlpha, maxAlpha);
            func(alpha);
            yield return null;
        }
        for (float i = fadeOutTime; i >= 0; i -= Time.deltaTime)
        {
            alpha = MathHelperFunctions.MapRange(i / fadeOutTime, minAlphaEnd, maxAlpha);
            func(alpha);
            yield return null;
        }
        func(minAlphaEnd);

        if (call != null)
        {
            call();
        }
    }

}
