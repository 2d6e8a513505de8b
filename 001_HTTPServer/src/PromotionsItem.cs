/*
 * A submenu page that shows a text report of build, device, server, account and balance-version
 * values, followed by every promotion in the profile. Opening the page rebuilds the report and
 * pushes the page onto the menu stack. While the page is drawn, DrawElements adds frame time and
 * rebuilds the report each time the total passes m_updateTime, then draws the text above the base
 * elements.
 */
using System;
using UnityEngine;
using System.Text;

public class PromotionsItem : DebugSubMenu
{
	private StringBuilder m_contentStringBuilder;

	private string m_content;
	
	private GUIStyle m_style;

	private float m_time;

	private float m_updateTime;

	public PromotionsItem(IDebugMenu root, string name, GUIStyle style, float updateTime) : base(root, name)
	{
		// The style is copied so that changing the alignment leaves the caller's style untouched.
		m_style = new GUIStyle(style);
		m_style.alignment = TextAnchor.MiddleLeft;

		m_contentStringBuilder = new StringBuilder();
		m_updateTime = updateTime;
	}

	protected override void OnAction()
	{
		UpdateContent();
		m_parent.PushMenu(this);
	}

	private void UpdateContent()
	{
		// Setting Length to zero empties the builder but keeps its buffer for reuse.
		m_contentStringBuilder.Length = 0;

		m_contentStringBuilder.Append("Bundle version: ");
		m_contentStringBuilder.AppendLine(InfoHelper.BundleVersion);

		m_contentStringBuilder.Append("DeviceID: ");
		m_contentStringBuilder.AppendLine(SecurityManager.GetDeviceUniqueIdentifier());

		m_contentStringBuilder.Append("AdvertisingIdentifier: ");
		m_contentStringBuilder.AppendLine(InfoHelper.AdvertisingIdentifier);

		m_contentStringBuilder.Append("VendorID: ");
		m_contentStringBuilder.AppendLine(InfoHelper.VendorId);

		m_contentStringBuilder.Append("Current ServerURL: ");
		m_contentStringBuilder.AppendLine(HTTPServer.Utils.ServerUrl);

		m_contentStringBuilder.Append("MpuID: ");
		m_contentStringBuilder.AppendLine(Profile.Instance.GetOnlineSetting().PlayerId.ToString());

		m_contentStringBuilder.Append("MpuToken: ");
		m_contentStringBuilder.AppendLine(Profile.Instance.GetOnlineSetting().PlayerToken);

		m_contentStringBuilder.Append("Balance Money version: ");
		m_contentStringBuilder.AppendLine(Profile.Instance.GetMoney().BalanceVersion.ToString());

		m_contentStringBuilder.Append("Balance Exp version: ");
		m_contentStringBuilder.AppendLine(Profile.Instance.GetExperience().BalanceVersion.ToString());

        m_contentStringBuilder.Append("Balance ShopItem.xml version: ");
        m_contentStringBuilder.AppendLine(Profile.Instance.GetCurrentSettings().FileShopVersion.ToString());

        m_contentStringBuilder.Append("TimeShift OfflineDB version: ");
        m_contentStringBuilder.AppendLine(Profile.Instance.GetCurrentSettings().TSOfflineDBVersion.ToString());

        // The header shows the promotion count before the list, for example "Promotions (3): ".
        m_contentStringBuilder.Append("Promotions (").Append(Profile.Instance.GetPromotions().GetPromotions().Count).AppendLine("): ");
		foreach (PromotionDesc item in Profile.Instance.GetPromotions().GetPromotions())
		{
			m_contentStringBuilder.AppendLine(item.ToString());
		}

		m_content = m_contentStringBuilder.ToString();
	}

	public override void DrawElements (float height)
	{
		m_time += Time.deltaTime;

		if (m_time > m_updateTime)
		{
			UpdateContent();
			// Subtracting keeps the leftover time instead of zeroing it. For example, with
			// updateTime 1 and m_time 1.02, m_time becomes 0.02. At most one rebuild happens per
			// frame.
			m_time -= m_updateTime;
		}

		GUILayout.Label(m_content, m_style);
		base.DrawElements (height);
	}
}
