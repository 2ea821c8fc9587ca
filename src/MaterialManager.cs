/*
 * Switches a list of materials between full alpha and a reduced alpha with timed fades, and sets
 * them back to full alpha on Start and OnDisable. materialsAreOpaque records the last direction
 * requested, and ToggleMaterialOpacity uses it to pick the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
	public List<Material> materials;
	public float fadingTime = 1;
	public float minAlpha = 1;
	public float maxAlpha = 0.3f;

    private bool materialsAreOpaque;

    private void Start()
    {
        SetMaterialsOpaque();
    }

    public void ToggleMaterialOpacity()
    {
        if (materialsAreOpaque)
        {
            MakeMaterialsTransparent();
        }
        else
        {
            MakeMaterialsOpaque();
        }
    }
    public void MakeMaterialsOpaque()
    {

        for (int i = 0; i < materials.Count; i++)
        {
            // The fields are passed swapped into the tween's min and max, so with the defaults
            // this fades from 0.3 up to 1; MakeMaterialsTransparent likewise fades from 1 down to
            // 0.3.
            StartCoroutine(MyAlphaTween.FadeIn(materials[i], fadingTime, null, maxAlpha, minAlpha));
        }
        materialsAreOpaque = true;
    }

    public void MakeMaterialsTransparent()
    {
        for (int i = 0; i < materials.Count; i++)
        {
            StartCoroutine(MyAlphaTween.FadeOut(materials[i], fadingTime, null, maxAlpha, minAlpha));
        }
        materialsAreOpaque = false;
    }

    public void SetMaterialsOpaque()
    {
        foreach (var material in materials)
        {
            material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
        }
        materialsAreOpaque = true;
    }

    private void OnDisable()
    {
        SetMaterialsOpaque();
    }
}
