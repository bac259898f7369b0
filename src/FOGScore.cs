/// <summary>
/// A game score of the online API, as SettingsAPI's ScoresCallback hands them on.
/// </summary>
public class FOGScore
{
}
