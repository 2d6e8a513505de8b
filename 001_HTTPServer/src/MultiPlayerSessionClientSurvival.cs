/*
 * Survival client session: reuses LobbyGlory as its lobby and looks up its level scene by
 * ArenaType in the survival descriptor.
 */
using SM_NetworkCore;
using UnityEngine;


public class MultiPlayerSessionClientSurvival : MultiPlayerSessionClient
{
    private MultiPlayerSessionSurvivalDesc m_survivalDesc = null;
    public MultiPlayerSessionClientSurvival(MultiPlayerSessionSurvivalDesc desc, HostInfo serverHostData) : base(serverHostData)
    {
        m_survivalDesc = desc;
        m_lobby = new LobbyGlory();
    }


    public override string GetCurLevelName()
    {
        return m_survivalDesc.GetScene(ArenaType);
    }
}
