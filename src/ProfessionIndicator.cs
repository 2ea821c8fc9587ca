/*
 * Shows a profession marker by giving a mesh renderer the material for Cashier, Teacher or Nurse
 * and then enabling it. Profession.None, or a call to DisableIndicator, hides the renderer
 * instead.
 */
using UnityEngine;

public class ProfessionIndicator : MonoBehaviour
{
    public MeshRenderer professionMeshRenderer;
    public Material matTeacher;
    public Material matNurse;
    public Material matCashier;

    public void EnableIndicator(Professions.Profession profession)
    {
        if (profession == Professions.Profession.None)
        {
            professionMeshRenderer.enabled = false;
            return;
        }
        // Every value other than None has a case in the switch, so the renderer is enabled only
        // after one of the three materials has been assigned.
        SetMaterialBasedOnProfession(profession);        
        professionMeshRenderer.enabled = true;
    }

    void SetMaterialBasedOnProfession(Professions.Profession profession)
    {
        switch (profession)
        {
            case Professions.Profession.Cashier:
                professionMeshRenderer.material = matCashier;
                break;
            case Professions.Profession.Teacher:
                professionMeshRenderer.material = matTeacher;
                break;
            case Professions.Profession.Nurse:
                professionMeshRenderer.material = matNurse;
                break;
        }

    }

    public void DisableIndicator()
    {
        professionMeshRenderer.enabled = false;
    }
}
