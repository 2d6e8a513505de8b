/*
 * Finds every MaterailAnimatedOptions and MaterialAnimatedOptionsExtended component in the scene
 * at Init, initialising any not yet initialised, then ticks both lists each frame. Restart reaches
 * only the first kind.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MaterialAnimatedManager : SingletonManual<MaterialAnimatedManager>
{
    private List<MaterailAnimatedOptions> m_options;
    private List<MaterialAnimatedOptionsExtended> m_optionsExtended;

    public MaterialAnimatedManager() { }

    /// <summary>
    /// Must run before Tick or Restart, since both lists stay null until then.
    /// </summary>
    public void Init()
    {
        m_options = Utils.GetAllComponentsInScene<MaterailAnimatedOptions>();
        foreach (MaterailAnimatedOptions options in m_options)
        {
            if (!options.IsInited())
                options.Init();
        }

        m_optionsExtended = Utils.GetAllComponentsInScene<MaterialAnimatedOptionsExtended>();
        foreach (var optionsExt in m_optionsExtended)
        {
            // The IsInited check avoids a second Init for components already set up elsewhere.
            if (!optionsExt.IsInited())
                optionsExt.Init();
        }
    }

    public void DeInit()
    {

    }

    public void Tick()
    {
        foreach (var options in m_options)
            options.Tick();

        foreach (var optionsExt in m_optionsExtended)
            optionsExt.Tick();
    }

    public void Restart()
    {
        foreach (MaterailAnimatedOptions options in m_options)
            options.Restart();
    }
}
