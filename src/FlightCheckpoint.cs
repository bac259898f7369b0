/*
 * Animates a ring checkpoint that SetNextState moves from Inactive to Active to Disabled. Each
 * step sets anim to 1. Active grows the inner ring from 0.55 to full scale over 1.2 s, then spins
 * the rings in opposite directions. Disabled waits one second, then shrinks the whole checkpoint
 * to zero over 1.2 s.
 */
using UnityEngine;

public class FlightCheckpoint : MonoBehaviour {

	public enum State{
		Inactive,
		Active,
		Disabled
	}
	State crtState = State.Inactive;
	
	static readonly Vector3 NonUniformScale = new Vector3(1, 1, 1.01f);
	
	const float DefaultInnerRigScale = 0.55f;
	const float StateChangeAnimSpeed = 1f / 1.2f;
	const float WaitTimeBeforeDisable = 1f;
	const float RotationSpeed = 45;
	float anim;
	
	public int Id;
	public Transform OuterRing, InnerRing;
	
	static Color GizmoColor = new Color(1, 0.5f, 0);
	

	void Update(){
	
		if(crtState == State.Active){
		
			if(anim > 0)
			{
				anim -= Time.deltaTime * StateChangeAnimSpeed;
				InnerRing.localScale = NonUniformScale * Mathf.Lerp(1, DefaultInnerRigScale, anim);
			}
			else
			{
				Vector3 rotation = new Vector3(0, 0, Time.deltaTime * RotationSpeed);
				OuterRing.Rotate(rotation, Space.Self);
				InnerRing.Rotate(-rotation, Space.Self);
			}
		}
		else if (crtState == State.Disabled && anim > 0)
		{
			
			if (anim > 0.5f)
			{
				// Lowers anim from 1 to 0.5 over WaitTimeBeforeDisable seconds with no visible
				// change.
				anim -= 0.5f * Time.deltaTime / WaitTimeBeforeDisable;
			}
			else
			{
				anim -= 0.5f * Time.deltaTime * StateChangeAnimSpeed;
				// Scale is 2 * anim clamped, so it goes from full size at anim 0.5 to zero at anim
				// 0.
				transform.localScale = NonUniformScale * Mathf.Clamp01(2 * anim);
			}
		}
	}
	
	public void SetNextState(bool reset = false){
		if(reset)
		{
			crtState = State.Inactive;
			transform.localScale = NonUniformScale;
			OuterRing.localEulerAngles = Vector3.zero;
			InnerRing.localEulerAngles = Vector3.zero;
			InnerRing.localScale = NonUniformScale * DefaultInnerRigScale;
			anim = 0;
		}
		else if(crtState != State.Disabled)
		{
			// The step is Inactive to Active or Active to Disabled; Disabled stays until a reset.
			crtState++;
			anim = 1;
		}
	}

	
	public void OnDrawGizmos(){
		Gizmos.color = GizmoColor;
		Vector3 start = transform.position;
		Gizmos.DrawLine(start, start + transform.forward * 200);
	}
}
