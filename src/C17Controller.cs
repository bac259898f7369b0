/*
 * Runs the C17's gear and ramp-door animations. With DemoStart set, Start begins LandingMode,
 * which opens the doors and lowers the gear, then after 5 seconds hands over to TakeOffMode, which
 * does the reverse. The two coroutines call each other, so the cycle never ends. Each gear method
 * sets its own animator bool and clears the other.
 */
using UnityEngine;
using System.Collections;

public class C17Controller : MonoBehaviour
{
 
	public Animator LocalAnimator;
	public Animation RampDoors;
	public bool DemoStart;
	void Start ()
	{
		if(DemoStart)
		{
			StartCoroutine(LandingMode());
		}
 
	}

	
	void Update ()
	{
 
	}

	public void GearUp()
	{
		LocalAnimator.SetBool("GearUp", true);
		LocalAnimator.SetBool("GearDown", false);
	}

	public void GearDown()
	{
		LocalAnimator.SetBool("GearDown", true);
		LocalAnimator.SetBool("GearUp", false);

	}

	public void CloseDoors()
	{
		// Closing plays the same clip backward, starting from its last frame.
		RampDoors["RampDoorsOpen"].speed = -1.0f;
		RampDoors["RampDoorsOpen"].time = RampDoors["RampDoorsOpen"].length;
		RampDoors.Play("RampDoorsOpen");
	}

	public void OpenDoors()
	{
		RampDoors["RampDoorsOpen"].speed = 1.0f;
		RampDoors["RampDoorsOpen"].time = 0;
		RampDoors.Play("RampDoorsOpen");
	}

	IEnumerator TakeOffMode()
	{
		GearUp();
		CloseDoors();

		yield return new WaitForSeconds(5);

		StartCoroutine(LandingMode());  
	}

	IEnumerator LandingMode()
	{
		OpenDoors();
		GearDown();

		yield return new WaitForSeconds(5);

		StartCoroutine(TakeOffMode());
	}
		
	
 

}
