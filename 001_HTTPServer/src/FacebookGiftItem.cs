/*
 * A scroll-list entry that adds a description label and an optional gift icon to the base item.
 * Init and SetGiftIcon map stored fractional rects into the item's area. Draw shifts each element
 * by the scroll offset, draws it, then puts back its unshifted rect, using the shared scratch
 * fields m_curRect and m_curPos.
 */
using UnityEngine;

[System.Serializable]
public class FacebookGiftItem : FacebookScrollItem
{
  [SerializeField]
  private HUDLabel m_descriptionLabel;
  [SerializeField]
  private Rect     m_iconRect;

  private HUDTextureWH m_giftIcon;

  public FacebookGiftItem() :
    base()
  {
  }

  /// <summary>
  /// The gift icon is not copied, so the copy shows none until SetGiftIcon is called.
  /// </summary>
  public FacebookGiftItem(FacebookGiftItem item) :
    base(item)
  {
    m_descriptionLabel = new HUDLabel(item.m_descriptionLabel);
    m_iconRect         = item.m_iconRect;
  }

  public override void Init()
  {
    base.Init();

    m_descriptionLabel.Init();
    // The label's rect is read as fractions of the item, e.g. item xMin 100 and width 400 with
    // label xMin 0.25 gives 100 + 0.25 * 400 = 200.
    m_curRect = m_descriptionLabel.GetRect();
    m_descriptionLabel.SetRect(m_itemSize.xMin + (m_curRect.xMin * m_itemSize.width),
                               m_itemSize.yMin + (m_curRect.yMin * m_itemSize.height),
                               m_itemSize.width * m_curRect.width,
                               m_itemSize.height * m_curRect.height,
                               true);
  }

  public override void Draw(Vector2 offset)
  {
    base.Draw(offset);

    if (m_giftIcon != null)
    {
      // Saves the icon rect as screen fractions, the same form SetRect takes, so it can be
      // restored after the shifted draw.
      m_curRect.Set(m_giftIcon.GetRect().xMin / Screen.width,
                    m_giftIcon.GetRect().yMin / Screen.height,
                    m_giftIcon.GetRect().width / Screen.width,
                    m_giftIcon.GetRect().height / Screen.height);
      m_giftIcon.SetRect((m_giftIcon.GetRect().xMin + offset.x) / Screen.width,
                         (m_giftIcon.GetRect().yMin + offset.y) / Screen.height,
                         m_giftIcon.GetRect().width / Screen.width,
                         m_giftIcon.GetRect().height / Screen.height);
      m_giftIcon.Draw();
      // Restoring keeps the offset from piling up over repeated Draw calls.
      m_giftIcon.SetRect(m_curRect.xMin, m_curRect.yMin, m_curRect.width, m_curRect.height);
    }

    Utils.ToScreenPos(m_descriptionLabel.GetPos(), out m_curPos);
    m_descriptionLabel.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
    m_descriptionLabel.Draw();
    m_descriptionLabel.SetPos(m_curPos.x, m_curPos.y);
  }

  public override void Tick(Vector2 offset)
  {
    base.Tick(offset);

    if (!m_active)
      return;

  }

  public string GetDescription()
  {
    return m_descriptionLabel.GetText();
  }

  public void SetDescription(string description)
  {
    m_descriptionLabel.SetText(description, true);
  }

  public void SetGiftIcon(string icon)
  {
    m_giftIcon = new HUDTextureWH(icon);
    m_giftIcon.Init(m_atlas);
    m_giftIcon.SetRect(m_iconRect.xMin, m_iconRect.yMin, m_iconRect.width, m_iconRect.height);
    // Turns the screen-fraction position just set into a position inside the item's rect.
    m_giftIcon.SetRect(m_itemSize.xMin + (m_giftIcon.GetRect().xMin / Screen.width) * m_itemSize.width,
                       m_itemSize.yMin + (m_giftIcon.GetRect().yMin / Screen.height) * m_itemSize.height,
                       m_giftIcon.GetRect().width / Screen.width,
                       m_giftIcon.GetRect().height / Screen.height);
  }
}
