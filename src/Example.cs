/*
 * Requests a normal-size banner from the MoreGamers singleton at startup.
 */
using UnityEngine;

using MG.Enums;
using MG.Utils;

public class Example : MonoBehaviour {

	void Start ()
	{
		Singleton<MoreGamers>.Instance.banner (BannerSize.NORMAL);
	}
}
