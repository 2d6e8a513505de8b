/*
 * Owns the scene's cutscenes. Init hooks every CutsceneFunctions component in the scene to camera
 * switching and initializes each cutscene. Tick advances only cutscenes that are started and not
 * finished, and the first such one in list order is the current cutscene.
 */
using System.Collections.Generic;

using UnityEngine;

public class IngameCutsceneCollector : MonoBehaviour, ICollector
{
    [SerializeField]
    private List<IngameCutscene> m_ingameCutscenes = new List<IngameCutscene>();

    List<CutsceneFunctions> m_functions = new List<CutsceneFunctions>();

    public void Init()
    {
        m_functions = Utils.GetAllComponentsInScene<CutsceneFunctions>();
        foreach (var f in m_functions)
        {
            // Each function object gets a callback that sets the named camera preset through
            // CameraManager.
            f.Init((string campreset) => { SingletonManual<CameraManager>.Instance.SetCamera(campreset, true); }, null);
        }
        foreach (var cut in m_ingameCutscenes)
        { cut.Init(); }
        SingletonGameObject<CutsceneTitleManager>.InitInstance();
    }

    public void Tick()
    {
        foreach (var cut in m_ingameCutscenes)
        {
            if (cut.IsStarted() && !cut.IsFinished())
            {
                cut.Tick();
            }
        }
    }

    public void RegisterCutscene(IngameCutscene cuscene)
    {
        m_ingameCutscenes.Add(cuscene);
        int index = 1;
        // A suffix is always appended, using the first free number. "Intro" becomes "Intro_2" when
        // "Intro_1" is taken.
        while (true)
        {
            string newName = cuscene.GetName() + "_" + index;
            if (m_ingameCutscenes.Find(c => c.GetName() == newName) == null)
            {
                cuscene.SetName(newName);
                break;
            }
            else
            {
                ++index;
            }
        }
    }

    /// <summary>
    /// Requires a running cutscene, since GetCurrentCutscene returns null when none is started and
    /// unfinished.
    /// </summary>
    public void StopCutscene()
    { GetCurrentCutscene().Stop(); }

    public List<IngameCutscene> GetIngameCutscenes()
    {
        return m_ingameCutscenes;
    }

    public IngameCutscene GetCurrentCutscene()
    {
        return m_ingameCutscenes.Find(c => c.IsStarted() && !c.IsFinished());
    }
}
