/*
 * Screen shown while the expansion file downloads: it passes events from OBBDownloaderJavaListener
 * to a progress bar, a size and percent label and a status label. ElementsSetup names the widgets,
 * builds the child list that the composite base inits, ticks and draws, and subscribes to the
 * download events. The stop button opens a two-button box whose confirm quits the application and
 * whose cancel brings the button back; completion hides the button and opens a one-button box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DownloadView : View
{
	
	[SerializeField]
	private FEImage 	m_progressbarFrameImage;
	[SerializeField]
	private FEProgressBar 	 	m_downloadProgressBar;
	[SerializeField]
	private FEButton 		m_stopDownloadButton;
	[SerializeField]
	private FELabel		 	m_progressLabel;
	[SerializeField]
	private FELabel 		m_infoLabel;
	[SerializeField]
	private string			m_downloadCompleteBoxText;
	[SerializeField]
	private string			m_stopBoxText;
	[SerializeField]
	private string			m_errorText;

	List<FEProgressBar> m_progressBarsList	= new List<FEProgressBar>();

	String m_successDownloadingMessage = String.Empty;
	
	protected override void ElementsSetup()
	{
		m_downloadProgressBar.SetName("Download progressbar");
		m_infoLabel.SetName("Info label");
		m_progressLabel.SetName("Progress label");
		m_stopDownloadButton.SetName("Stop download button");
		m_progressbarFrameImage.SetName("Progressbar frame");
		
		m_buttonsList.Add(m_stopDownloadButton);
		m_progressBarsList.Add(m_downloadProgressBar);
		m_labelsList.Add(m_progressLabel);
		m_messageBox.SetName("Download view Message Box");
		// Placeholder text until the first progress event arrives.
		m_progressLabel.SetTextNonTranslate("0 / 0");

		// Insertion order here is the order in which children are initialised, ticked and drawn,
		// with the message box last.
		AddListOfElements<FEImage>(m_imagesList);
		m_allElementsList.Add(m_infoLabel);
		m_allElementsList.Add(m_progressbarFrameImage);
		AddListOfElements(m_progressBarsList);
		m_allElementsList.Add(m_progressLabel);
		AddListOfElements(m_buttonsList);
		m_allElementsList.Add(m_messageBox);

		m_stopDownloadButton.OnClickEvent += OnStopDownloadButtonClick;

		OBBDownloaderJavaListener.EventDownloadCompleted += OnDownloadCompleted;
		OBBDownloaderJavaListener.EventProgressChanged += OnProgressChanged;
		OBBDownloaderJavaListener.EventContinueDownloading += OnContinueDownloading;
		OBBDownloaderJavaListener.EventSendedDownloadMessage += OnSendedDownloadMessage;
		OBBDownloaderJavaListener.EventUnavailableNetwork += OnUnavailableNetwork;

		// Read after setup so the label's initial text can be put back when downloading continues.
		m_successDownloadingMessage = m_infoLabel.GetText();
	}

	private void OnDownloadCompleted()
	{
		m_infoLabel.SetText(" Download completed! ");
		m_stopDownloadButton.SetVisibleState(false);
		m_stopDownloadButton.SetActiveState(false);
		m_messageBox.SetText(m_downloadCompleteBoxText);
		m_messageBox.Mode = FEMessageBox.MessageBoxMode.OneButton;
		m_messageBox.Show();
	}
	
	private void OnUnavailableNetwork()
	{
		m_infoLabel.SetText("Unavailable network...");
	}

	private void OnSendedDownloadMessage(string message)
	{
		
		// Any message containing "error" in any letter case is replaced by the configured error
		// text.
		if (message.ToLower().IndexOf("error")>=0)
			message=m_errorText;
		m_infoLabel.SetText(message);
	}
	
	private void OnContinueDownloading()
	{
		m_infoLabel.SetText(m_successDownloadingMessage);
	}
		
	private void OnStopDownloadButtonClick(SimpleGUIElement button)
	{
		m_messageBox.SetText(m_stopBoxText);
		m_messageBox.Mode = FEMessageBox.MessageBoxMode.TwoButton;
		m_messageBox.Show();
		m_stopDownloadButton.SetVisibleState(false);
		m_stopDownloadButton.SetActiveState(false);
		// Handlers are attached each time the box opens; cancel detaches them again, and confirm
		// quits instead.
		m_messageBox.EventConfirmButtonClick += OnConfirmButtonClick;
		m_messageBox.EventCancelButtonClick += OnCancelButtonClick;
	}

	private void OnConfirmButtonClick()
	{
		Application.Quit();
	}

	private void OnCancelButtonClick()
	{
		m_messageBox.Hide();
		m_stopDownloadButton.SetVisibleState(true);
		m_stopDownloadButton.SetActiveState(true);
		m_messageBox.EventConfirmButtonClick -= OnConfirmButtonClick;
		m_messageBox.EventCancelButtonClick -= OnCancelButtonClick;
	}

	 private void OnProgressChanged(double totalProgress, double overalProgress)
	 {
		 // Values are divided by 1,000,000 and shown with one decimal: 50,000,000 of 250,000,000
		 // gives "50 mb / 250 mb ( 20 %) ", since 50,000,000 / (250,000,000 / 100) = 20. The bar
		 // receives the raw values.
		 double total = System.Math.Round(totalProgress / 1000000, 1);
		 double overal = System.Math.Round(overalProgress / 1000000, 1);
		 double percent = System.Math.Round(overalProgress / (totalProgress/100), 1);
		
		m_progressLabel.SetTextNonTranslate(overal+" mb / " + total + " mb ( " + percent + " %) ");
		m_downloadProgressBar.SetCurrentValue(Convert.ToDouble( overalProgress) );
		m_downloadProgressBar.SetMaxValue(Convert.ToDouble( totalProgress) );

	 }
	
	/// <summary>
	/// The info label and frame image were added straight to m_allElementsList rather than to a
	/// typed list, so they are hidden here explicitly.
	/// </summary>
	public override void HideAllElements()
	{
		base.HideAllElements();
		foreach (FEProgressBar progressBar in m_progressBarsList)
		{
			progressBar.SetVisibleState(false);
		}
		m_infoLabel.SetVisibleState(false);
		m_progressbarFrameImage.SetVisibleState(false);
	}

    public FEMessageBox MessageBoxSetup
    {
        get { return m_messageBox; }
    }
}
