/*
 * Shows a level button as locked, or as unlocked with zero to three filled stars, and takes its
 * level index from the label text.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public static string StarEmpty="starEmpty";
	public static string StarFull="star";
	
	public UILabel LevelNumber;
	public UISprite Lock;
	
	public UISprite Star1;
	public UISprite Star2;
	public UISprite Star3;
	
	[HideInInspector]
	public int IdxLevel;
	
	public void Awake()
	{
		// A label of "3" gives index 2; if the label cannot be parsed the value is 0, which
		// becomes -1.
		int.TryParse(LevelNumber.text,out IdxLevel);
		IdxLevel--;
	}
	
	public void SetStatus(int numStars)
	{
		UIButton btn=GetComponent<UIButton>();
		
		// A negative star count means locked; the star sprites are still set, all empty.
		if (numStars < 0)
		{
			btn.isEnabled=false;
		
			Lock.gameObject.SetActive(true);
			LevelNumber.gameObject.SetActive(false);
			Star1.gameObject.SetActive(false);
			Star2.gameObject.SetActive(false);
			Star3.gameObject.SetActive(false);
		}
		else
		{
			btn.isEnabled=true;

			Lock.gameObject.SetActive(false);
			LevelNumber.gameObject.SetActive(true);
			Star1.gameObject.SetActive(true);
			Star2.gameObject.SetActive(true);
			Star3.gameObject.SetActive(true);
		}
		
		Star1.spriteName= numStars < 1 ? StarEmpty : StarFull;
		Star2.spriteName= numStars < 2 ? StarEmpty : StarFull;
		Star3.spriteName= numStars < 3 ? StarEmpty : StarFull;
	}
}
