/*
 * Fades or recolors a set of renderers, materials, UI graphics and sprite renderers together, so
 * one object can be shown, hidden or tinted as a unit. Renderers are driven through a
 * MaterialPropertyBlock on the "_Color" property, so their shared materials are not edited, while
 * the other kinds get their color assigned directly. Fades run as coroutines from MyAlphaTween and
 * MyColorTween, with SetObjectAlpha and SetObjectColor as the per-frame callbacks. One alpha
 * handle and one color handle are kept, so a new fade can stop the old one. Init runs from Awake,
 * or first from Show or Hide. It drops null entries and prepares the renderers once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadingObject: MonoBehaviour
{
    [SerializeField]
    public float fadingTime = 1;
    [SerializeField]
    private System.Collections.Generic.List<Renderer> renderers = new System.Collections.Generic.List<Renderer>();
    [SerializeField]
    private System.Collections.Generic.List<Material> materials = new System.Collections.Generic.List<Material>();
    [SerializeField]
    private System.Collections.Generic.List<Graphic> unityUIElements = new System.Collections.Generic.List<Graphic>();
    [SerializeField]
    private System.Collections.Generic.List<SpriteRenderer> sprites = new System.Collections.Generic.List<SpriteRenderer>();

    /// <summary>
    /// Set when a fade starts and cleared by its completion callback or by the Cancel methods, so a
    /// non-null handle means that fade is still running.
    /// </summary>
    Coroutine fadeCoroutine;
    Coroutine colorCoroutine;
    /// <summary>
    /// One block is reused for every renderer: each write reads the renderer's block into it,
    /// changes the color and writes it back.
    /// </summary>
    MaterialPropertyBlock materialPropertyBlock;
    const string shaderColorProperty = "_Color";
    /// <summary>
    /// Makes Init run its cleanup only once, whichever of Awake, Show or Hide calls it first.
    /// </summary>
    private bool initialized = false;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (initialized)
        {
            return;
        }
        PrepareObjectParts();
        initialized = true;
    }

    private void PrepareObjectParts()
    {
        this.RemoveEmptyElements(renderers);
        PrepareRenderers();
        this.RemoveEmptyElements(materials);
        this.RemoveEmptyElements(unityUIElements);
        this.RemoveEmptyElements(sprites);
    }

    private void RemoveEmptyElements<T>(System.Collections.Generic.List<T> list)
    {
        // Walks backwards so RemoveAt does not shift elements that are still to be checked.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i] == null)
            {
                list.RemoveAt(i);
                Debug.LogWarningFormat("FadingObject on {0} has a deleted or empty object on it", gameObject);
            }
        }
    }

    private void PrepareRenderers()
    {
        // Created here, so the AddObject(Renderer) overload relies on Init having run.
        materialPropertyBlock = new MaterialPropertyBlock();
        // Iterates a copy because AddObject can remove a renderer from the list being walked,
        // which a foreach over the list itself would not allow.
        foreach (Renderer renderer in renderers.ToArray())
        {
            AddObject(renderer);
        }
    }

    public void FadeColor(Color targetColor, float time = .5f, UnityEngine.Events.UnityAction call = null)
    {
        // Only the color coroutine is stopped; a running alpha fade continues alongside.
        CancelColorFading();
        if (IsEmpty())
        {
            return;
        }
        // A coroutine cannot start on an inactive GameObject, so when the object is inactive the
        // end value is applied at once and the callback runs immediately. FadeIn and FadeOut do
        // the same.
        if (gameObject.activeInHierarchy)
        {
            // The tween starts from the color of the first element found by GetObjectColor.
            colorCoroutine = StartCoroutine(MyColorTween.FadeFromTo(SetObjectColor, targetColor, GetObjectColor(), time, () => {
                if (call != null)
                {
                    call();
                }
                colorCoroutine = null;
            }));
        }
        else
        {
            SetObjectColor(targetColor);
            if (call != null)
            {
                call();
            }
        }
    }

    public void FadeIn(UnityEngine.Events.UnityAction call = null, float time = 1, float maxAlpha = 1)
    {
        CancelFading();
        // Returns without calling the callback when the first found element's alpha is exactly 1,
        // even if maxAlpha is lower.
        if (IsEmpty() || GetFirstFoundObjectAlpha() == 1)
        {
            return;
        }
        if (gameObject.activeInHierarchy)
        {
            // The tween first sets alpha 0, so the fade always starts from transparent, not from
            // the current alpha.
            fadeCoroutine = StartCoroutine(MyAlphaTween.FadeIn(SetObjectAlpha, time, () => { 
                if (call != null) 
                { 
                    call(); 
                } 
                fadeCoroutine = null;
            }, minAlpha: 0, maxAlpha: maxAlpha));
        }
        else
        {
            SetObjectAlpha(maxAlpha);
            if (call != null) 
            { 
                call(); 
            }
        }
    }

    public void FadeOut(UnityEngine.Events.UnityAction call = null, float time = 1,  float from = 1, float to = 0)
    {
        CancelFading();
        // When already transparent there is nothing to fade, and the callback runs at once, so Hide
        // still deactivates the object.
        if (IsEmpty() || GetFirstFoundObjectAlpha() == 0)
        {
            if (call != null)
            {
                call();
            }
            return;
        }
        if (gameObject.activeInHierarchy)
        {
            // The tween jumps to the from value first and runs on unscaled time, so it still
            // advances when Time.timeScale is 0.
            fadeCoroutine = StartCoroutine(MyAlphaTween.FadeOut(SetObjectAlpha, time, () => { 
                if (call != null) 
                { 
                    call(); 
                } 
                fadeCoroutine = null;
            },minAlpha: to, maxAlpha: from));    
        }
        else
        {
            SetObjectAlpha(to);
            if (call != null)
            {
                call();
            }
        } 
    }

    public void CancelColorFading()
    {
        if (colorCoroutine != null)
        {
            StopCoroutine(colorCoroutine);
            colorCoroutine = null;
        }
    }
    public void CancelAlphaFading()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
    }

    public void CancelFading()
    {
        CancelColorFading();
        CancelAlphaFading();
    }
    public void AddObject(Renderer renderer)
    {
        if (renderer == null)
        {
            return;
        }
        // A renderer whose shared material has _Color gets that color copied into its property
        // block, so later alpha or RGB changes start from the material's value.
        if (renderer.sharedMaterial.HasProperty(shaderColorProperty))
        {
            renderer.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetColor(shaderColorProperty, renderer.sharedMaterial.GetColor(shaderColorProperty));
            renderer.SetPropertyBlock(materialPropertyBlock);
            // Prevents duplicates; during PrepareRenderers the renderer is already in the list.
            if (renderers.Contains(renderer) == false)
            {
                renderers.Add(renderer);
            }
        }
        else
        {
            // if the renderer does not have a color property on the shader instead of a renderer they can add the material
            AddObject(renderer.material);
            // renderer.material gives this renderer its own material instance, which is then faded
            // through the materials list, so the renderer leaves the renderers list.
            RemoveObject(renderer);
        }
    }    

    public void AddObject(Material material)
    {
        if (materials.Contains(material) == false)
        {
            materials.Add(material);
        }
    }    

    public void AddObject(Graphic graphic)
    {
        if (unityUIElements.Contains(graphic) == false)
        {
            unityUIElements.Add(graphic);
        }
    }
    public void AddObject(SpriteRenderer sprite)
    {
        if (sprites.Contains(sprite) == false)
        {
            sprites.Add(sprite);
        }
    }

    public void RemoveObject(Renderer renderer)
    {
        renderers.Remove(renderer);
    }
    public void RemoveObject(Material material)
    {
        materials.Remove(material);
    }
    public void RemoveObject(Graphic graphic)
    {
        unityUIElements.Remove(graphic);
    }
    public void RemoveObject(SpriteRenderer sprite)
    {
        sprites.Remove(sprite);
    }
    public void Clear()
    {
        unityUIElements.Clear();
        materials.Clear();
        sprites.Clear();
        renderers.Clear();
    }
    public bool Contains(Graphic graphic)
    {
        return unityUIElements.Contains(graphic);
    }
    public bool Contains(Material material)
    {
        return materials.Contains(material);
    }
    public bool Contains(SpriteRenderer sprite)
    {
        return sprites.Contains(sprite);
    }
    public bool IsEmpty()
    {
        if (renderers.Count + materials.Count + unityUIElements.Count + sprites.Count == 0)
        {
            return true;
        }
        return false;
    }

    public void SetObjectAlpha(float alpha)
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            if (renderers[i] == null)
            {
                continue;
            }
            // Each renderer keeps its own override color, and only its alpha is replaced here
            // while RGB stays.
            renderers[i].GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetColor(shaderColorProperty, materialPropertyBlock.GetColor(shaderColorProperty).SetAlpha(alpha));
            renderers[i].SetPropertyBlock(materialPropertyBlock);
            // Empties the shared block after each renderer so no values stay in it between writes.
            materialPropertyBlock.Clear();
        }
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].color = materials[i].color.SetAlpha(alpha);
        }
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].color = sprites[i].color.SetAlpha(alpha);
        }
        for (int i = 0; i < unityUIElements.Count; i++)
        {
            unityUIElements[i].color = unityUIElements[i].color.SetAlpha(alpha);
        }
    }

    public void SetObjectColor(Color color)
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetColor(shaderColorProperty, materialPropertyBlock.GetColor(shaderColorProperty).SetColorRGB(color));
            renderers[i].SetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.Clear();
        }
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].color = materials[i].color.SetColorRGB(color);
        }
        for (int i = 0; i < unityUIElements.Count; i++)
        {
            unityUIElements[i].color = unityUIElements[i].color.SetColorRGB(color);
        }
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].color = sprites[i].color.SetColorRGB(color);
        }
    }

    public Color Color
    {
        get { return GetObjectColor(); }
        set { SetObjectColor(value); }
    }

    /// <summary>
    /// Reads from the first non-empty list in the order renderers, UI graphics, materials, sprites,
    /// and returns black when all are empty; FadeColor uses it as the fade's start color.
    /// </summary>
    public Color GetObjectColor()
    {
        if (renderers.Count > 0)
        {
            renderers[0].GetPropertyBlock(materialPropertyBlock);
            return materialPropertyBlock.GetColor(shaderColorProperty);
        }
        if (unityUIElements.Count > 0)
        {
            return unityUIElements[0].color;
        }
        if (materials.Count > 0)
        {
            return materials[0].color;
        }
        if (sprites.Count > 0)
        {
            return sprites[0].color;
        }
        Debug.Log("You're trying to get a color from a fadingObject that has no content.");
        return Color.black;
    }

    /// <summary>
    /// Uses the same order as GetObjectColor and returns 0 when empty. FadeIn and FadeOut check
    /// only this one value to decide whether to skip.
    /// </summary>
    public float GetFirstFoundObjectAlpha()
    {
        if (renderers.Count > 0 && renderers[0] != null)
        {
            renderers[0].GetPropertyBlock(materialPropertyBlock);
            return materialPropertyBlock.GetColor(shaderColorProperty).a;
        }
        if (unityUIElements.Count > 0)
        {
            return unityUIElements[0].color.a;
        }
        if (materials.Count > 0)
        {
            return materials[0].color.a;
        }
        if (sprites.Count > 0)
        {
            return sprites[0].color.a;
        }
        Debug.Log("You're trying to get the alpha from a fadingObject that has no content.");
        return 0;
    }

  

    // these functions make the script easier to use to have the same behaviour as hideableUI
    public void Show()
    {
        Init();
        // Activating before FadeIn lets it start a coroutine, as long as the parents are active,
        // instead of snapping straight to alpha 1.
        gameObject.SetActive(true);
        FadeIn(null, fadingTime, 1f);
    }
    public void Hide()
    {
        Init();
        // Deactivation happens in the completion callback, so the object stays visible until alpha
        // reaches 0. If it is inactive in the hierarchy, the callback, and so the deactivation,
        // runs at once.
        FadeOut(() => { gameObject.SetActive(false); }, fadingTime, 1, 0);
    }
}
