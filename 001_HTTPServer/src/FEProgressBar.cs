/*
 * A horizontal progress bar with an optional draggable slider that maps a double value in
 * [m_minValue, m_maxValue] to a fill percentage from 0 to 100. ElementsSetup builds three internal
 * images: the background line and the slider join the element list, while the fill line is drawn
 * separately inside a group rect. That rect's width equals the fill percentage of the bar width.
 * Tick recomputes the width whenever SetCurrentValue has flagged a change, then, while active,
 * follows mouse or touch input that moves the fill edge and slider by pixel deltas. Releasing the
 * pointer commits the percentage back into the current value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FEProgressBar : CompositeGUIElement
{
	[System.Serializable]
	public class SliderSetup
	{
		[UnityEngine.SerializeField]
		private bool m_useSlader;

		[UnityEngine.SerializeField]
		private UnityEngine.Texture2D m_image;

		[UnityEngine.SerializeField]
		private UnityEngine.Texture2D m_activeImage;

		[UnityEngine.SerializeField]
		private float m_sliderWidthPercentage;

		[UnityEngine.SerializeField]
		private float m_sliderHeightPercentage;

		public float GetWidthPercentage()
		{
			return this.m_sliderWidthPercentage;
		}

		public float GetHeightPercentage()
		{
			return this.m_sliderHeightPercentage;
		}

		public UnityEngine.Texture2D GetImage()
		{
			return this.m_image;
		}

		public UnityEngine.Texture2D GetActiveImage()
		{
			return this.m_activeImage;
		}

		public bool IsUsed()
		{
			return this.m_useSlader;
		}
	}

	[UnityEngine.SerializeField]
	private UnityEngine.Texture2D m_lineImage;

	[UnityEngine.SerializeField]
	private UnityEngine.Texture2D m_completeLineImage;

	[UnityEngine.SerializeField]
	private FEProgressBar.SliderSetup m_sliderSetup;

	[UnityEngine.SerializeField]
	private double m_minValue;

	[UnityEngine.SerializeField]
	private double m_maxValue;

	[UnityEngine.SerializeField]
	private double m_currentValue;

	[UnityEngine.SerializeField]
	private bool m_smoothChangePosition;

	/// <summary>
	/// The fill amount as a percentage from 0 to 100 of the bar width. It is the common unit
	/// between the value and pixel positions.
	/// </summary>
	private float m_currentCompliteLineValuePercentage;

	/// <summary>
	/// Starts true so the first Tick sizes the fill group from the serialized current value.
	/// </summary>
	private bool m_currentValueChanged = true;

	/// <summary>
	/// Only ever set when m_smoothChangePosition is on, because SetClickedState returns early
	/// otherwise.
	/// </summary>
	private bool m_isClicked;

	private UnityEngine.Rect m_CompleteLineGroupRect;

	public ValueChanged EventValueChanged;

	private FEImage m_FEProgressLine = new FEImage();

	private FEImage m_FECompleteLine = new FEImage();

	private FEImage m_FESlider = new FEImage();

	/// <summary>
	/// Id of the finger that started a touch drag, or -1 while no finger is tracked.
	/// </summary>
	private int m_firstTouchFingerID = -1;

	protected override void ElementsSetup()
	{
		// Computed first because FESliderSetup places the slider from this percentage.
		this.m_currentCompliteLineValuePercentage = this.GetPercentegeByCurrentValue();
		this.FEProgressLineSetup();
		// The fill line is not added to the element list; Draw and SetVisibleState handle it
		// directly.
		this.FECompleteLineSetup();
		if (this.m_sliderSetup.IsUsed())
		{
			this.m_allElementsList.Add(this.m_FESlider);
			this.FESliderSetup();
		}
		base.ElementsSetup();
	}

	public override void Init()
	{
		base.Init();
	}

	public override void Draw()
	{
		base.Draw();
		// The fill image is clipped to the group rect, so only the fraction given by the rect's
		// width shows over the line.
		this.m_FECompleteLine.DrawByrectGroup(this.m_CompleteLineGroupRect);
	}

	public override void Tick()
	{
		// Runs even when the bar is inactive, so value changes set from code still resize the
		// fill.
		if (this.m_currentValueChanged)
		{
			this.ChangeGroupRectWidthByCurrentValue();
		}
		if (!base.IsActive())
		{
			return;
		}
		CursorController.InputType lastInputType = SingletonGameObject<CursorController>.Instance.LastInputType;
		// Gamepad input falls through with no handling, and any type other than the three known
		// ones goes to Assert.Throw.
		if (lastInputType != CursorController.InputType.Gamepad)
		{
			if (lastInputType != CursorController.InputType.MouseKeyboard)
			{
				if (lastInputType != CursorController.InputType.Touch)
				{
					Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType, null);
				}
				else
				{
					this.UpdateTouch();
				}
			}
			else
			{
				this.UpdateKeyboard();
			}
		}
		base.Tick();
	}

	private void UpdateKeyboard()
	{
		// A press inside the bar makes the fill edge jump to the pointer; a press on the slider
		// only switches it to its active image.
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			UnityEngine.Vector2 correctClickCoord = this.GetCorrectClickCoord(UnityEngine.Input.mousePosition);
			if (this.m_concreteFieldPlacement.Contains(correctClickCoord))
			{
				this.ChangeComleteLineWidthByCoord(correctClickCoord);
				this.SetClickedState(true);
			}
			if (this.m_FESlider.GetConcreteFieldPlacement().Contains(correctClickCoord))
			{
				this.m_FESlider.SetImage(this.m_sliderSetup.GetActiveImage());
				this.SetClickedState(true);
			}
		}
		// While the pointer is held, the fill edge follows it each frame.
		if (this.m_isClicked)
		{
			UnityEngine.Vector2 dragCoord = this.GetCorrectClickCoord(UnityEngine.Input.mousePosition);
			this.ChangeComleteLineWidthByCoord(dragCoord);
		}
		// EventValueChanged fires before SetCurrentValue commits the value. GetCurrentValue
		// recomputes from the percentage, though, so handlers that call it already read the new
		// value.
		if (UnityEngine.Input.GetMouseButtonUp(0))
		{
			if (this.EventValueChanged != null)
			{
				this.EventValueChanged(this);
			}
			if (this.m_sliderSetup.IsUsed())
			{
				this.m_FESlider.SetImage(this.m_sliderSetup.GetImage());
			}
			this.SetCurrentValue(this.GetCurrentValueByPercentage());
			this.SetClickedState(false);
		}
	}

	private void UpdateTouch()
	{
		Touch[] touches = UnityEngine.Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			Touch touch = touches[i];
			if (touch.phase == TouchPhase.Began)
			{
				UnityEngine.Vector2 correctClickCoord = this.GetCorrectClickCoord(touch.position);
				if (this.m_concreteFieldPlacement.Contains(correctClickCoord))
				{
					// Only the first finger that touches the bar moves the fill; later touches do
					// not replace it until that finger lifts.
					if (this.m_firstTouchFingerID == -1)
					{
						this.ChangeComleteLineWidthByCoord(correctClickCoord);
						this.m_firstTouchFingerID = touch.fingerId;
						if (this.m_sliderSetup.IsUsed())
						{
							this.m_FESlider.SetImage(this.m_sliderSetup.GetActiveImage());
						}
					}
					this.SetClickedState(true);
				}
				if (this.m_FESlider.GetConcreteFieldPlacement().Contains(correctClickCoord) && this.m_firstTouchFingerID == -1)
				{
					this.m_FESlider.SetImage(this.m_sliderSetup.GetActiveImage());
					this.m_firstTouchFingerID = touch.fingerId;
					this.SetClickedState(true);
				}
			}
			if (touch.phase == TouchPhase.Moved && this.m_firstTouchFingerID != -1)
			{
				UnityEngine.Vector2 dragCoord = this.GetCorrectClickCoord(touch.position);
				this.ChangeComleteLineWidthByCoord(dragCoord);
			}
			else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
			{
				// Only the tracked finger's release frees the slot, but every ending touch
				// restores the slider image and commits the value.
				if (touch.fingerId == this.m_firstTouchFingerID)
				{
					this.m_firstTouchFingerID = -1;
				}
				if (this.m_sliderSetup.IsUsed())
				{
					this.m_FESlider.SetImage(this.m_sliderSetup.GetImage());
				}
				this.SetClickedState(false);
				this.SetCurrentValue(this.GetCurrentValueByPercentage());
			}
		}
	}

	private void ChangeGroupRectWidthByCurrentValue()
	{
		this.m_currentCompliteLineValuePercentage = this.GetPercentegeByCurrentValue();
		// Converts the percentage to pixels. With min 0, max 200 and current 50 the percentage is
		// 25, and a 400 px field gives a 100 px group width.
		this.m_CompleteLineGroupRect.width = this.m_currentCompliteLineValuePercentage * (this.m_field.GetRect().width / 100f);
		if (this.m_sliderSetup.IsUsed())
		{
			UnityEngine.Rect concreteFieldPlacement = this.m_FESlider.GetConcreteFieldPlacement();
			// Centres the slider on the fill edge: bar x plus fill width minus half the slider
			// width.
			concreteFieldPlacement.x = this.GetConcreteFieldPlacement().x + this.m_CompleteLineGroupRect.width - this.m_FESlider.GetConcreteFieldPlacement().width / 2f;
			this.m_FESlider.SetConcreteFieldPlacement(concreteFieldPlacement);
		}
		this.m_currentValueChanged = false;
	}

	private void ChangeComleteLineWidthByCoord(UnityEngine.Vector2 coordinates)
	{
		UnityEngine.Rect concreteFieldPlacement = this.m_FECompleteLine.GetConcreteFieldPlacement();
		// deltaX is the pointer's distance from the fill line's right edge, so adding it to the
		// width moves that edge onto the pointer.
		float edgeX = concreteFieldPlacement.x + concreteFieldPlacement.width;
		float deltaX = coordinates.x - edgeX;
		// An unclicked call, such as the first press or any drag without smooth mode, applies the
		// delta without bounds.
		if (!this.m_isClicked)
		{
			concreteFieldPlacement.width += deltaX;
			// Converts pixels to percentage: on a 400 px bar a 40 px delta adds 10 percent.
			this.m_currentCompliteLineValuePercentage += deltaX / (this.m_concreteFieldPlacement.width / 100f);
			this.m_FECompleteLine.SetConcreteFieldPlacement(concreteFieldPlacement);
			if (this.m_sliderSetup.IsUsed())
			{
				UnityEngine.Rect sliderPlacement = this.m_FESlider.GetConcreteFieldPlacement();
				sliderPlacement.x += deltaX;
				this.m_FESlider.SetConcreteFieldPlacement(sliderPlacement);
			}
		}
		else
		{
			float x = this.m_field.GetRect().x;
			float fieldEndX = this.m_field.GetRect().x + this.m_field.GetRect().width;
			// This equals the pointer x, so the move is accepted only while the pointer is within
			// the field's horizontal span. Outside it, the fill stays where it was.
			float newEdgeX = concreteFieldPlacement.x + concreteFieldPlacement.width + deltaX;
			if (newEdgeX >= x && newEdgeX <= fieldEndX)
			{
				concreteFieldPlacement.width += deltaX;
				this.m_currentCompliteLineValuePercentage += deltaX / (this.m_concreteFieldPlacement.width / 100f);
				this.m_FECompleteLine.SetConcreteFieldPlacement(concreteFieldPlacement);
				if (this.m_sliderSetup.IsUsed())
				{
					UnityEngine.Rect sliderPlacement = this.m_FESlider.GetConcreteFieldPlacement();
					sliderPlacement.x += deltaX;
					this.m_FESlider.SetConcreteFieldPlacement(sliderPlacement);
				}
			}
		}
	}

	private void SetClickedState(bool state)
	{
		if (!this.m_smoothChangePosition)
		{
			return;
		}
		this.m_isClicked = state;
	}

	private void SetCurrentCompliteLineValuePercentage(float value)
	{
		this.m_currentCompliteLineValuePercentage = value;
	}

	private void FEProgressLineSetup()
	{
		this.m_FEProgressLine.SetNameOfElement("Progress line");
		this.m_FEProgressLine.SetImage(this.m_lineImage);
		this.m_FEProgressLine.SetPercentageFieldPlacement(this.m_field);
		this.m_allElementsList.Add(this.m_FEProgressLine);
	}

	private void FECompleteLineSetup()
	{
		this.m_FECompleteLine.SetImage(this.m_completeLineImage);
		this.m_FECompleteLine.SetPercentageFieldPlacement(new SMGUIElement.DynamicScreenRect(0f, 0f, this.m_field.GetWidthPercentage(), this.m_field.GetHeightPercentage()));
		this.m_FECompleteLine.SetVisibleState(true);
		this.m_CompleteLineGroupRect = new UnityEngine.Rect(this.m_field.GetRect());
		this.m_CompleteLineGroupRect.width = 0f;
	}

	private void FESliderSetup()
	{
		this.m_FESlider.SetNameOfElement("Slider");
		this.m_FESlider.SetImage(this.m_sliderSetup.GetImage());
		// With the field 50% of the screen wide at x 10% and a 25% fill, the fill edge is at 10 +
		// 12.5 = 22.5%. The slider starts half its width to the left of that.
		float xPercentage = this.m_field.GetXPercentage() + this.GetCompleteLineDrawWidthPercentage() - this.m_sliderSetup.GetWidthPercentage() / 2f;
		float yPercentage;
		// Each branch centres the slider vertically on the bar: field y plus half the field height
		// minus half the slider height. For example, y 10, field height 4 and slider height 8 give
		// 8.
		if (this.m_sliderSetup.GetHeightPercentage() < this.m_field.GetHeightPercentage())
		{
			yPercentage = this.m_field.GetYPercentage() + this.m_field.GetHeightPercentage() / 2f - this.m_sliderSetup.GetHeightPercentage() / 2f;
		}
		else if (this.m_sliderSetup.GetHeightPercentage() > this.m_field.GetHeightPercentage())
		{
			yPercentage = this.m_field.GetYPercentage() - this.m_sliderSetup.GetHeightPercentage() / 2f + this.m_field.GetHeightPercentage() / 2f;
		}
		else
		{
			yPercentage = this.m_field.GetYPercentage();
		}
		SMGUIElement.DynamicScreenRect percentageFieldPlacement = new SMGUIElement.DynamicScreenRect(xPercentage, yPercentage, this.m_sliderSetup.GetWidthPercentage(), this.m_sliderSetup.GetHeightPercentage());
		this.m_FESlider.SetPercentageFieldPlacement(percentageFieldPlacement);
	}

	private float GetCompleteLineDrawWidthPercentage()
	{
		return this.m_field.GetWidthPercentage() / 100f * this.m_currentCompliteLineValuePercentage;
	}

	private float GetPercentegeByCurrentValue()
	{
		double valuePerPercent = (this.m_maxValue - this.m_minValue) / 100.0;
		// Inverse of GetCurrentValueByPercentage. With equal min and max the divisor is zero, and
		// the double division yields infinity or NaN rather than throwing.
		return (float)((this.m_currentValue - this.m_minValue) / valuePerPercent);
	}

	public double GetCurrentValueByPercentage()
	{
		double valuePerPercent = (this.m_maxValue - this.m_minValue) / 100.0;
		// 25 percent of a 0 to 200 range gives 25 × 2 + 0 = 50.
		return this.m_currentCompliteLineValuePercentage * valuePerPercent + this.m_minValue;
	}

	public void SetCurrentValue(double currentValue)
	{
		this.m_currentValue = currentValue;
		// Only flags the change; the fill and slider move on the next Tick.
		this.m_currentValueChanged = true;
	}

	public double GetCurrentValue()
	{
		// Reads the in-progress fill percentage, so during a drag this reflects the pointer rather
		// than the last committed value.
		this.m_currentValue = this.GetCurrentValueByPercentage();
		return this.m_currentValue;
	}

	public void SetMaxValue(double value)
	{
		this.m_maxValue = value;
	}

	public void SetMinValue(double value)
	{
		this.m_minValue = value;
	}

	public UnityEngine.Texture2D GetLineImage()
	{
		return this.m_lineImage;
	}

	public void SetCompleteLineImage(UnityEngine.Texture2D image)
	{
		this.m_completeLineImage = image;
	}

	public UnityEngine.Texture2D GetCompleteLineImage()
	{
		return this.m_completeLineImage;
	}

	public void SetLineImage(UnityEngine.Texture2D image)
	{
		this.m_lineImage = image;
	}

	public FEProgressBar.SliderSetup GetSliderSetup()
	{
		return this.m_sliderSetup;
	}

	public void SetSliderSetup(FEProgressBar.SliderSetup setup)
	{
		this.m_sliderSetup = setup;
	}

	public double GetMinValue()
	{
		return this.m_minValue;
	}

	public double GetMaxValue()
	{
		return this.m_maxValue;
	}

	public override void SetVisibleState(bool state)
	{
		base.SetVisibleState(state);
		// Forwarded explicitly because the fill line is not in the element list.
		this.m_FECompleteLine.SetVisibleState(state);
	}
}
