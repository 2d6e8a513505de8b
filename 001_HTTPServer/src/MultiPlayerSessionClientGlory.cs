/*
 * Glory client session: gives the shared client flow a LobbyGlory and looks up its level scene by
 * ArenaType in the glory descriptor.
 */
using SM_NetworkCore;
using UnityEngine;


public class MultiPlayerSessionClientGlory : MultiPlayerSessionClient
{
    private MultiPlayerSessionGloryDesc m_gloryDesc = null;
    public MultiPlayerSessionClientGlory(MultiPlayerSessionGloryDesc desc, HostInfo serverHostData) : base(serverHostData)
    {
        m_gloryDesc = desc;
        m_lobby = new LobbyGlory();
    }

    public override string GetCurLevelName()
    {
        return m_gloryDesc.GetScene(ArenaType);
    }
}
