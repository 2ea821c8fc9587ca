/*
 * Lists three professions plus None, and holds one counter per profession, each starting at 0.
 */
using UnityEngine;

public class Professions : Singleton<Professions>
{
    public enum Profession
    {
        Cashier,
        Teacher,
        Nurse,
        None
    }

    public int nrOfTeachers = 0;
    public int nrOfCashiers = 0;
    public int nrOfNurses = 0;

    public Professions()
    {

    }
}
