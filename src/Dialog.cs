/*
 * Builds a modal dialog on top of the game: a huge blocking button, a translucent black
 * full-screen polygon, and an opaque black band centred vertically, followed by a title, a
 * word-wrapped message and up to two buttons. Each button exists only when its text is non-empty,
 * and its release is forwarded to a public delegate field that the caller assigns after
 * construction. A handler whose delegate is still null does nothing.
 */
using UnityEngine;

/// <summary>
/// Dialog.
/// </summary>
public class Dialog : FContainer {

	/// <summary>
	/// Button click delegates.
	/// </summary>
	public delegate void OnNoButtonClick();
	public delegate void OnYesButtonClick();

	public OnNoButtonClick onNoButtonClick = null;
	public OnYesButtonClick onYesButtonClick = null;

	/// <summary>
	/// Initializes a new instance of the <see cref="Dialog"/> class.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="okButtonText">Ok button text.</param>
	/// <param name="cancelButtonText">Cancel button text.</param>
	public Dialog(string title, string message, string okButtonText = "", string cancelButtonText = "") {
		// A high sortZ, so the dialog sorts in front of siblings that have lower sortZ values.
		sortZ = 200f;
		FButton block = new FButton("PageIconUnselected");
		// The button is scaled 1000 times so it reaches well past the screen edges. It sits behind
		// the dialog and receives touches aimed at anything under it.
		block.scale = 1000f;
		AddChild(block);

		Vector2[] mainPolyVert = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Futile.screen.height),
			new Vector2(Futile.screen.width, Futile.screen.height),
			new Vector2(Futile.screen.width, 0)
		};
		WTPolygonData mainPolyData = new WTPolygonData(mainPolyVert);
		WTPolygonSprite main = new WTPolygonSprite(mainPolyData);
		main.color = Color.black;
		main.alpha = 0.59f;
		AddChild(main);

		Vector2[] dialogPolyVert = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Futile.screen.height * GameConfig.kDialogHeight),
			new Vector2(Futile.screen.width, Futile.screen.height * GameConfig.kDialogHeight),
			new Vector2(Futile.screen.width, 0)
		};
		WTPolygonData polyData = new WTPolygonData(dialogPolyVert);
		WTPolygonSprite dialog = new WTPolygonSprite(polyData);
		dialog.x = 0;
		// Centres the band, whose height is kDialogHeight of the screen. For a 1000-high screen
		// the band is 370 tall and its y is 500 - 185 = 315, so it spans 315 to 685.
		dialog.y = Futile.screen.halfHeight - (Futile.screen.height * GameConfig.kDialogHeight / 2);
		dialog.color = Color.black;
		AddChild(dialog);

		FLabel titleLabel = new FLabel(GameConfig.kFontName, title);
		titleLabel.x = Futile.screen.halfWidth;
		// Places the title one text height below the band's top edge. For the 1000-high example
		// that edge is at 685.
		titleLabel.y = Futile.screen.halfHeight + (Futile.screen.height * GameConfig.kDialogHeight / 2) - titleLabel.textRect.height;
		titleLabel.scale = 0.75f;
		AddChild(titleLabel);

		// The message is wrapped with a width of 30 before it goes into the label, so long text
		// breaks over several lines.
		message = WTUtils.WordWrap(message, 30);
		FLabel messageLabel = new FLabel(GameConfig.kFontName, message);
		messageLabel.x = Futile.screen.halfWidth;
		messageLabel.y = Futile.screen.halfHeight;
		messageLabel.scale = 0.6f;
		AddChild(messageLabel);

		if (!string.IsNullOrEmpty(cancelButtonText)) {
			FButton noButton = new FButton("BlankRectangleButton");
			// When both buttons exist, they sit one sprite width to the left and to the right of
			// the centre.
			noButton.x = Futile.screen.halfWidth - noButton.sprite.width;
			// Button y is the band height plus a quarter of the sprite height. For a 1000-high
			// screen and a 40-high sprite this gives 370 + 10 = 380.
			noButton.y = Futile.screen.height * GameConfig.kDialogHeight + noButton.sprite.height / 4;
			AddChild(noButton);
			noButton.SignalRelease += HandleNoButtonClick;

			FLabel noButtonLabel = new FLabel(GameConfig.kFontName, cancelButtonText);
			noButtonLabel.scale = 0.8f;
			noButton.AddChild(noButtonLabel);
		}

		if (!string.IsNullOrEmpty(okButtonText)) {
			FButton yesButton = new FButton("BlankRectangleButton");
			// With no cancel text the yes button is the only button, so it is centred.
			if (string.IsNullOrEmpty(cancelButtonText)) {
				yesButton.x = Futile.screen.halfWidth;
			}
			else {
				yesButton.x = Futile.screen.halfWidth + yesButton.sprite.width;
			}
			yesButton.y = Futile.screen.height * GameConfig.kDialogHeight + yesButton.sprite.height / 4;
			AddChild(yesButton);
			yesButton.SignalRelease += HandleYesButtonClick;

			FLabel yesButtonLabel = new FLabel(GameConfig.kFontName, okButtonText);
			yesButtonLabel.scale = 0.8f;
			yesButton.AddChild(yesButtonLabel);
		}
	}

	/// <summary>
	/// Handles the no button click.
	/// </summary>
	/// <param name="button">Button.</param>
	private void HandleNoButtonClick(FButton button) {
		// The delegate is optional, so a click with no listener is ignored.
		if (onNoButtonClick != null) {
			onNoButtonClick();
		}
	}

	/// <summary>
	/// Handles the yes button click.
	/// </summary>
	/// <param name="button">Button.</param>
	private void HandleYesButtonClick(FButton button) {
		if (onYesButtonClick != null) {
			onYesButtonClick();
		}
	}
}
