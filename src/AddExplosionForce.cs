/*
 * Pushes rigidbodies that enter this trigger away from its centre, with a force that falls off
 * with distance, only while the collider is on between activation and timeout.
 */
using UnityEngine;

public class AddExplosionForce : MonoBehaviour {
	public float _Force;
	public float _ActivationTime =0;
	public enum ExplodeePivot {TransformPivot,CenterOfMass}
	public ExplodeePivot _ForcePivot =ExplodeePivot.TransformPivot;
	
	public Vector3 _ForceOffset =Vector3.zero;
	public float _Timeout =0;
	public float _AttenuationExponent =3;
	
	void Awake () {
		// The collider stays off until Start or Activate turns it on, so no trigger fires before
		// the activation time.
		collider.enabled=false;
	}
	
	void Start(){
		
		if(_ActivationTime>0){
			Invoke("Activate",_ActivationTime);
		}
		else{
			collider.enabled=true;
		}
		if(_Timeout>0){
			Invoke("Deactivate",_Timeout);
		}
		
	}
	void Activate(){
		collider.enabled=true;
	}
	
	void Deactivate(){
		collider.enabled=false;
	}
	
	void OnTriggerEnter(Collider other){
		
		if(other.rigidbody){
			Vector3 pos=(_ForcePivot==ExplodeePivot.TransformPivot)? other.transform.position: other.rigidbody.worldCenterOfMass;
			// Force divided by distance to the power of the exponent, with distance clamped to
			// 0.5..1000: Force 100, distance 2, exponent 3 gives 12.5, and distance 0.2 counts as
			// 0.5, giving 800.
			other.rigidbody.AddForceAtPosition((pos+_ForceOffset-transform.position).normalized*_Force/Mathf.Pow(Mathf.Clamp(Vector3.Distance(pos,transform.position),0.5f,1000),_AttenuationExponent),pos+_ForceOffset);
				
		}

		
	}
	
	void OnDrawGizmos(){
		if(GetComponent<SphereCollider>()){
			Gizmos.DrawWireSphere(transform.position,GetComponent<SphereCollider>().radius*transform.lossyScale.x);
		}
		
	}
	
}
