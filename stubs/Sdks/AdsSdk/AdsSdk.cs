// Stand-in for AdsSdk (the component of the advertising network plugin). Holds the place ids the
// game sets; its sdk shows no advertisement (see AdsSdkApi).
using UnityEngine;

public class AdsSdk : MonoBehaviour
{
    public string AndroidBottomPlaceId;
    public string AndroidFullscreenPlaceId;
    public string AndroidTopPlaceId;
    public string AndroidVideoPlaceId;
    public string IOsBottomPlaceId;
    public string IOsFullscreenPlaceId;
    public string IOsTopPlaceId;
    public string IOsVideoPlaceId;

    private readonly AdsSdkApi m_sdk = new AdsSdkApi();

    public AdsSdkApi sdk
    {
        get { return m_sdk; }
    }
}
