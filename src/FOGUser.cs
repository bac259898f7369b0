/// <summary>
/// A user of the game's online API, as SettingsAPI's UserCallback hands it on.
/// </summary>
public class FOGUser
{
}
