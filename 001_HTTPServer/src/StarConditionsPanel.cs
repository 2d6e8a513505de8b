using System;
using UnityEngine;

[System.Serializable]
public class StarConditionsPanel : FrontendSubpanel
{
    [SerializeField] HUDLabel m_sceneName;
    [SerializeField] HUDLabel m_sceneID; //chapter 1 battle 01
    [SerializeField] HUDLabel m_condition1;
    [SerializeField] HUDLabel m_condition2;
    [SerializeField] HUDLabel m_condition3;

    [SerializeField] HUDTexture m_silverTwig;
    [SerializeField] HUDTexture m_goldTwig;

    [SerializeField] Vector2 m_imagePosition1;
    [SerializeField] Vector2 m_imagePosition2;
    [SerializeField] Vector2 m_imagePosition3;

    //position of the star image if steam is enabled
    [SerializeField] Vector2 m_imageSteamPosition1;
    [SerializeField] Vector2 m_imageSteamPosition2;
    [SerializeField] Vector2 m_imageSteamPosition3;

    [SerializeField] Color m_achievedFontColor;
    [SerializeField] HUDLabel m_tutorial;

    [SerializeField] float m_branchAngle;

    [SerializeField] HUDLabel m_easyConditionLabelSteamReceived;
    [SerializeField] HUDLabel m_mediumConditionLabelSteamReceived;
    [SerializeField] HUDLabel m_hardConditionLabelSteamReceived;

    [SerializeField] HUDLabel m_easyConditionLabelSteamReceivedLabel;
    [SerializeField] HUDLabel m_mediumConditionLabelSteamReceivedLabel;
    [SerializeField] HUDLabel m_hardConditionLabelSteamReceivedLabel;

    [SerializeField] HUDLabel m_easyConditionLabelSteamReward;
    [SerializeField] HUDLabel m_mediumConditionLabelSteamReward;
    [SerializeField] HUDLabel m_hardConditionLabelSteamReward;

    [SerializeField] HUDLabel m_easyConditionLabelSteamGold;
    [SerializeField] HUDTexture m_easyConditionLabelSteamGoldTexture;
    [SerializeField] HUDLabel m_mediumConditionLabelSteamGold;
    [SerializeField] HUDTexture m_mediumConditionLabelSteamGoldTexture;
    [SerializeField] HUDLabel m_hardConditionLabelSteamGold;
    [SerializeField] HUDTexture m_hardConditionLabelSteamGoldTexture;

    [SerializeField] HUDLabel m_easyConditionLabelSteamDenarii;
    [SerializeField] HUDTexture m_easyConditionLabelSteamDenariiTexture;
    [SerializeField] HUDLabel m_mediumConditionLabelSteamDenarii;
    [SerializeField] HUDTexture m_mediumConditionLabelSteamDenariiTexture;
    [SerializeField] HUDLabel m_hardConditionLabelSteamDenarii;
    [SerializeField] HUDTexture m_hardConditionLabelSteamDenariiTexture;  

    [SerializeField] Color m_conditionCompleteColor;
    [SerializeField] Color m_conditionNotCompleteColor;

    private bool m_isAchieved1;
    private bool m_isAchieved2;
    private bool m_isAchieved3;
    private Vector2 m_pivotPoint1 = new Vector2();
    private Vector2 m_pivotPoint2 = new Vector2();
    private Vector2 m_pivotPoint3 = new Vector2();

    private Vector2 m_pos1 = new Vector2();
    private Vector2 m_pos2 = new Vector2();
    private Vector2 m_pos3 = new Vector2();
    public override void Init(Atlas atlas)
    {
        m_sceneName.Init();
        m_sceneID.Init();
        m_condition1.Init();
        m_condition2.Init();
        m_condition3.Init();
        m_silverTwig.Init(atlas);
        m_goldTwig.Init(atlas);

        m_tutorial.Init();
    }

    public override void Draw()
    {
        if (SingletonGameObject<GameManager>.Instance.IsTutorial())
        {
            m_tutorial.Draw();
            return;
        }

        m_sceneName.Draw();
        m_sceneID.Draw();
        m_condition1.Draw();
        m_condition2.Draw();
        m_condition3.Draw();

        if (m_isAchieved1)
        {
            m_goldTwig.SetPos(m_pos1);
            DrawBrach(m_goldTwig, m_pivotPoint1);
        }
        else
        {
            m_silverTwig.SetPos(m_pos1);
            DrawBrach(m_silverTwig, m_pivotPoint1);
        }

        if (m_isAchieved2)
        {
            m_goldTwig.SetPos(m_pos2);
            DrawBrach(m_goldTwig, m_pivotPoint2);
        }
        else
        {
            m_silverTwig.SetPos(m_pos2);
            DrawBrach(m_silverTwig, m_pivotPoint2);
        }

        if (m_isAchieved3)
        {
            m_goldTwig.SetPos(m_pos3);
            DrawBrach(m_goldTwig, m_pivotPoint3);
        }
        else
        {
            m_silverTwig.SetPos(m_pos3);
            DrawBrach(m_silverTwig, m_pivotPoint3);
        }
    }

    public override void OnAppearingStart()
    {
        base.OnAppearingStart();
        if (SingletonGameObject<GameManager>.Instance.IsTutorial())
        {
            m_tutorial.Init();
            return;
        }

        StarCollector starConditionsManager = StarCollector.Instance();

        GameManager.LevelType levelType = SingletonGameObject<GameManager>.Instance.GetLevelType();
        int levelChapter = SingletonGameObject<GameManager>.Instance.GetLevelChapter();
        int levelNumber = SingletonGameObject<GameManager>.Instance.GetLevelNumber();
        m_sceneName.SetTextById(EnumHelpers.ToTextId(levelType));
        string sceneIdText = string.Empty;
        if (levelNumber < 10)
        {
            sceneIdText = StringExt.Translate("CHAPTER") + " " + levelChapter + " " + StringExt.Translate("BATTLE") + " 0" + levelNumber;
        }
        else
        {
            sceneIdText = StringExt.Translate("CHAPTER") + " " + levelChapter + " " + StringExt.Translate("BATTLE") + " " + levelNumber;
        }
        m_sceneID.SetText(sceneIdText);
        m_condition1.SetText(starConditionsManager.GetEasyCondition().DescriptionEnd);
        m_condition2.SetText(starConditionsManager.GetMediumCondition().DescriptionEnd);
        m_condition3.SetText(starConditionsManager.GetHardCondition().DescriptionEnd);

        Vector2 pos1 = m_imagePosition1;
        Vector2 pos2 = m_imagePosition2;
        Vector2 pos3 = m_imagePosition3;
#if IG_STEAM
        pos1 = m_imageSteamPosition1;
        pos2 = m_imageSteamPosition2;
        pos3 = m_imageSteamPosition3;
#endif
        m_pos1.Set(pos1.x * Screen.width, pos1.y * Screen.height);
        m_pos2.Set(pos2.x * Screen.width, pos2.y * Screen.height);
        m_pos3.Set(pos3.x * Screen.width, pos3.y * Screen.height);

        if (starConditionsManager.GetEasyCondition().Check())
        {
            m_isAchieved1 = true;
            Rect checkRect = m_goldTwig.GetRect();
            m_pivotPoint1.Set(m_pos1.x + checkRect.width / 2.0f, m_pos1.y + checkRect.height / 2.0f);
            m_condition1.SetColor(m_achievedFontColor);
        }
        else
        {
            m_isAchieved1 = false;
            Rect checkRect = m_silverTwig.GetRect();
            m_pivotPoint1.Set(m_pos1.x + checkRect.width / 2.0f, m_pos1.y + checkRect.height / 2.0f);
        }

        m_pivotPoint2.Set(m_imagePosition2.x * Screen.width, m_imagePosition2.y * Screen.height);

        if (starConditionsManager.GetMediumCondition().Check())
        {
            m_isAchieved2 = true;
            Rect checkRect = m_goldTwig.GetRect();
            m_pivotPoint2.Set(m_pos2.x + checkRect.width / 2.0f, m_pos2.y + checkRect.height / 2.0f);
            m_condition2.SetColor(m_achievedFontColor);
        }
        else
        {
            m_isAchieved2 = false;
            Rect checkRect = m_silverTwig.GetRect();
            m_pivotPoint2.Set(m_pos2.x + checkRect.width / 2.0f, m_pos2.y + checkRect.height / 2.0f);
        }

        m_pivotPoint3.Set(m_imagePosition3.x * Screen.width, m_imagePosition3.y * Screen.height);

        if (starConditionsManager.GetHardCondition().Check())
        {
            m_isAchieved3 = true;
            Rect checkRect = m_goldTwig.GetRect();
            m_pivotPoint3.Set(m_pos3.x + checkRect.width / 2.0f, m_pos3.y + checkRect.height / 2.0f);
            m_condition3.SetColor(m_achievedFontColor);
        }
        else
        {
            m_isAchieved3 = false;
            Rect checkRect = m_silverTwig.GetRect();
            m_pivotPoint3.Set(m_pos3.x + checkRect.width / 2.0f, m_pos3.y + checkRect.height / 2.0f);
        }
    }

	[System.Diagnostics.Conditional("IG_STEAM")]
    private void InitSteamAwardConditions(Atlas atlas)
    {
        m_easyConditionLabelSteamGold.Init();
        m_easyConditionLabelSteamGoldTexture.Init(atlas);
        m_easyConditionLabelSteamDenarii.Init();
        m_easyConditionLabelSteamDenariiTexture.Init(atlas);

        m_easyConditionLabelSteamReceived.Init();
        m_easyConditionLabelSteamReward.Init();
        m_easyConditionLabelSteamReceivedLabel.Init();

        Rect rect = m_easyConditionLabelSteamGold.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamGold.SetRect(rect);
        rect = m_easyConditionLabelSteamGoldTexture.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamGoldTexture.SetRect(rect);

        rect = m_easyConditionLabelSteamDenarii.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamDenarii.SetRect(rect);
        rect = m_easyConditionLabelSteamDenariiTexture.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamDenariiTexture.SetRect(rect);

        rect = m_easyConditionLabelSteamReceived.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamReceived.SetRect(rect);

        rect = m_easyConditionLabelSteamReward.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamReward.SetRect(rect);

        rect = m_easyConditionLabelSteamReceivedLabel.GetRelativeRect(m_condition1.GetRect());
        m_easyConditionLabelSteamReceivedLabel.SetRect(rect);

        m_mediumConditionLabelSteamGold.Init();
        m_mediumConditionLabelSteamGoldTexture.Init(atlas);
        m_mediumConditionLabelSteamDenarii.Init();
        m_mediumConditionLabelSteamDenariiTexture.Init(atlas);

        m_mediumConditionLabelSteamReceived.Init();
        m_mediumConditionLabelSteamReward.Init();
        m_mediumConditionLabelSteamReceivedLabel.Init();

        rect = m_mediumConditionLabelSteamGold.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamGold.SetRect(rect);
        rect = m_mediumConditionLabelSteamGoldTexture.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamGoldTexture.SetRect(rect);

        rect = m_mediumConditionLabelSteamDenarii.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamDenarii.SetRect(rect);
        rect = m_mediumConditionLabelSteamDenariiTexture.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamDenariiTexture.SetRect(rect);

        rect = m_mediumConditionLabelSteamReceived.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamReceived.SetRect(rect);

        rect = m_mediumConditionLabelSteamReward.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamReward.SetRect(rect);

        rect = m_mediumConditionLabelSteamReceivedLabel.GetRelativeRect(m_condition2.GetRect());
        m_mediumConditionLabelSteamReceivedLabel.SetRect(rect);

        m_hardConditionLabelSteamGold.Init();
        m_hardConditionLabelSteamGoldTexture.Init(atlas);   
        m_hardConditionLabelSteamDenarii.Init();
        m_hardConditionLabelSteamDenariiTexture.Init(atlas);    

        m_hardConditionLabelSteamReceived.Init();
        m_hardConditionLabelSteamReward.Init();
        m_hardConditionLabelSteamReceivedLabel.Init();

        rect = m_hardConditionLabelSteamGold.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamGold.SetRect(rect);
        rect = m_hardConditionLabelSteamGoldTexture.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamGoldTexture.SetRect(rect);

        rect = m_hardConditionLabelSteamDenarii.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamDenarii.SetRect(rect);
        rect = m_hardConditionLabelSteamDenariiTexture.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamDenariiTexture.SetRect(rect);

        rect = m_hardConditionLabelSteamReceived.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamReceived.SetRect(rect);

        rect = m_hardConditionLabelSteamReward.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamReward.SetRect(rect);

        rect = m_hardConditionLabelSteamReceivedLabel.GetRelativeRect(m_condition3.GetRect());
        m_hardConditionLabelSteamReceivedLabel.SetRect(rect);
    }

	[System.Diagnostics.Conditional("IG_STEAM")]
    private void DrawSteamAwardConditions()
    {
        m_easyConditionLabelSteamGold.Draw();
        m_easyConditionLabelSteamGoldTexture.Draw();
        m_mediumConditionLabelSteamGold.Draw();
        m_mediumConditionLabelSteamGoldTexture.Draw();
        m_hardConditionLabelSteamGold.Draw();
        m_hardConditionLabelSteamGoldTexture.Draw();

        m_easyConditionLabelSteamDenarii.Draw();
        m_easyConditionLabelSteamDenariiTexture.Draw();
        m_mediumConditionLabelSteamDenarii.Draw();
        m_mediumConditionLabelSteamDenariiTexture.Draw();
        m_hardConditionLabelSteamDenarii.Draw();
        m_hardConditionLabelSteamDenariiTexture.Draw();

        m_easyConditionLabelSteamReceived.Draw();
        m_mediumConditionLabelSteamReceived.Draw();
        m_hardConditionLabelSteamReceived.Draw();

        m_easyConditionLabelSteamReceivedLabel.Draw();
        m_mediumConditionLabelSteamReceivedLabel.Draw();
        m_hardConditionLabelSteamReceivedLabel.Draw();

        m_easyConditionLabelSteamReward.Draw();
        m_mediumConditionLabelSteamReward.Draw();
        m_hardConditionLabelSteamReward.Draw();
    }

    private void DrawBrach(HUDTexture image, Vector2 pivotPoint)
    {
        GUIUtility.RotateAroundPivot(m_branchAngle, pivotPoint);
        image.Draw();
        GUIUtility.RotateAroundPivot(-m_branchAngle, pivotPoint);
    }
}
