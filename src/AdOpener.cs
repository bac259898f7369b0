/*
 * Opens a fixed web page of mobile games and reports the click, with the current level, to the
 * scene's AdManager.
 */
using UnityEngine;

public class AdOpener : MonoBehaviour {
	private string url;
    // open the mentioned url
   public void OpenURL()
    {
		url="http://www.arcade-hub.example/?utm_source=&utm_medium=unity-game&utm_campaign=C130FlightSimTraining";
        Application.OpenURL(url);
        FindObjectOfType<AdManager>().IASClicked(url, "Level: " + Tutorial.LevelNumber);
    }
    public void ParseURL(string _url)
    {
    }

}
