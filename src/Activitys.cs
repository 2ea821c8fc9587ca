/// <summary>
/// What an agent can go out to do. Lockdown stages drop values from the end, so the activities
/// closed first under lockdown come last.
/// </summary>
public enum Activitys
{
    home,
    hospital,
    supermarket,
    school,
    store,
    restaurant,
    club
}
