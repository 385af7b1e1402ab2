/*
 * Activates a list of objects once the game camera's z position reaches this trigger, then
 * disables itself so this happens only once.
 */
using UnityEngine;

public class ScrollTrigger : MonoBehaviour {
	
	
	public GameObject[] activateOnEnter;
	
	
	private Vector3 position;
	
	void Awake () {
		position = transform.position;
		
		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		if (bc) {
			// Moves the threshold back by half the collider's world depth; for example, size 4 at
			// scale 2 shifts it by 4.
			position.z -= bc.size.z * 0.5f * transform.lossyScale.z;
		}
	}
	
	void Update (){
		if (GameCamera.singleton.Position.z >= position.z) {
			ActivateObjects(activateOnEnter);
			
			enabled = false;
		}
	}
	
	void ActivateObjects(GameObject[] gameObjects) {
		foreach (GameObject go in gameObjects){
			if (go) {
				go.SetActive(true);
			}
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(transform.position, transform.position+Vector3.up*10);
	}
}
