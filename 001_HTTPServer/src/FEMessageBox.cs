/*
 * A message box made of a background image, a message label and confirm and cancel buttons,
 * switchable between one-button and two-button layouts. ElementsSetup registers the parts and
 * wires the button clicks to the public Action callbacks. Init records the confirm button's
 * configured placement and the centred x position used when only one button shows. Mode must
 * therefore be set only after Init.
 */
using System;

[System.Serializable]
public class FEMessageBox : CompositeGUIElement
{
	public enum MessageBoxMode
	{
		OneButton,
		TwoButton
	}

	public System.Action EventConfirmButtonClick;

	public System.Action EventCancelButtonClick;

	[UnityEngine.SerializeField]
	private FEImage m_backgrounImage;

	[UnityEngine.SerializeField]
	private FEButton m_confirmButton;

	[UnityEngine.SerializeField]
	private FEButton m_cancelButton;

	[UnityEngine.SerializeField]
	private FELabel m_messageLabel;

	private float m_oneButtonXCoordPersentage;

	private SMGUIElement.DynamicScreenRect m_confirmButtonBufferRectPerc;

	private FEMessageBox.MessageBoxMode m_mode;

	public FEButton ConfirmButton
	{
		get
		{
			return this.m_confirmButton;
		}
	}

	public FEButton CancelButton
	{
		get
		{
			return this.m_cancelButton;
		}
	}

	public FEMessageBox.MessageBoxMode Mode
	{
		get
		{
			return this.m_mode;
		}
		set
		{
			this.m_mode = value;
			// One-button mode hides and disables cancel and centres confirm horizontally, keeping
			// its buffered y, width and height. Two-button mode restores the placement recorded in
			// Init.
			if (value == FEMessageBox.MessageBoxMode.OneButton)
			{
				this.m_cancelButton.SetVisibleState(false);
				this.m_cancelButton.SetActiveState(false);
				SMGUIElement.DynamicScreenRect percentageFieldPlacement = new SMGUIElement.DynamicScreenRect(this.m_oneButtonXCoordPersentage, this.m_confirmButtonBufferRectPerc.GetYPercentage(), this.m_confirmButtonBufferRectPerc.GetWidthPercentage(), this.m_confirmButtonBufferRectPerc.GetHeightPercentage());
				this.m_confirmButton.SetPercentageFieldPlacement(percentageFieldPlacement);
			}
			else if (value == FEMessageBox.MessageBoxMode.TwoButton)
			{
				this.m_cancelButton.SetVisibleState(true);
				this.m_cancelButton.SetActiveState(true);
				this.m_confirmButton.SetPercentageFieldPlacement(this.m_confirmButtonBufferRectPerc);
			}
		}
	}

	public FEMessageBox()
	{
	}

	protected override void ElementsSetup()
	{
		base.ElementsSetup();
		// List order is draw order, so the background goes first and the label and buttons are
		// drawn over it.
		this.m_allElementsList.Add(this.m_backgrounImage);
		this.m_allElementsList.Add(this.m_messageLabel);
		this.m_allElementsList.Add(this.m_confirmButton);
		this.m_allElementsList.Add(this.m_cancelButton);
		// Confirm leaves the box open; closing on confirm is left to the EventConfirmButtonClick
		// handler.
		this.m_confirmButton.OnClickEvent += delegate(SimpleGUIElement FEButton)
		{
			if (this.EventConfirmButtonClick != null)
			{
				this.EventConfirmButtonClick();
			}
		};
		// Cancel hides and deactivates the box before notifying, so the handler sees it closed.
		this.m_cancelButton.OnClickEvent += delegate(SimpleGUIElement FEButton)
		{
			this.SetActiveState(false);
			this.SetVisibleState(false);
			if (this.EventCancelButtonClick != null)
			{
				this.EventCancelButtonClick();
			}
		};
	}

	public override void Init()
	{
		base.Init();
		this.m_confirmButtonBufferRectPerc = this.m_confirmButton.GetPercentageFieldPlacement();
		// Centres the confirm button within the box. With box x 20%, box width 60% and button
		// width 20%, x becomes 20 + (60 - 20) / 2 = 40%.
		this.m_oneButtonXCoordPersentage = this.m_field.GetXPercentage() + (this.m_field.GetWidthPercentage() - this.m_confirmButtonBufferRectPerc.GetWidthPercentage()) / 2f;
		this.m_backgrounImage.SetPercentageFieldPlacement(this.m_field);
		this.m_confirmButton.SetName("Confirm button");
		this.m_cancelButton.SetName("Cancel button");
		this.m_messageLabel.SetName("Message label");
	}

	public override void Draw()
	{
		foreach (SMGUIElement current in this.m_allElementsList)
		{
			// The cancel button is skipped here in one-button mode, in addition to being hidden by
			// the Mode setter.
			if (this.m_mode == FEMessageBox.MessageBoxMode.OneButton && current == this.m_cancelButton)
			{
				continue;
			}
			current.Draw();
		}
	}

	public void Show()
	{
		this.SetVisibleState(true);
		this.SetActiveState(true);
	}

	public void Hide()
	{
		this.SetVisibleState(false);
		this.SetActiveState(false);
	}

	public void SetText(string text)
	{
		this.m_messageLabel.SetText(text);
	}
}
