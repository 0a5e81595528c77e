/*
 * Builds a map object for a powerup pickup: it stores the powerup type and adds one sprite whose
 * image is chosen by that type.
 */
using UnityEngine;

public class Powerup : TileObject {
	public PowerupType powerupType { get; set; }
	
	public Powerup (PowerupType powerupType) : base() {
		this.powerupType = powerupType;
		
		// Any type not matched below keeps this empty name when the sprite is built.
		string imageName = string.Empty;
		switch(powerupType) {
		case PowerupType.PowerupTypeAngry:
			imageName  = "Common_07_AngryPowerup";
			break;
		case PowerupType.PowerupTypeInvisble:
			imageName  = "Common_08_InvisiblePowerup";
			break;
		case PowerupType.PowerupTypeTiny:
			imageName  = "Common_09_ShrinkPowerup";
			break;
		}
	
		FSprite powerup = new FSprite(imageName);
		AddChild(powerup);
	}
}
