using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character base.
/// </summary>
public class CharacterBase : FContainer {

	/// <summary>
	/// Must equal the length of the state name array in the constructor; the loop indexes it
	/// directly, so a mismatch throws or skips an animation.
	/// </summary>
	private static int CHARACTER_STATES = 5;

	private FAnimatedSprite _animatedSprite = null;

	private int _startTileX;
	private int _startTileY;
	private CharacterState _startState;
	private Vector2 _startPosition;

	public int tileX { get; set; }						// x tile position on board
	public int tileY { get; set; }						// y tile position on board
	public CharacterState state { get; set; }			// current state of the character
	public bool isMoving { get; set; }					// whether or not the character is currently moving
	public float speed { get; set; }					// speed of character
	public bool isWalkingThroughDoor = false;			// whether or not the character is currently walking through a door
	public CharacterState nextState = CharacterState.CharacterStateNone;
	public CharacterPowerupState powerupState = CharacterPowerupState.CharacterPowerupStateNone;
	public bool hasStarted = false;						// whether or not the character has started the game

	/// <summary>
	/// Initializes a new instance of the <see cref="CharacterBase"/> class.
	/// </summary>
	/// <param name="name">Name of the character.</param>
	/// <param name="state">State.</param>
	/// <param name="tileX">Tile x.</param>
	/// <param name="tileY">Tile y.</param>
	/// <param name="speed">Speed.</param>
	/// <param name="position">Position.</param>
	public CharacterBase(string name, CharacterState state, int tileX, int tileY, float speed, Vector2 position) {
		isMoving = false;
		// The start values are kept so Reset can put the character back exactly where and how it
		// began.
		this.state = _startState = state;
		this.tileX = _startTileX = tileX;
		this.tileY = _startTileY = tileY;
		this.speed = speed;
		isWalkingThroughDoor = false;
		nextState = CharacterState.CharacterStateNone;
		powerupState = CharacterPowerupState.CharacterPowerupStateNone;
		hasStarted = false;
		_startPosition = position;
		x = position.x;
		y = position.y;

		// The atlas has to be loaded before the sprite is created, because frame names such as
		// name + "Down1" resolve against it.
		Futile.atlasManager.LoadAtlas("Atlases/" + name);
		_animatedSprite = new FAnimatedSprite(name, name + "Down1");
		AddChild(_animatedSprite);

		string[] states = new string[]{"Up", "Right", "Down", "Left", "Death"};
		for (int i = 0; i < CHARACTER_STATES; i++) {
			// Every animation uses frames 1 to 12, so each atlas needs twelve frames per direction
			// plus twelve for death.
			int[] spriteList = new int[12]{1,2,3,4,5,6,7,8,9,10,11,12};
			float frameFactor = 1000f;
			// Index 4 is "Death"; its factor is four times the walking one, so for speed 2 walking
			// gets 0.025 * 2 * 1000 = 50 and death gets 200.
			if (i == 4) {
				frameFactor = 4000f;
			}
			_animatedSprite.addAnimation(new FAnimation(states[i], spriteList, (int)(0.025f * speed *  frameFactor), true));
		}

		// Starts paused, so the character shows its first frame without animating or counting as
		// moving until the state is set again.
		setState(this.state, true);
	}

	/// <summary>
	/// Stops the current action.
	/// </summary>
	public void StopCurrentAction() {
		_animatedSprite.pause(true);
		isMoving = false;

		List<Tween> tweens = Go.tweensWithTarget(this, false);
		for (int i = 0; i < tweens.Count; i++) {
			Tween tween = tweens[i];
			// Tweens tagged with id 100 are the powerup tweens; they survive a change of direction
			// so a powerup keeps running while the character turns.
			if (tween.id != 100) {
				Go.removeTween(tween);
			}
		}
	}

	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="paused">If set to <c>true</c> paused.</param>
	public void setState(CharacterState state, bool paused = false) {
		StopCurrentAction();
		// Dying removes even the id 100 powerup tweens, then restores the powerup look at once,
		// because the chain that would end it has been killed.
		if (state == CharacterState.CharacterStateDying) {
			Go.killAllTweensWithTarget(this);
			Go.killAllTweensWithTarget(_animatedSprite);
			PowerupFinishedCallback(null);
		}
		this.state = state;
		string animation = string.Empty;
		switch (state) {
			case CharacterState.CharacterStateWalkingUp:
				animation = "Up";
				break;
			case CharacterState.CharacterStateWalkingRight:
				animation = "Right";
				break;
			case CharacterState.CharacterStateWalkingDown:
				animation = "Down";
				break;
			case CharacterState.CharacterStateWalkingLeft:
				animation = "Left";
				break;
			case CharacterState.CharacterStateDying:
				animation = "Death";
				break;
		}
		// States with no animation, such as None, leave the sprite stopped and isMoving false.
		if (!string.IsNullOrEmpty(animation)) {
			_animatedSprite.play(animation, true, paused);
			if (!paused) {
				isMoving = true;
			}
		}
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset() {
		Go.killAllTweensWithTarget(this);
		Go.killAllTweensWithTarget(_animatedSprite);
		PowerupFinishedCallback(null);
		tileX = _startTileX;
		tileY = _startTileY;
		state = _startState;
		hasStarted = false;
		x = _startPosition.x;
		y = _startPosition.y;
		// Tweens are killed first so no pending powerup callback can change scale, colour or alpha
		// after the reset; an active powerup is ended with its scale, colour or alpha put back.
		setState(state, true);
	}

	/// <summary>
	/// Starts the powerup.
	/// </summary>
	/// <param name="powerup">Powerup.</param>
	public void StartPowerup(CharacterPowerupState powerup) {
		powerupState = powerup;

		// The switch does not depend on i, so the same powerup tween is started four times over.
		for (int i = 0; i < CHARACTER_STATES - 1; i++) {
			switch(powerupState) {
				case CharacterPowerupState.CharacterPowerupStateAngry:
					Go.to(_animatedSprite, 1.5f, new TweenConfig().setId(100).colorProp("color", Color.red, false));
					break;
				case CharacterPowerupState.CharacterPowerupStateInvisible:
					Go.to(_animatedSprite, 1.5f, new TweenConfig().setId(100).floatProp("alpha", 0.47f, false));
					break;
				case CharacterPowerupState.CharacterPowerupStateTiny:
					Go.to(this, 1.5f, new TweenConfig().setId(100).floatProp("scale", 0.5f, false));
					break;
			}
		}

		// Rotation is tweened to 0 only as a five second timer; its id of 100 keeps direction
		// changes from cancelling it before EndPowerup runs.
		Go.to(this, 5f, new TweenConfig().setId(100).floatProp("rotation", 0f, false).onComplete(EndPowerup));
	}

	/// <summary>
	/// Ends the powerup.
	/// </summary>
	/// <param name="tween">Tween.</param>
	private void EndPowerup(AbstractTween tween) {
		TweenChain powerupTweens = new TweenChain();
		// Four ping-pong passes of three 0.25 s steps give about 3 s of flashing after the 5 s
		// powerup hold.
		powerupTweens.setIterations(4, LoopType.PingPong);
		powerupTweens.setOnCompleteHandler(PowerupFinishedCallback);
		switch(powerupState) {
			case CharacterPowerupState.CharacterPowerupStateAngry:
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().colorProp("color", Color.white, false)));
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().colorProp("color", Color.red, false)));
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().colorProp("color", Color.white, false)));
				break;
			case CharacterPowerupState.CharacterPowerupStateInvisible:
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().floatProp("alpha", 1f, false)));
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().floatProp("alpha", 0.47f, false)));
				powerupTweens.append(new Tween(_animatedSprite, 0.25f, new TweenConfig().floatProp("alpha", 1f, false)));
				break;
			case CharacterPowerupState.CharacterPowerupStateTiny:
				powerupTweens.append(new Tween(this, 0.25f, new TweenConfig().floatProp("scale", 1f, false)));
				powerupTweens.append(new Tween(this, 0.25f, new TweenConfig().floatProp("scale", 0.5f, false)));
				powerupTweens.append(new Tween(this, 0.25f, new TweenConfig().floatProp("scale", 1f, false)));
				break;
		}

		powerupTweens.play();
	}

	/// <summary>
	/// Powerups the finished callback.
	/// </summary>
	/// <param name="tween">Tween.</param>
	private void PowerupFinishedCallback(AbstractTween tween) {
		// Snaps the property back in case the flashing chain stopped partway; with no powerup
		// active this only resets the state to None.
		switch(powerupState) {
			case CharacterPowerupState.CharacterPowerupStateAngry:
				_animatedSprite.color = Color.white;
				break;
			case CharacterPowerupState.CharacterPowerupStateInvisible:
				_animatedSprite.alpha = 1f;
				break;
			case CharacterPowerupState.CharacterPowerupStateTiny:
				scale = 1f;
				break;
		}
		powerupState = CharacterPowerupState.CharacterPowerupStateNone;
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	public void Pause() {
		// Powerup colour and alpha tweens target the sprite, not the container, so both targets
		// have to be paused.
		List<Tween> tweens = Go.tweensWithTarget(this, true);
		foreach (Tween tween in tweens) {
			tween.pause();
		}
		tweens = Go.tweensWithTarget(_animatedSprite, true);
		foreach (Tween tween in tweens) {
			tween.pause();
		}
		_animatedSprite.pause(true);
	}

	/// <summary>
	/// Unpause this instance.
	/// </summary>
	public void Unpause() {
		List<Tween> tweens = Go.tweensWithTarget(this, true);
		foreach (Tween tween in tweens) {
			tween.play();
		}
		tweens = Go.tweensWithTarget(_animatedSprite, true);
		foreach (Tween tween in tweens) {
			tween.play();
		}
		// A character that was standing still stays on its frozen frame after unpausing.
		if (isMoving) {
			_animatedSprite.pause(false);
		}
	}

	/// <summary>
	/// Gets the bound rect.
	/// </summary>
	/// <returns>The bound rect.</returns>
	public Rect GetBoundRect() {
		// Shrinks the hit box by a quarter of the width and a fifth of the height on each side; a
		// 100 by 100 frame gives a 50 by 60 box centred on x, y.
		float border_width = (_animatedSprite.textureRect.width * 0.25f);
		float border_height = (_animatedSprite.textureRect.height * 0.2f);
		return new Rect(x - _animatedSprite.textureRect.width / 2 + border_width, y - _animatedSprite.textureRect.height / 2 + border_height, _animatedSprite.textureRect.width - border_width * 2, _animatedSprite.textureRect.height - border_height*2);
	}

	/// <summary>
	/// Gets the size.
	/// </summary>
	/// <returns>The size.</returns>
	public Rect GetSize() {
		return _animatedSprite.textureRect;
	}
}
