/*
 * Player variant whose only addition is a public Transform for its model.
 */
using UnityEngine;

public class PlayerWingman : Player
{	
	public Transform _WingmanModel;
}
