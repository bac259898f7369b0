// Stand-in for the JSONObject library: the game only names the type (SettingsAPI's JSONCallback).
public class JSONObject
{
}
