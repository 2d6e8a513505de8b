/*
 * Drives three child senator animations. Init looks up the children by name, OnBribeStarted
 * activates the object and plays each consult clip, and the second senator's two end clips show
 * thumbs up or down; their enabled flag reports which is playing.
 */
using UnityEngine;


public class SenatorController : MonoBehaviour
{
	private Animation m_senator1;
	private Animation m_senator2;
	private Animation m_senator3;

    public void Init()
	{
		m_senator1 = transform.Find("senator_01").animation;
		m_senator2 = transform.Find("senator_02").animation;
		m_senator3 = transform.Find("senator_03").animation;
	}

    public bool IsPlayingThumbUp()
    {
        // The state stays enabled while the clip plays or crossfades in.
        return m_senator2["S2_End1"].enabled;
    }

	public bool IsPlayingThumbDown()
    {
        return m_senator2["S2_End2"].enabled;
    }

    public void OnBribeStarted()
	{
		gameObject.SetActive(true);
		
		m_senator1.Play("S1_Consult");
		m_senator2.Play("S2_Consult");
		m_senator3.Play("S3_Consult");
	}

    public void PlayThumbUp()
	{
		m_senator2.CrossFade("S2_End1", 0.2f);
	}

    public void PlayThumbDown()
	{
		m_senator2.CrossFade("S2_End2", 0.2f);
	}
}
