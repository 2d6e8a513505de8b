/*
 * Records each buy, sell and repair of shop items as a timestamped line in a text buffer headed by
 * the current story level. It registers with BuyManager in Init and unregisters in DeInit. Save
 * appends the buffer to a UTF-8 file one folder above persistentDataPath.
 */
using System;
using System.IO;
using UnityEngine;

public class BetaTestBuyStatistics : Singleton<BetaTestBuyStatistics>, IBuyManagerListener
{
	/// <summary>
	/// m_currentLevel is above 0 only when Init runs again on an instance that already recorded a
	/// level, so the pending buffer is written before the new header replaces it.
	/// </summary>
	protected override void Init()
	{
		BuyManager.Instance.AddListener(this);
		if (m_currentLevel > 0)
		{
			Save();
		}
		m_currentLevel = SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel();
		m_dump = "After level " + m_currentLevel + ":\r\n";
	}

	protected override void DeInit()
	{
		BuyManager.Instance.RemoveListener(this);
		Save();
	}

    public void BuyMaclerItem(ShopItem item, bool isRent)
    {
        // The timestamp gives the time as hours, minutes and seconds, followed by the date as
        // year.month.day.
        m_dump += "Buy \"" + item.m_name + "\" at " + DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd") + "\r\n";
    }

	public void SellMaclerItem(ShopItem item)
	{
		m_dump += "Sell \"" + item.m_name + "\" at " + DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd") + "\r\n";
	}

	public void RepairMaclerItem(ShopItem item)
	{
		m_dump += "Repair \"" + item.m_name + "\" at " + DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd") + "\r\n";
	}

	/// <summary>
	/// FileMode.Append creates the file if needed and writes at its end, so each run adds to
	/// earlier output.
	/// </summary>
	public void Save()
	{
		m_dump += "\r\n_________________________________________\r\n";
		string path = GetMobileDocumentsPath() + "/" + m_fileName;
		byte[] arrayForSave= new System.Text.UTF8Encoding().GetBytes(m_dump);
		FileStream fs = new FileStream(path, FileMode.Append);
		fs.Write(arrayForSave, 0, arrayForSave.Length);
		fs.Close();
	}

	/// <summary>
	/// Cuts the path at its last '/', so "/a/b/c" gives "/a/b".
	/// </summary>
	private string GetMobileDocumentsPath()
	{
		string dataPath = Application.persistentDataPath;
		return dataPath.Substring(0, dataPath.LastIndexOf('/'));
	}

#region IBuyManagerListener

	/// <summary>
	/// These listener callbacks record nothing.
	/// </summary>
	public void BuyAllHelmetsAndArmors(){}
	public void BuyGold(int sum){}
	public void BuyDenarius(int sum){}
#endregion
	
	private int m_currentLevel = 0;
	private string m_dump = null;
	private string m_fileName = "BetaTestBuyStats.txt";
}
