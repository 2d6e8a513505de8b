using UnityEngine;

/// <summary>
/// All message methods are empty, so adding this component changes no behaviour.
/// </summary>
public class EnableDesableUtil : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
