/*
 * Counts down the particle system's duration after Initialize, then returns this object to Pool.
 */
using UnityEngine;

[RequireComponent(typeof(PoolableObject))]
public class ConfettiScript : MonoBehaviour
{
	float todo;
	
	public void Initialize()
	{
		todo = GetComponent<ParticleSystem>().duration;
	}
	
	void Update()
	{
		todo -= Time.deltaTime;
		
		if(todo <= 0)
			Pool.put(gameObject);
	}
}
