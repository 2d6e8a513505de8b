/*
 * Creates a cutter button in place of this placeholder and wires it to the cutters of the listed
 * RespawnCutter objects, each paired with a boolean action flag. Cutters without a flag get true.
 * The placeholder destroys its own GameObject at the end of Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class RespawnCutterButton : MonoBehaviour
{
    [SerializeField]
    private float m_cooldown = -1.0f;
    [SerializeField]
    public List<RespawnCutter> m_buttons = new List<RespawnCutter>();
    [SerializeField]
    public List<bool> m_actions = new List<bool>();

    public void Init()
    {
        CutterButton but = SingletonManual<ButtonManager>.Instance.CreateButton<CutterButton>
                (name,"Prefabs/Cutter/CutterButton",transform.position,transform.rotation);

        SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(but.GetComponentsInChildren<Renderer>(true));

        FillActionsForCutters();

        Dictionary<Cutter, bool> cutters = new Dictionary<Cutter,bool>();

        // Each RespawnCutter must already be initialised, since a null m_cutter key or a repeated
        // cutter makes Dictionary.Add throw.
        for (int i = 0; i < m_buttons.Count; i++)
        {
            cutters.Add(m_buttons[i].m_cutter,m_actions[i]);            
        }

        but.SetCutters(cutters);

        but.Cooldown = m_cooldown;
        but.SetAudio(but.gameObject.GetComponent<AudioSource>());

        Destroy(gameObject);
    }
    private void FillActionsForCutters() 
    {
        if (m_buttons.Count > m_actions.Count)
        {
            // Example: 3 buttons and 1 action give c = 2, so two true flags are appended.
            int c = m_buttons.Count - m_actions.Count;

            for (int i = 0; i < c; i++)
            {
                m_actions.Add(true);
            }
        }
    }
}
