/*
 * Shows a colored round switch on a tile as two sprites, on and off, with only the one that
 * matches its state visible. The constructor picks both images from the color and hides the other
 * one; switchOff only moves an on switch to off, and nothing here turns it back on.
 */
using UnityEngine;

public class Switch : FContainer {
	public int tileX;
	public int tileY;
	
	public SwitchColor color;
	public SwitchState state;
	
	private static int SWITCH_STATES = 2;
	
	/// <summary>
	/// Index 0 holds the on image and index 1 the off image; SWITCH_STATES sizes the array.
	/// </summary>
	private FSprite[] _sprites = new FSprite[SWITCH_STATES];
	
	public Switch (SwitchColor color, SwitchState state, int tileX, int tileY) : base()
	{
		this.color = color;
		this.state = state;
		this.tileX = tileX;
		this.tileY = tileY;

		string onImageName = string.Empty;
		string offImageName = string.Empty;
		
		switch(color) {
		case SwitchColor.SwitchColorRed:
			onImageName = "Common_27_SwitchRoundRedOn";
			offImageName = "Common_26_SwitchRoundRedOff";
			break;
		case SwitchColor.SwitchColorGreen:
			onImageName = "Common_25_SwitchRoundGreenOn";
			offImageName = "Common_24_SwitchRoundGreenOff";
			break;
		case SwitchColor.SwitchColorBlue:
			onImageName = "Common_23_SwitchRoundBlueOn";
			offImageName = "Common_22_SwitchRoundBlueOff";
			break;
		}
		
		_sprites[0] = new FSprite(onImageName);
		AddChild(_sprites[0]);
		
		_sprites[1] = new FSprite(offImageName);
		AddChild(_sprites[1]);
		
		if (state == SwitchState.SwitchStateOn) {
			_sprites[1].isVisible = false;
		} else {
			_sprites[0].isVisible = false;
		}
	}
	
	/// <summary>
	/// Has no effect on a switch that is already off.
	/// </summary>
	public void switchOff() {
		if (state == SwitchState.SwitchStateOn) {
			_sprites[1].isVisible = true;
			_sprites[0].isVisible = false;
			state = SwitchState.SwitchStateOff;
		}
	}
};
