/*
 * A frontend panel that hands each lifecycle call to one EquipmentTable: Init passes the atlas and
 * the panel itself, OnStart starts the table with -1, and Tick, Draw, hiding and PvP parameters go
 * straight through to it.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDEquipmentMenu : FrontendPanel
{
    [SerializeField]
    private EquipmentTable m_table = new EquipmentTable();

    public override void Init(Atlas atlas)
    {
        m_table.Init(atlas, this);
    }

    public override void OnStart()
    {
        base.OnStart();
        m_table.OnStart(-1);
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        m_table.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        // Teardown mirrors setup in reverse order: the table's selectable items are removed before
        // the base panel's, since they were added after them.
        m_table.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        return m_owner.GetStartSelectableItem();
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);
        m_table.Tick(delta);
    }

    public override void Draw()
    {
        m_table.Draw();   
        m_joystickKeyboardHelpButton.DrawWithText();
    }

    public override void OnHidingStart()
    {
        m_table.OnHide();
        base.OnHidingStart();
    }

	public void ApplyPVPParameters()
	{
		m_table.ApplyPVPParameters();
	}
}
