using UnityEngine;

public class StairBreakHandler : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void EndAnim()
    {
        Destroy(gameObject);
    }
}
