using UnityEngine;

/// <summary>
/// Flies straight along its facing until its lifetime ends, and hands itself to the first
/// combat component of the other side that it touches.
/// </summary>
public class TM_Projectile : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public float				fDamage;
	public float				fDamageForce;
	public float				fForceDecayTime;
	public float				ApplyFreezeTimer;
	public float				fSpeed;
	public float				fLifetime;

	[HideInInspector]
	public TM_CombatComponent	owningCombatComponent;

	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	void Start()
	{
		Destroy(gameObject, fLifetime);
	}

	void Update()
	{
		float fAngle = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
		transform.position += new Vector3(-Mathf.Sin(fAngle), Mathf.Cos(fAngle), 0) * fSpeed * Time.deltaTime;
	}

	void OnTriggerEnter2D(Collider2D hitObject)
	{
		TM_CombatComponent target = hitObject.GetComponent<TM_CombatComponent>();
		if(target == null || target == owningCombatComponent)
			return;

		// never hits its own side
		if(owningCombatComponent != null && target.MyAllegiance == owningCombatComponent.MyAllegiance)
			return;

		// a rejected hit lets it fly on
		if(target.OnHitByProjectile(this))
			Destroy(gameObject);
	}
}
