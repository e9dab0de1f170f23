/*
 * Starts a diamond animation when enabled; its public methods refresh the timed diamond display in
 * UIManager and destroy the effect object.
 */
using UnityEngine;

public class DiamondEffectHandler : MonoBehaviour
{
    [SerializeField] Animator anim;
    void Start()
    {
        
    }

    void Update()
    {
		
	}

    private void OnEnable()
    {
        anim.SetBool("AcquireDiamond2", true);
    }

    public void TriggerGetDiamond()
    {
        UIManager.Instance.UpdateDiamondWithTime();
    }

    public void EndAnimation()
    {
        Destroy(gameObject);
    }
}
